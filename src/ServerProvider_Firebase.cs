/*
 * Fetches remote configuration through Firebase Remote Config and copies its values into the
 * registered server variables. Initialize creates a ServerInt for the fetch interval in minutes
 * and moves lastTime back by that interval, so the first TryConnect fetches at once. Later
 * TryConnect calls fetch only after the interval has passed. When the asynchronous fetch ends,
 * FetchComplete adjusts lastTime. On a successful fetch status it activates the values, runs
 * Process to push them into each ServerVar, notifies ServerConfigs and sets getFirst. The Get and
 * HasValue methods read the active values directly and fall back to the caller's default.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using Firebase.RemoteConfig;

public class ServerProvider_Firebase : ServerProvider {
	public ServerProvider_Firebase() {
		provider = ServerConfigs.ProviderType.Firebase;
	}

	public override void Initialize() {
		// Does nothing until Octahedron.firebaseDeps is set, so Initialize and TryConnect can both
		// be called repeatedly.
		if (!initialized && Octahedron.firebaseDeps) {
			minutesInterval = new ServerInt ("configMinutesFirebase", 60, ServerConfigs.ProviderType.Firebase);
			// With a 60-minute interval and Time.time 5, lastTime becomes 5 - 3600 = -3595, so
			// TryConnect's check (5 + 3595 = 3600 >= 3600) passes immediately.
			lastTime = Time.time - minutesInterval.content * 60f;

			// Must be set before TryConnect, because TryConnect calls Initialize again and this
			// flag stops that from recursing.
			initialized = true;

			TryConnect ();
		}
	}

	public override void TryConnect() {
        Initialize();
        if (initialized && Octahedron.firebaseDeps) {
			if (Time.time - lastTime >= minutesInterval.content * 60f) {
				// Stamped before the fetch starts, so calls made while the fetch is pending do not
				// start a second one.
				lastTime = Time.time;

				try {
					// The interval is also passed as the cache expiration, so values cached more
					// recently than that may be returned instead of fresh ones.
					Task fetchTask = FirebaseRemoteConfig.FetchAsync (TimeSpan.FromMinutes (minutesInterval.content));
					// FetchComplete runs as a continuation once the task ends, whatever its
					// outcome.
					fetchTask.ContinueWith (FetchComplete);
				} catch (Exception){
					
				}
			}
		}
	}

	/// <summary>
	/// A matching key whose variable is bound to a different provider counts as loaded but is
	/// neither updated nor reset.
	/// </summary>
	public override void Process() {
        if (Octahedron.firebaseDeps) { 
			foreach (string k in ServerConfigs.serverVars.Keys) {
				bool loaded = false;
				ServerVar s = ServerConfigs.serverVars [k];

				foreach (string key in FirebaseRemoteConfig.Keys) {
					// The loaded flag ignores later matches, although the inner loop still scans
					// to the end.
					if (!loaded && key == k) {
						loaded = true;

						if (s.provider == ServerConfigs.ProviderType.Any || s.provider == provider) {
							if (s is ServerInt) {
                                (s as ServerInt).UpdateProvider ((int)FirebaseRemoteConfig.GetValue (key).LongValue, provider);
							}
							if (s is ServerFloat) {
                                (s as ServerFloat).UpdateProvider ((float)FirebaseRemoteConfig.GetValue (key).DoubleValue, provider);
							}
							if (s is ServerString) {
                                (s as ServerString).UpdateProvider (FirebaseRemoteConfig.GetValue (key).StringValue, provider);
							}
							if (s is ServerBool) {
                                (s as ServerBool).UpdateProvider (FirebaseRemoteConfig.GetValue (key).BooleanValue, provider);
							}
						}
					}
				}

				// The key is absent from Firebase, so this provider's cache returns to the default
				// and is marked not ready, and content falls through to another provider or the
				// default.
				if (!loaded) {
					s.Reset(provider);
				}
			}
		}
	}

	public override string Name() {
		return "firebase";
	}

	public override bool Enabled() {
		// Always reports enabled, so the ServerVar content getters consult this provider whenever
		// it is in ServerConfigs.providers.
		return true;
	}

	void FetchComplete(Task fetchTask)
	{
		if(fetchTask.IsCanceled) {
			Debug.Log("Fetch canceled.");
			// Lets a retry come after half the interval: with 60 minutes, lastTime = now - 1800 s,
			// so the 3600 s check passes after 1800 more seconds.
			lastTime = Time.time - minutesInterval.content * 30f;
		} else if(fetchTask.IsFaulted) {
			Debug.Log("Fetch encountered an error.");
			lastTime = Time.time - minutesInterval.content * 30f;
		} else if(fetchTask.IsCompleted) {
			Debug.Log("Fetch completed successfully!");
			lastTime = Time.time;
		}

		// Whether values are activated depends on Firebase's last fetch status, not on the task
		// branch above.
		switch (FirebaseRemoteConfig.Info.LastFetchStatus)
		{
		case LastFetchStatus.Success:
			// Makes the fetched values visible to Keys and GetValue, so it must run before
			// Process.
			FirebaseRemoteConfig.ActivateFetched();
			Process ();
			ServerConfigs.OnProcessed (provider);
			// Variables constructed from now on read their Firebase value in their constructors.
			getFirst = true;

			Debug.Log("Remote data loaded and ready.");
			break;
		case LastFetchStatus.Failure:
			switch (FirebaseRemoteConfig.Info.LastFetchFailureReason)
			{
			case FetchFailureReason.Error:
				Debug.Log("Fetch failed for unknown reason");
				break;
			case FetchFailureReason.Throttled:
				Debug.Log("Fetch throttled until " + FirebaseRemoteConfig.Info.ThrottledEndTime);
				break;
			}
			break;
		case LastFetchStatus.Pending:
			Debug.Log("Latest Fetch call still pending.");
			break;
		}
	}

	public override bool HasValue(string _key) {
        if (Octahedron.firebaseDeps) {
			foreach (string key in FirebaseRemoteConfig.Keys) {
				if (key == _key) {
					return true;
				}
			}
		}
		return false;
	}

	public override int GetInt(string _key, int _default) {
        if (Octahedron.firebaseDeps) { 
			foreach (string key in FirebaseRemoteConfig.Keys) {
				if (key == _key) {
					ConfigValue value = FirebaseRemoteConfig.GetValue (key);
					// Casting long to int in an unchecked context keeps only the low 32 bits, so
					// 4294967297 becomes 1.
					return (int)value.LongValue;
				}
			}
		}
		return _default;
	}

	public override bool GetBool(string _key, bool _default) {
        if (Octahedron.firebaseDeps) {
			foreach (string key in FirebaseRemoteConfig.Keys) {
				if (key == _key) {
					ConfigValue value = FirebaseRemoteConfig.GetValue (key);
					return value.BooleanValue;
				}
			}
		}
		return _default;
	}

	public override string GetString(string _key, string _default) {
        if (Octahedron.firebaseDeps) { 
			foreach (string key in FirebaseRemoteConfig.Keys) {
				if (key == _key) {
					ConfigValue value = FirebaseRemoteConfig.GetValue (key);
					return value.StringValue;
				}
			}
		}
		return _default;
	}

	public override float GetFloat(string _key, float _default) {
        if (Octahedron.firebaseDeps) { 
			foreach (string key in FirebaseRemoteConfig.Keys) {
				if (key == _key) {
					ConfigValue value = FirebaseRemoteConfig.GetValue (key);
					return (float)value.DoubleValue;
				}
			}
		}
		return _default;
	}
}
