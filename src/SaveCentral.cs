using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;

/// <summary>
/// Keeps the prefs that make up the cloud save (registered by key) and the save counters, and
/// merges a downloaded save into them. Octahedron does the Firebase reads and writes.
/// </summary>
public static class SaveCentral
{
    /// <summary>
    /// What a merge did to the device's values.
    /// </summary>
    public enum SyncState { Unchanged, Changed }

    public static event Action<SyncState> onMerge;

    public static Dictionary<string, Pref> prefs = new Dictionary<string, Pref>();

    /// <summary>
    /// saveCount is the version of the save on this device; saveCountServer, uploaded with the
    /// save, is the version the cloud holds once the upload ends.
    /// </summary>
    public static PrefInt saveCount;
    public static PrefInt saveCountServer;

    public static bool initialized = false;

    /// <summary>
    /// Loads the saves. Options and GeneralStats register their prefs here, so both are ready
    /// when this returns.
    /// </summary>
    public static void Initialize()
    {
        saveCount = new PrefInt("saveCount", Pref.MergeType.Local, 0, true);
        saveCountServer = new PrefInt("saveCountServer", Pref.MergeType.Local, 0, true);
        AddPref(saveCountServer);

        Options.Initialize();
        GeneralStats.LoadPrefs();

        initialized = true;
    }

    public static void AddPref(Pref _pref)
    {
        prefs[_pref.key] = _pref;
    }

    public static Pref GetPref(string _key)
    {
        Pref pref;
        prefs.TryGetValue(_key, out pref);
        return pref;
    }

    /// <summary>
    /// Whether some registered value changed since the last sync.
    /// </summary>
    public static bool NeedsUpdate()
    {
        foreach (Pref p in prefs.Values)
        {
            if (p.NeedsUpdate())
            {
                return true;
            }
        }
        return false;
    }

    public static void EndedUpload(bool _completed)
    {
        if (_completed)
        {
            foreach (Pref p in prefs.Values)
            {
                p.EndedUpload();
            }
        }
    }

    /// <summary>
    /// Merges the cloud save _data (version _serverCount, -1 when there is none) into the
    /// registered prefs by their merge types, then uploads the result as a newer version, which
    /// ends the sync.
    /// </summary>
    public static void Merge(DataSnapshot _data, int _serverCount)
    {
        bool changed = false;
        foreach (Pref p in prefs.Values)
        {
            changed |= p.Merge(_data);
        }

        saveCount.SetValue(Mathf.Max(_serverCount, saveCount.content) + 1, false);
        saveCountServer.SetValue(saveCount.content, false);

        if (onMerge != null)
        {
            onMerge(changed ? SyncState.Changed : SyncState.Unchanged);
        }

        Octahedron.Upload(_data);
    }
}
