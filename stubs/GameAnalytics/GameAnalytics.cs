// Stands in for the GameAnalytics SDK: every event it is sent is kept in GameAnalytics.Events (as
// "design name[ value]", "business ...", "progression ...") for a test to read, and printed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
	/// <summary>
	/// Events stay in Events and the log, and are recorded whether or not Initialize has run.
	/// </summary>
	public enum GAProgressionStatus { Start, Complete, Fail }

	public class GameAnalytics
	{
		public static List<string> Events = new List<string>();
		public static bool Initialized;

		public static void Initialize()
		{
			Initialized = true;
			Debug.Log("[GameAnalytics] initialized");
		}

		public static void NewDesignEvent(string eventName)
		{
			Record("design " + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record("design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// receipt and signature are dropped, so no purchase receipt is validated as in the real
		/// SDK.
		/// </summary>
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Record("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
		}

		internal static void Record(string entry)
		{
			Events.Add(entry);
			Debug.Log("[GameAnalytics] " + entry);
		}
	}
}

namespace GameAnalyticsSDK.Wrapper
{
	public static class GA_Wrapper
	{
		public static void AddProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields)
		{
			GameAnalytics.Record("progression " + progressionStatus + " " + Path(progression01, progression02, progression03));
		}

		public static void AddProgressionEventWithScore(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields)
		{
			GameAnalytics.Record("progression " + progressionStatus + " " + Path(progression01, progression02, progression03) + " " + score);
		}

		static string Path(string p1, string p2, string p3)
		{
			return p1 + (p2 != null ? ":" + p2 : "") + (p3 != null ? ":" + p3 : "");
		}
	}
}
