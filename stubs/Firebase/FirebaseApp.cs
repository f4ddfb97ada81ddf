// Stands in for the Firebase core SDK (Firebase.FirebaseApp, the editor's database address, the task helpers'
// namespace): dependencies are always available, and the stand-ins' tasks complete on a later engine frame.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; private set; } = new FirebaseApp();

		// The database address the game set (SetEditorDatabaseUrl).
		public string DatabaseUrl;

		public static DependencyStatus CheckDependencies()
		{
			Debug.Log("[Firebase] dependencies: Available");
			return DependencyStatus.Available;
		}

		// A task that completes with result() at the start of the next frame, never inside the call.
		internal static Task<T> Later<T>(Func<T> result)
		{
			TaskCompletionSource<T> source = new TaskCompletionSource<T>();
			Engine.Post(() =>
			{
				try { source.SetResult(result()); }
				catch (Exception e) { source.SetException(e); }
			});
			return source.Task;
		}
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
		{
			app.DatabaseUrl = databaseUrl;
			Debug.Log("[Firebase] database url: " + databaseUrl);
		}
	}
}

namespace Firebase.Extensions
{
	// The game imports this namespace (for its main-thread task helpers) but calls none of them.
	internal static class TaskExtension { }
}
