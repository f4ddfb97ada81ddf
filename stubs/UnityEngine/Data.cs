// Stands in for Unity's data APIs: PlayerPrefs (the device's key-value storage, kept in prefs.json in the data
// folder), JsonUtility (public fields, over System.Text.Json), Resources.Load from the build's Resources folder,
// TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// PlayerPrefs reloads whenever Application.persistentDataPath changes, and each setter first
    /// removes the key from all three typed dictionaries.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;
        static bool dirty;

        static Store Data { get { Load(); return store; } }

        // Loaded from the data folder on first use after the folder is set (or changed).
        static void Load()
        {
            string folder = Application.persistentDataPath;
            if (store != null && loadedFrom == folder) return;
            loadedFrom = folder;
            string file = Path.Combine(folder, "prefs.json");
            store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), JsonUtility.Options) : new Store();
            dirty = false;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Data.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }
        public static bool HasKey(string key) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); }
        public static void DeleteAll() { Load(); store = new Store(); dirty = true; }
        public static void Save() { if (store != null) Write(); }

        static void Remove(string key)
        {
            var d = Data;
            d.ints.Remove(key);
            d.floats.Remove(key);
            d.strings.Remove(key);
            dirty = true;
        }

        static void Write()
        {
            Directory.CreateDirectory(loadedFrom);
            File.WriteAllText(Path.Combine(loadedFrom, "prefs.json"), JsonSerializer.Serialize(store, JsonUtility.Options));
            dirty = false;
        }

        /// <summary>
        /// Changes reach prefs.json at the end of any frame that made them, while Unity writes only
        /// on Save or quit.
        /// </summary>
        internal static void EndFrame() { if (dirty && store != null) Write(); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are serialized too and private [SerializeField] fields are not, unlike
        /// Unity's JsonUtility.
        /// </summary>
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        internal static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonSerializer.Deserialize(json, type, Options);
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        internal TextAsset() : this("") { }
        internal TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public class ScriptableObject : Object { }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>Resources/&lt;path&gt;.txt as a TextAsset, or Resources/&lt;path&gt;.json read into that ScriptableObject type; null when missing.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only .txt loads as a TextAsset here, while Unity also gives .json, .bytes and other
            // text files as TextAssets.
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(basePath + ".txt"))
                return new TextAsset(File.ReadAllText(basePath + ".txt")) { name = Path.GetFileName(path) };
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract && File.Exists(basePath + ".json"))
            {
                var o = (Object)JsonUtility.FromJson(File.ReadAllText(basePath + ".json"), systemTypeInstance);
                o.name = Path.GetFileName(path);
                Engine.Send(o, "Awake");
                Engine.Send(o, "OnEnable");
                return o;
            }
            return null;
        }
    }
}
