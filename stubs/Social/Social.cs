// Stands in for the engine's Social API backed by the Play Games sign-in: the local player signs in on a
// later frame with an id made once per data folder (kept in playgames_user.txt in
// Application.persistentDataPath); every call is printed and kept in Social.Calls for a test to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; private set; } = new LocalUser();

		// Test-facing: what the game asked, in order ("Authenticate", "ShowLeaderboardUI",
		// "ShowAchievementsUI", "ReportProgress <id> <progress>").
		public static List<string> Calls = new List<string>();

		public static void ShowLeaderboardUI()
		{
			Record("ShowLeaderboardUI");
		}

		public static void ShowAchievementsUI()
		{
			Record("ShowAchievementsUI");
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Record("ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
			bool signedIn = localUser.authenticated;
			Engine.Post(() => callback?.Invoke(signedIn));
		}

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("[Play Games] " + call);
		}

		class LocalUser : ILocalUser
		{
			public string id { get; private set; } = "";
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				Record("Authenticate");
				Engine.Post(() =>
				{
					string file = Path.Combine(Application.persistentDataPath, "playgames_user.txt");
					if (!File.Exists(file))
					{
						Directory.CreateDirectory(Application.persistentDataPath);
						File.WriteAllText(file, "g" + new System.Random().Next(100000000, int.MaxValue).ToString(CultureInfo.InvariantCulture));
					}
					id = File.ReadAllText(file).Trim();
					authenticated = true;
					Debug.Log("[Play Games] signed in as " + id);
					callback?.Invoke(true);
				});
			}
		}
	}
}
