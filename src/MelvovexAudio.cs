/*
 * A single scene-wide audio router that turns named trigger strings into sound playback. On Awake
 * it registers itself as the static instance, ensures a fallback AudioSource, creates its
 * collections and loads a MelvovexAudioData asset from Resources. LoadData maps each trigger name
 * to the entries that listen to it, and reuses entries whose template is still present. WEvent or
 * ReceiveEvent forwards a trigger to every subscribed entry, which decides whether to start,
 * re-arm or cancel. Controlled sounds take a pooled MelvovexAudioInstance, others play as
 * one-shots on the shared source, and every frame Update ticks each entry so finished instances
 * return to freeInstances.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;

public class MelvovexAudio : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used without a null check by WEvent, GetSoundInstance and every entry's
    /// Register and Unregister, so nothing may send events or load data before Awake has run.
    /// </summary>
    public static MelvovexAudio instance = null;
    
    [HideInInspector]
    public MelvovexAudioData data;

    /// <summary>
    /// Maps a trigger name to the entries that registered it as a spawn or cancel trigger, so one
    /// entry can be listed under several keys. Keys are added by LoadData and never removed, so
    /// they persist across reloads.
    /// </summary>
    public Dictionary<string, List<MelvovexAudioSoundEntry>> subscription;
    /// <summary>
    /// One entry per sound template in the loaded data, each holding that template's live
    /// instances.
    /// </summary>
    public List<MelvovexAudioSoundEntry> sounds;
    /// <summary>
    /// Pool of instances whose source was disabled by ReturnObject. GetSoundInstance takes from the
    /// front, and reused objects keep their AudioSource.
    /// </summary>
    public List<MelvovexAudioInstance> freeInstances;

    public AudioMixerGroup mixer;
    public AudioSource source;

    /// <summary>
    /// Category multipliers that MelvovexAudioInstance.GetVolume applies last. Both start at 0, so
    /// controlled instances stay silent until something assigns these.
    /// </summary>
    public static float sfxVolume = 0f;
    public static float musicVolume = 0f;

    GameObject blocker;
    bool active;
    int pagina;
    bool alter;
    Texture2D tex;
    Texture2D tex2;
    GUIStyle customButton;

    void Awake()
    {
        instance = this;

        // Only adds a source when none was assigned. It is routed to the mixer group, and
        // playOnAwake is off so it sounds only through the PlayOneShot calls in StartSound.
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = mixer;
            source.playOnAwake = false;
        }

        // The collections must exist before Reload, because LoadData reads sounds and writes
        // subscription.
        sounds = new List<MelvovexAudioSoundEntry>();
        subscription = new Dictionary<string, List<MelvovexAudioSoundEntry>>();
        freeInstances = new List<MelvovexAudioInstance>();

        Reload();
    }

    public void Reload()
    {
        // Resources.Load returns null when no asset exists at that path, and LoadData then fails
        // on its first dereference of the data.
        LoadData((MelvovexAudioData)Resources.Load("MelvovexAudio/data", typeof(MelvovexAudioData)));
    }

    void Update()
    {
        // Entries walk their own instances here, advancing live ones and dropping those whose
        // source was disabled since the last frame.
        for (int i = 0; i < sounds.Count; i++)
        {
            sounds[i].Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Only pauses controlled instances. One-shots already sent to the shared source keep playing,
    /// and paused instances also stop counting down delays and detecting their end.
    /// </summary>
    public void Pause()
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            foreach (var item in sounds[i].instances)
            {
                item.Pause();
            }
        }
    }

    public void Resume()
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            foreach (var item in sounds[i].instances)
            {
                item.UnPause();
            }
        }
    }

    /// <summary>
    /// Music templates are skipped. Each remaining instance loses one semaphore count, and those
    /// that reach zero stop at once unless a cancel trigger of that template carries the same name
    /// as noneTrigger with a fade. Cancel does not remove instances from the list; removal happens
    /// in the entry's next Update.
    /// </summary>
    public void DestroyAllSounds()
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            if (sounds[i].template.music == false)
            {
                foreach (var item in sounds[i].instances)
                {
                    item.Cancel(MelvovexAudioData.noneTrigger);
                }
            }
        }
    }

    // SERIALIZED VARIABLES

    public int columnas = 4;
    public int filas = 8;
    public float sc = 1f;

    PrefInt debug_m_size;
    /// <summary>
    /// Created on first read and cached in the backing field, so later reads return the same
    /// object.
    /// </summary>
    public PrefInt debug_size
    {
        get
        {
            if (debug_m_size == null)
            {
                debug_m_size = new PrefInt("debug_size", Pref.MergeType.Greater, 16, true, string.Empty);
            }
            return debug_m_size;
        }
    }

    PrefInt debug_m_filas;
    public PrefInt debug_filas
    {
        get
        {
            if (debug_m_filas == null)
            {
                debug_m_filas = new PrefInt("debug_filas", Pref.MergeType.Greater, 5, true, string.Empty);
            }
            return debug_m_filas;
        }
    }

    PrefInt debug_m_columnas;
    public PrefInt debug_columnas
    {
        get
        {
            if (debug_m_columnas == null)
            {
                debug_m_columnas = new PrefInt("debug_columnas", Pref.MergeType.Greater, 3, true, string.Empty);
            }
            return debug_m_columnas;
        }
    }

    /// <summary>
    /// Static shortcut to the singleton, also used by instances to fire a template's end trigger.
    /// </summary>
    public static void WEvent(string _trigger, float _pan = 0f, float _volume = 1f, float _pitch = 1f)
    {
        instance.ReceiveEvent(_trigger, _pan, _volume, _pitch);
    }

    public void ReceiveEvent(string _trigger, float _pan = 0f, float _volume = 1f, float _pitch = 1f)
    {
        // A known trigger with no subscribers does nothing. Only names missing from the dictionary
        // are logged.
        if (subscription.ContainsKey(_trigger))
        {
            for (int i = 0; i < subscription[_trigger].Count; i++)
            {
                subscription[_trigger][i].Receive(_trigger, _pan, _volume, _pitch);
            }
        }
        else
        {
            Debug.LogError("[WOLOAUDIO] Unrecognized trigger: " + _trigger);
        }
    }

    /// <summary>
    /// Replays a template as if its first spawn trigger had fired, at centre pan and unit volume
    /// and pitch. It therefore passes through the same start and cancel rules as a real event, and
    /// the template needs at least one trigger.
    /// </summary>
    public void PlaySound(MelvovexAudioSound _sound)
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            if (sounds[i].template == _sound)
            {
                sounds[i].Receive(sounds[i].template.triggers[0].trigger, 0f, 1f, 1f);
            }
        }
    }

    public void CancelSound(MelvovexAudioSound _sound)
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            // Sends only the template's first cancel trigger, and only when canceling is enabled
            // and at least one cancel trigger exists.
            if (sounds[i].template == _sound && _sound.cancel && _sound.triggerCancels.Count > 0)
            {
                sounds[i].Receive(sounds[i].template.triggerCancels[0].trigger, 0f, 1f, 1f);
            }
        }
    }

    void LoadData(MelvovexAudioData _data)
    {
        data = _data;

        // Make sure every trigger has a subscription list
        List<string> options = _data.triggerOptionsUpd;
        // Register indexes subscription with the dictionary indexer, which throws
        // KeyNotFoundException for a missing key, so every trigger name, including noneTrigger,
        // gets a list before any entry is created or updated.
        for (int i = 0; i < options.Count; i++)
        {
            if (!subscription.ContainsKey(options[i]))
            {
                subscription.Add(options[i], new List<MelvovexAudioSoundEntry>());
            }
        }

        // Entries not found in the new data get removed at the end
        List<MelvovexAudioSoundEntry> oldSounds = new List<MelvovexAudioSoundEntry>();
        // Starts as a copy of all current entries. Each one matched to a template in the new data
        // is taken out, so what is left at the end is stale.
        oldSounds.AddRange(sounds);

        for (int i = 0; i < _data.sounds.Count; i++)
        {
            if (_data.sounds[i].version != MelvovexAudioData.version)
            {
                // Sounds saved under an older data version are upgraded in place before they are
                // matched or registered.
                _data.sounds[i].CheckVersion();
            }

            bool found = false;
            // Iterates backwards because a match is removed from the list mid-loop.
            for (int j = oldSounds.Count - 1; j >= 0; j--)
            {
                if (oldSounds[j].template == _data.sounds[i])
                {
                    found = true;
                    // Matching is by reference, so the template object is unchanged, but
                    // re-registering picks up any edits to its trigger lists. On a first load
                    // oldSounds is empty and every sound gets a new entry.
                    oldSounds[j].UpdateTemplate(_data.sounds[i]);
                    oldSounds.RemoveAt(j);
                }
            }

            if (!found)
            {
                sounds.Add(new MelvovexAudioSoundEntry(_data.sounds[i]));
            }
        }

        // Stale entries unsubscribe and cancel their instances before leaving the list.
        for (int i = 0; i < oldSounds.Count; i++)
        {
            oldSounds[i].Remove();
            sounds.Remove(oldSounds[i]);
        }
    }

    public MelvovexAudioInstance GetSoundInstance()
    {
        MelvovexAudioInstance soundInstance = null;

        // Taking a pooled object is preferred. Otherwise a new child GameObject is made at the
        // router's position, and it has no AudioSource until Setup adds one.
        if (freeInstances.Count > 0)
        {
            soundInstance = freeInstances[0];
            freeInstances.RemoveAt(0);
            return soundInstance;
        }

        soundInstance = new GameObject("MelvovexSound").AddComponent<MelvovexAudioInstance>();
        soundInstance.transform.parent = instance.transform;
        soundInstance.transform.position = instance.transform.position;
        return soundInstance;
    }

    /// <summary>
    /// Pairs one sound template with the instances it has spawned. The constructor subscribes it to
    /// its triggers at once, so subscription must already hold their keys.
    /// </summary>
    public class MelvovexAudioSoundEntry
    {
        public MelvovexAudioSound template;
        public List<MelvovexAudioInstance> instances;

        public MelvovexAudioSoundEntry(MelvovexAudioSound _template)
        {
            template = _template;
            instances = new List<MelvovexAudioInstance>();
            Register();
        }

        public void UpdateTemplate(MelvovexAudioSound _template)
        {
            // Unregister reads the current template's triggers, so it must run before the template
            // is swapped, or the old keys would keep pointing at this entry.
            Unregister();
            template = _template;
            Register();
        }

        public void Update(float _deltaTime)
        {
            // Runs backwards so RemoveAt does not skip an element. A disabled source means
            // ReturnObject already sent the instance to the free pool.
            for (int i = instances.Count - 1; i >= 0; i--)
            {
                if (instances[i].source.enabled)
                {
                    instances[i].AudioUpdate(_deltaTime);
                }
                else
                {
                    instances.RemoveAt(i);
                }
            }
        }

        public void Remove()
        {
            Unregister();

            for (int i = instances.Count - 1; i >= 0; i--)
            {
                instances[i].Cancel(MelvovexAudioData.noneTrigger);
            }
        }

		void Unregister()
		{
            // Without extraTriggers only the first trigger is used, matching Register, and
            // List.Remove drops one occurrence per call.
            for (int i = 0; i < (template.extraTriggers ? template.triggers.Count : 1); i++)
            {
                instance.subscription[template.triggers[i].trigger].Remove(this);
            }

            if (template.cancel)
            {
                for (int i = 0; i < template.triggerCancels.Count; i++)
                {
                    instance.subscription[template.triggerCancels[i].trigger].Remove(this);
                }
            }
        }

        public void Receive(string _trigger, float _pan, float _volume, float _pitch)
        {
            bool result = false;

            // If it's launching a new sound
            bool allowWrite = !template.loop || instances.Count == 0 || instances[0].semaphore == 0;

            // Fetch if this Event is a Cancel trigger
            bool canceler = false;
            if (template.cancel)
            {
                for (int i = 0; i < template.triggerCancels.Count; i++)
                {
                    canceler |= _trigger == template.triggerCancels[i].trigger;
                }
            }

            bool spawner = false;
            // Uses the same trigger range as Register, so only the triggers that were subscribed
            // count as spawners.
            for (int i = 0; i < (template.extraTriggers ? template.triggers.Count : 1); i++)
            {
                spawner |= _trigger == template.triggers[i].trigger;
            }

            // Spawns and modifies sounds if triggered
            if (spawner)
            {
                // result is true only when the start went through, and it then suppresses a cancel
                // from the same trigger. A trigger that also cancels starts nothing when not allowed.
                result = allowWrite;
                // For a looping template whose trigger both spawns and cancels, the first event
                // finds no instance and starts it, and the cancel is skipped. The second finds
                // semaphore 1, so allowWrite is false: nothing starts and the cancel below stops
                // it, acting as a toggle. A spawn-only trigger on a playing loop still reaches
                // StartSound, which re-arms it.
                if (result || !canceler)
                {
                    StartSound(_pan, _volume, _pitch, _trigger);
                }
            }

            // Cancels sounds if triggered (And allowed)
            if (!result && template.cancel && canceler)
            {
                // Goes backwards because instances can be removed while iterating. Each call takes
                // one count off that instance's semaphore.
                for (int i = instances.Count - 1; i >= 0; i--)
                {
                    instances[i].Cancel(_trigger);

                    // Remove the control from the list - If canceled without fade
                    if (!instances[i].isActiveAndEnabled)
                    {
                        instances.RemoveAt(i);
                    }
                }
            }
        }

        public void StartSound(float _pan, float _volume, float _pitch, string _trigger)
        {
            // The template decides from the pitch whether the sound needs its own instance. When
            // it does not, the sound becomes an uncontrolled one-shot that cannot be paused, faded
            // or canceled.
            if (template.NeedGameObject(_pitch))
            {
                // Starts sound
                if (template.loop)
                {
                    // A looping template keeps at most one instance, so later starts re-arm it
                    // through Replay instead of adding another.
                    if (instances.Count > 0)
                    {
                        instances[0].Replay(_pan, _volume, _pitch, _trigger);
                    }
                    else
                    {
                        MelvovexAudioInstance control = MelvovexAudio.instance.GetSoundInstance();
                        control.Setup(template, _pan, _volume, _pitch, _trigger);
                        instances.Add(control);
                    }
                }
                else
                {
                    MelvovexAudioInstance control = MelvovexAudio.instance.GetSoundInstance();
                    control.Setup(template, _pan, _volume, _pitch, _trigger);
                    instances.Add(control);
                }
            }
            else
            {
                // Play sound (But don't control it, save lots of time :D)
                MelvovexAudio.instance.source.panStereo = template.GetPan(_pan);
                MelvovexAudio.instance.source.PlayOneShot(template.GetClip(), template.GetVolume(_volume));
            }
        }

        void Register()
		{
            // Mirrors Unregister. The indexer throws for a trigger name that is not a key, which
            // LoadData prevents by adding every known option first.
            for (int i = 0; i < (template.extraTriggers ? template.triggers.Count : 1); i++)
            {
                instance.subscription[template.triggers[i].trigger].Add(this);
            }

            if (template.cancel)
            {
                for (int i = 0; i < template.triggerCancels.Count; i++)
                {
                    instance.subscription[template.triggerCancels[i].trigger].Add(this);
                }
            }
        }
    }
}
