// Stands in for Firebase Analytics: every logged event is kept in FirebaseAnalytics.Events (as
// "name" or "name parameter=value") for a test to read, and printed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static List<string> Events = new List<string>();
		public static bool CollectionEnabled = true;

		public static string ParameterItemName { get { return "item_name"; } }
		public static string ParameterLevelName { get { return "level_name"; } }
		public static string ParameterLocation { get { return "location"; } }

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			CollectionEnabled = enabled;
			Debug.Log("[Firebase Analytics] collection enabled: " + enabled);
		}

		public static void LogEvent(string name)
		{
			Record(name);
		}

		public static void LogEvent(string name, string parameterName, double parameterValue)
		{
			Record(name + " " + parameterName + "=" + parameterValue.ToString(CultureInfo.InvariantCulture));
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Record(name + " " + parameterName + "=" + parameterValue);
		}

		/// <summary>
		/// Events are kept even while CollectionEnabled is false in this stub, unlike Firebase
		/// Analytics, which collects nothing while collection is disabled.
		/// </summary>
		static void Record(string entry)
		{
			Events.Add(entry);
			Debug.Log("[Firebase Analytics] " + entry);
		}
	}
}
