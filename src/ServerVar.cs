/*
 * Typed remote-configuration values that keep, for each provider, a cached value and a ready flag,
 * both held in Pref objects named after the provider and the key. Each constructor registers the
 * variable with ServerConfigs and builds these caches for every provider in
 * ServerConfigs.providers. For providers that have already finished a first load (getFirst), it
 * fills the cache from the provider straight away or resets it. Providers later push values
 * through UpdateProvider or clear them through Reset, as ServerProvider_Firebase.Process does. The
 * content getter walks the providers in list order and returns the first enabled, allowed and
 * ready cached value, otherwise the default.
 */
using UnityEngine;

public class ServerVar {
	/// <summary>
	/// Matched against provider keys and built into the Pref names of the caches.
	/// </summary>
	public string key;
	/// <summary>
	/// Any lets every provider supply the value; any other type restricts it to that provider
	/// alone.
	/// </summary>
	public ServerConfigs.ProviderType provider;
	/// <summary>
	/// Indexed by the provider type cast to int while sized by the provider count, so the enum
	/// values of the registered providers must lie in 0 to Count-1.
	/// </summary>
	public PrefBool[] providerReady;

	public ServerVar() {

	}
	
	/// <summary>
	/// No-op here; each typed subclass restores its default and clears the ready flag for the given
	/// provider.
	/// </summary>
	virtual public void Reset(ServerConfigs.ProviderType _type) {

	}
}

public class ServerInt : ServerVar {
	/// <summary>
	/// Returned by content when no provider is ready, and written into a provider's cache on Reset.
	/// </summary>
	int defaultContent;
	/// <summary>
	/// Parallel to providerReady: same indexing, one cached value per provider type.
	/// </summary>
	PrefInt[] providerContent;

	public ServerInt(string _key, int _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) {
		key = _key;
		defaultContent = _default;
		providerReady = new PrefBool[ServerConfigs.providers.Count];
		providerContent = new PrefInt [ServerConfigs.providers.Count];
		provider = _type;
		ServerConfigs.RegisterVar (this);

		for (int i = 0; i < ServerConfigs.providers.Count; i++) {
			ServerProvider p = ServerConfigs.providers [i];

			// For the Firebase provider and key "configMinutesFirebase" the names are
			// "cache_firebase_configMinutesFirebase" and "cacheR_firebase_configMinutesFirebase".
			providerContent[(int)p.provider] = new PrefInt("cache_" + p.Name() + "_" + key, Pref.MergeType.Local, defaultContent);
			providerReady[(int)p.provider] = new PrefBool("cacheR_" + p.Name() + "_" + key, Pref.MergeType.Local, false);

			if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
				// A provider that has already loaded will not run Process for a variable created
				// later until its next fetch, so the value is read here instead.
				if (p.getFirst) {
					if (p.HasValue (key)) {
						providerContent [(int)p.provider].SetValue(p.GetInt (key, defaultContent));
						providerReady [(int)p.provider].SetValue(true);
					} else {
						// The provider has loaded but lacks this key, so its cache is treated as
						// Process would treat it: default value, not ready.
						Reset (p.provider);
					}
				}
			}
		}
	}

	/// <summary>
	/// The earliest listed provider wins: with type Any and two ready providers, the first one's
	/// value is returned, and with none ready the default is returned.
	/// </summary>
	public int content {
		get {
			foreach (ServerProvider p in ServerConfigs.providers) {
				if (p.Enabled()) {
					if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
						if (providerReady [(int)p.provider].content) {
							return providerContent [(int)p.provider].content;
						}
					}
				}
			}
			return defaultContent;
		}
	}

	/// <summary>
	/// Stores the value and marks it ready; the provider's enum value must index an existing slot.
	/// </summary>
	public void UpdateProvider(int _value, ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(_value);
		providerReady [(int)_provider].SetValue(true);
	}

    /// <summary>
    /// After this, content skips this provider until UpdateProvider marks it ready again.
    /// </summary>
    public override void Reset(ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(defaultContent);
		providerReady [(int)_provider].SetValue(false);
	}
}

public class ServerFloat : ServerVar {
	public float defaultContent;
	PrefFloat[] providerContent;

