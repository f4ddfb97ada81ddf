using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play Games sign-in, leaderboard and achievements, over the engine's Social API. id is the
/// player id (empty while signed out), which Octahedron keys the cloud save by.
/// </summary>
public static class GCenter {

	public static string id = string.Empty;
	public static bool logged;
	public static bool ready;

	// Progress last reported per platform achievement, so only changes are sent.
	static Dictionary<string, double> reported = new Dictionary<string, double>();

	/// <summary>
	/// At start-up; signs in unless the player signed out in the options.
	/// </summary>
	public static void Enter() {
		ready = true;
		if (Options.connected.content) {
			Login(null);
		}
	}

	public static void Toggle() {
		if (logged) {
			logged = false;
			id = string.Empty;
		} else {
			Login(null);
		}
	}

	public static void ShowLeaderboard() {
		if (logged) {
			Social.ShowLeaderboardUI();
		} else {
			Login(Social.ShowLeaderboardUI);
		}
	}

	public static void ShowAchievements() {
		if (logged) {
			Social.ShowAchievementsUI();
		} else {
			Login(Social.ShowAchievementsUI);
		}
	}

	static void Login(Action _then) {
		Social.localUser.Authenticate((bool success) => {
			logged = success;
			id = success ? Social.localUser.id : string.Empty;
			if (success) {
				Octahedron.Connected();
				CalcPercents();
				if (_then != null) {
					_then();
				}
			}
			if (OptionsPanel.instance != null && OptionsPanel.instance.gameObject.activeSelf) {
				OptionsPanel.instance.UpdateOptionsBoard();
			}
		});
	}

	/// <summary>
	/// Reports each achievement tier's progress in percent; platform ids are
	/// "achievement_<id>_<tier>".
	/// </summary>
	public static void CalcPercents() {
		if (!logged) {
			return;
		}
		foreach (QuestController.Achievement a in QuestController.achievements) {
			for (int tier = 0; tier < a.qty.Length; tier++) {
				string key = "achievement_" + a.id + "_" + tier;
				double percent = Math.Min(100.0, 100.0 * a.progression.content / a.qty[tier]);
				double last;
				if (!reported.TryGetValue(key, out last) || last != percent) {
					reported[key] = percent;
					Social.ReportProgress(key, percent, (bool ok) => { });
				}
			}
		}
	}
}
