// Stands in for Firebase Remote Config (its old static API): a fetch serves the values a test gave with
// FirebaseRemoteConfig.SetValues, else those in remoteconfig.json (one flat JSON object) in
// Application.persistentDataPath; it completes with Success on a later frame; ActivateFetched makes them current.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	/// <summary>
	/// Fetched values wait apart from the active set until ActivateFetched swaps them in, and
	/// GetValue reads only the active set, giving an empty string for a missing key.
	/// </summary>
	public enum LastFetchStatus { Success, Failure, Pending }

	public enum FetchFailureReason { Error, Throttled }

	public class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
		public FetchFailureReason LastFetchFailureReason { get; internal set; }
		public DateTime ThrottledEndTime { get; internal set; }
	}

	public class ConfigValue
	{
		readonly string text;

		internal ConfigValue(string text)
		{
			this.text = text;
		}

		public string StringValue { get { return text; } }
		public long LongValue { get { return text == "" ? 0 : long.Parse(text, CultureInfo.InvariantCulture); } }
		public double DoubleValue { get { return text == "" ? 0 : double.Parse(text, CultureInfo.InvariantCulture); } }
		public bool BooleanValue
		{
			get
			{
				switch (text.ToLowerInvariant())
				{
					case "1": case "true": case "t": case "yes": case "y": case "on": return true;
					case "0": case "false": case "f": case "no": case "n": case "off": case "": return false;
					default: throw new FormatException("Not a boolean: " + text);
				}
			}
		}
	}

	public static class FirebaseRemoteConfig
	{
		static Dictionary<string, string> given;
		static Dictionary<string, string> fetched;
		static Dictionary<string, string> active = new Dictionary<string, string>();

		public static ConfigInfo Info { get; private set; } = new ConfigInfo();

		public static IEnumerable<string> Keys { get { return active.Keys.ToList(); } }

		// Test-facing: the values the server serves from now on (instead of remoteconfig.json).
		public static void SetValues(IDictionary<string, object> values)
		{
			given = values.ToDictionary(p => p.Key, p => p.Value is bool b ? (b ? "true" : "false")
				: Convert.ToString(p.Value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// cacheExpiration is ignored and every fetch ends in Success, unlike Firebase, which can
		/// answer from its cache within that time or report Failure or Throttled.
		/// </summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			Debug.Log("[Firebase Remote Config] fetch");
			Info.LastFetchStatus = LastFetchStatus.Pending;
			return FirebaseApp.Later(() =>
			{
				fetched = given != null ? new Dictionary<string, string>(given) : FromFile();
				Info.LastFetchStatus = LastFetchStatus.Success;
				Debug.Log("[Firebase Remote Config] fetched " + fetched.Count + " values: "
					+ string.Join(", ", fetched.Select(p => p.Key + "=" + p.Value)));
				return true;
			});
		}

		static Dictionary<string, string> FromFile()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			string file = Path.Combine(Application.persistentDataPath, "remoteconfig.json");
			if (File.Exists(file))
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
			}
			return values;
		}

		public static bool ActivateFetched()
		{
			if (fetched == null) return false;
			active = fetched;
			fetched = null;
			Debug.Log("[Firebase Remote Config] activated");
			return true;
		}

		public static ConfigValue GetValue(string key)
		{
			return new ConfigValue(active.TryGetValue(key, out string text) ? text : "");
		}
	}
}
