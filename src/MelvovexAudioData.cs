/*
 * A ScriptableObject asset that stores the list of sound templates and the trigger names they can
 * use. OnEnable creates the lists for a fresh asset and caches the trigger options.
 * triggerOptionsUpd builds a new list on every read, with noneTrigger first and then each stored
 * trigger in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class MelvovexAudioData : ScriptableObject
{
    /// <summary>
    /// LoadData compares each sound's stored version with this value and calls CheckVersion on
    /// mismatches.
    /// </summary>
    public const int version = 1;
    public const string noneTrigger = "none";

    [SerializeField]
    public List<MelvovexAudioSound> sounds;

    [SerializeField]
    public List<string> triggers;

    [NonSerialized]
    private string[] triggerOptions;
    [NonSerialized]
    private List<string> triggerOptionsList;

    private string tempTrigger = string.Empty;

    public List<string> triggerOptionsUpd
    {
        get
        {
            // A new list is built on every read, so callers may modify it freely. The result
            // always has one more element than triggers.
            List<string> _options = new List<string>();
            _options.Add(noneTrigger);
            for (int i = 0; i < triggers.Count; i++)
            {
                _options.Add(triggers[i]);
            }

            return _options;
        }
    }

    public void OnEnable()
    {
        // Only sounds is tested, so triggers is reset together with it on a fresh asset.
        if (sounds == null)
        {
            sounds = new List<MelvovexAudioSound>();
            triggers = new List<string>();
        }

        UpdateTriggerOptions();
    }

    private void UpdateTriggerOptions()
    {
        triggerOptionsList = triggerOptionsUpd;
        triggerOptions = triggerOptionsList.ToArray();
    }

    bool unlockTriggers = false;
    int curWidth;

    GUIStyle soundName;
    GUIStyle propertyToggle;
}
