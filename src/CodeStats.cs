/*
 * Redeems promo codes through PromoCodeServer and applies the reward string returned on success.
 * The string is a '|'-separated list of type and value pairs. Each pair grants coins, gems, a
 * chef, a restaurant, a skin or a zone level, or changes a flag, and may queue a popup action.
 * Popups then show one at a time, each passing CheckPopups as its close callback so the queue
 * drains in order.
 */
using System.Collections.Generic;
using UnityEngine;
using Belnoren;

public static class CodeStats {
	static bool initialized;
	public static bool parafernalia = false;

	/// <summary>
	/// Subscribes only once, so repeated calls don't add duplicate handlers.
	/// </summary>
	public static void Initialize () {
		if (!initialized) {
			PromoCodeServer.instance.OnCodeRedeemSuccess += Success;
			PromoCodeServer.instance.OnCodeRedeemFailure += Failure;
			initialized = true;
		}
	}

	static string lastCode = string.Empty;

	public static void Redeem (string _code) {
		Debug.Log ("SEND CODE: " + _code);
		lastCode = _code;
		PromoCodeServer.instance.RedeemPromoCode (_code);
	}

	public static void Success (string _id) {
		List<int> rewards= ProcessCode (_id);
		// Stays true only if every pair returned -1 (no popup), which includes an empty list. Code
		// therefore receives true when at least one popup was queued.
		bool sendWarning = true;
		foreach (int i in rewards) {
			sendWarning = sendWarning && (i == -1);
		}
		Debug.Log ("CODE SUCCESS: " + _id);
		if (Code.instance != null)
			Code.instance.Success (!sendWarning);
	}

	public static void Failure (string _message) {
		// Maps the server message to an error code by substring: 1 for the device message, 2 for
		// the availability message, 0 otherwise.
		int _error = 0;
		if (_message.Contains ("this device"))
			_error = 1;
		else if (_message.Contains ("longer available"))
			_error = 2;
		
		Debug.Log ("CODE FAILURE: " + _message);
		if (Code.instance != null)
			Code.instance.Failure (_error);
	}

	static List<System.Action> actions;

	static List<int> ProcessCode (string _code) {
		List<int> rewards = new List<int> ();
		// Popups are on at the start of each code until a warn pair turns them off for the pairs
		// after it.
		parafernalia = true;
		if (actions == null)
			actions = new List<System.Action> (16);
		else
			actions.Clear ();
		string[] actionsToDo = _code.Split ('|');
		// Reads the parts two at a time and ignores an odd trailing part. Example:
		// coins|100|warn|0|gems|5 adds both currencies but queues only the coins popup, returning
		// [1, -1, -1].
		for (int i = 0; i < actionsToDo.Length / 2; i++) {
			rewards.Add (ProcessLine (actionsToDo[i*2], actionsToDo [i*2+1]));
		}
		CheckPopups ();
		return rewards;
	}

	public static void CheckPopups () {
		if (actions != null && actions.Count > 0) {
			// Removes the action before running it, so the action's close callback finds the next
			// one.
			System.Action _action = actions [0];
			actions.RemoveAt (0);
			_action ();
		}
	}

	static void AllRefresh () {
		SkinsController.instance.RefreshPanels ();
		QuestController.instance.EvaluateAchievements ();
		QuestController.instance.RefreshAchievementsPanel (true);
		GameControl.instance.RefreshTexts ();
		MainMenuController.instance.RefreshLocked ();
		GameControl.instance.RefreshNotified ();
	}

	static int ProcessLine (string _type, string _num) {
		int popup = -1;
		int num = 0;
		// A value that fails to parse leaves num at 0.
		int.TryParse (_num, out num);
		switch (_type) {
		case "coins":
			GeneralStats.AddCoins (num);
			if (parafernalia) {
				actions.Add (() => {
					QuestController.instance.coinsPopup.PrepareFor (true, num, false, false, false, CheckPopups);
				});
				popup = 1;
			}
			break;
		case "gems":
			GeneralStats.AddHardCoins (num);
			if (parafernalia) {
				actions.Add (() => {
					QuestController.instance.coinsPopup.PrepareFor (false, num, false, false, false, CheckPopups);
				});
				popup = 1;
			}
			break;
		case "chef":
			GeneralStats.chefs [num].Unlock ();
			AllRefresh ();
			if (parafernalia) {
				popup = 1;
				actions.Add (() => {
					QuestController.instance.skinPopup.PrepareForChef (num, CheckPopups);
				});
			}
			break;
		case "rest":
			GeneralStats.unlockedRestaurants.prefs [num].SetValue (true, false);
			AllRefresh ();
			if (parafernalia) {
				popup = 1;
				actions.Add (() => {
					// Shows the first chef of the unlocked restaurant.
					QuestController.instance.skinPopup.PrepareForChef (num * GeneralStats.chefsPerRestaurant, CheckPopups);
				});
			}
			break;
		case "skin":
			GeneralStats.skinsUnlocked.prefs [num].SetValue (true, false);
			AllRefresh ();
			if (parafernalia) {
				actions.Add (() => {
					QuestController.instance.skinPopup.PrepareForSkin (num, true, CheckPopups);
				});
				popup = 1;
			}
			break;
		case "exp":
			// The value has the form zone&level, and the level is set only if both parts parse.
			string[] nums = _num.Split ('&');
			int zone = 0;
			int level = 0;
			if (int.TryParse (nums [0], out zone) && int.TryParse (nums [1], out level)) {
				GeneralStats.zonesLevel.prefs [zone].SetValue (level, false);
				AllRefresh ();
			}
			break;
		case "warn":
			parafernalia = num != 0;
			break;
		case "debug":
			DebugMenu.Initiate ();
			DebugMenu.debugEnabledAll.SetValue (num != 0,false);
			break;
		}
		return popup;
	}
}
