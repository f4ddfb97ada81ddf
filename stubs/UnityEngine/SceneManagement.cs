// Stands in for UnityEngine.SceneManagement and AsyncOperation: scenes are built by the builders registered with
// Engine.RegisterScene, at the start of the next frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            progress = 1;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.Load(sceneName, mode, false); }

        /// <summary>Reports progress on the next frame, builds the scene and raises completed on the one after.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Engine.Load(sceneName, mode, true);
        }
    }
}