	public ServerFloat(string _key, float _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) {
		key = _key;
        defaultContent = _default;
        providerReady = new PrefBool[ServerConfigs.providers.Count];
		providerContent = new PrefFloat [ServerConfigs.providers.Count];
        provider = _type;
        ServerConfigs.RegisterVar(this);
		
        // Builds the caches exactly as ServerInt does, enumerating the provider list directly.
        foreach (ServerProvider p in ServerConfigs.providers) {
			providerContent[(int)p.provider] = new PrefFloat("cache_" + p.Name() + "_" + key, Pref.MergeType.Local, defaultContent);
            providerReady[(int)p.provider] = new PrefBool("cacheR_" + p.Name() + "_" + key, Pref.MergeType.Local, false);

			if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
				if (p.getFirst) {
					if (p.HasValue (key)) {
						providerContent [(int)p.provider].SetValue(p.GetFloat (key, defaultContent));
						providerReady [(int)p.provider].SetValue(true);
					} else {
						Reset (p.provider);
					}
				}
			}
        }
	}

	/// <summary>
	/// Same lookup as ServerInt.content: first enabled, allowed and ready provider, else
	/// defaultContent.
	/// </summary>
	public float content {
		get {
			foreach (ServerProvider p in ServerConfigs.providers) {
				if (p.Enabled()) {
					if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
						if (providerReady [(int)p.provider].content) {
							return providerContent [(int)p.provider].content;
						}
					}
				}
			}
			return defaultContent;
		}
	}

	public void UpdateProvider(float _value, ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(_value);
		providerReady [(int)_provider].SetValue(true);
	}

    public override void Reset(ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(defaultContent);
		providerReady [(int)_provider].SetValue(false);
	}
}

public class ServerBool : ServerVar {
	bool defaultContent;
	PrefBool[] providerContent;

	public ServerBool(string _key, bool _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) {
		key = _key;
		defaultContent = _default;
        providerReady = new PrefBool[ServerConfigs.providers.Count];
		providerContent = new PrefBool [ServerConfigs.providers.Count];
        provider = _type;
        ServerConfigs.RegisterVar(this);
		
        // Cache and ready flag are both PrefBool here, told apart only by their name prefix.
        foreach (ServerProvider p in ServerConfigs.providers) {
			providerContent[(int)p.provider] = new PrefBool("cache_" + p.Name() + "_" + key, Pref.MergeType.Local, defaultContent);
            providerReady[(int)p.provider] = new PrefBool("cacheR_" + p.Name() + "_" + key, Pref.MergeType.Local, false);

			if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
				if (p.getFirst) {
					if (p.HasValue (key)) {
						providerContent [(int)p.provider].SetValue(p.GetBool (key, defaultContent));
						providerReady [(int)p.provider].SetValue(true);
					} else {
						Reset (p.provider);
					}
				}
			}
        }
	}

	/// <summary>
	/// Same provider-order lookup; a ready provider holding false still wins over later providers
	/// and the default.
	/// </summary>
	public bool content {
		get {
			foreach (ServerProvider p in ServerConfigs.providers) {
				if (p.Enabled()) {
					if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
						if (providerReady [(int)p.provider].content) {
							return providerContent [(int)p.provider].content;
						}
					}
				}
			}
			return defaultContent;
		}
	}

	public void UpdateProvider(bool _value, ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(_value);
		providerReady [(int)_provider].SetValue(true);
	}

    public override void Reset(ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(defaultContent);
		providerReady [(int)_provider].SetValue(false);
	}
}

public class ServerString : ServerVar {
	string defaultContent;
	PrefString[] providerContent;

	public ServerString(string _key, string _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any) {
		key = _key;
        defaultContent = _default;
        providerReady = new PrefBool[ServerConfigs.providers.Count];
		providerContent = new PrefString [ServerConfigs.providers.Count];
        provider = _type;
        ServerConfigs.RegisterVar(this);
		
        foreach (ServerProvider p in ServerConfigs.providers) {
			providerContent[(int)p.provider] = new PrefString("cache_" + p.Name() + "_" + key, Pref.MergeType.Local, defaultContent);
            providerReady[(int)p.provider] = new PrefBool("cacheR_" + p.Name() + "_" + key, Pref.MergeType.Local, false);

			if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
				if (p.getFirst) {
					if (p.HasValue (key)) {
						providerContent [(int)p.provider].SetValue(p.GetString (key, defaultContent));
						providerReady [(int)p.provider].SetValue(true);
					} else {
						Reset (p.provider);
					}
				}
			}
        }
	}

	/// <summary>
	/// Same provider-order lookup, returning the first ready cached string.
	/// </summary>
	public string content {
		get {
			foreach (ServerProvider p in ServerConfigs.providers) {
				if (p.Enabled()) {
					if (provider == ServerConfigs.ProviderType.Any || provider == p.provider) {
						if (providerReady [(int)p.provider].content) {
							return providerContent [(int)p.provider].content;
						}
					}
				}
			}
			return defaultContent;
		}
	}

	public void UpdateProvider(string _value, ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(_value);
		providerReady [(int)_provider].SetValue(true);
	}

    /// <summary>
    /// Restores the default string and clears ready, so content falls through to later providers.
    /// </summary>
    public override void Reset(ServerConfigs.ProviderType _provider) {
		providerContent [(int)_provider].SetValue(defaultContent);
		providerReady [(int)_provider].SetValue(false);
	}
}
