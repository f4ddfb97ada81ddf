using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sound template of MelvovexAudioData: the triggers that start it and those that stop it,
/// and how it plays.
/// </summary>
[Serializable]
public class MelvovexAudioSound
{
    public int version = MelvovexAudioData.version;

    /// <summary>
    /// One clip is picked at random on each play.
    /// </summary>
    public List<AudioClip> clips = new List<AudioClip>();

    /// <summary>
    /// Without extraTriggers only the first trigger starts the sound.
    /// </summary>
    public List<MelvovexAudioTrigger> triggers = new List<MelvovexAudioTrigger>();
    public bool extraTriggers;

    public bool cancel;
    public List<MelvovexAudioTrigger> triggerCancels = new List<MelvovexAudioTrigger>();

    public bool loop;
    public bool music;

    public bool useDelay;
    public float delay;

    public float volume = 1f;
    public bool volumeAuto;
    public float pitch = 1f;
    public float pan;

    /// <summary>
    /// Fired when a sound that is not cancelled ends on its own.
    /// </summary>
    public bool hasTriggerEnd;
    public string endedTrig = MelvovexAudioData.noneTrigger;

    /// <summary>
    /// Version 0 templates were saved before pitch existed and load with 0; they play at their
    /// own speed.
    /// </summary>
    public void CheckVersion()
    {
        if (version < 1 && pitch == 0f)
        {
            pitch = 1f;
        }
        version = MelvovexAudioData.version;
    }

    public AudioClip GetClip()
    {
        return clips.Count > 0 ? clips[UnityEngine.Random.Range(0, clips.Count)] : null;
    }

    public float GetPan(float _pan)
    {
        return Mathf.Clamp(pan + _pan, -1f, 1f);
    }

    public float GetPitch(float _pitch)
    {
        return pitch * _pitch;
    }

    /// <summary>
    /// For the shared source's PlayOneShot, so it applies the music or sfx volume itself.
    /// </summary>
    public float GetVolume(float _volume)
    {
        return (volumeAuto ? _volume : volume * _volume) * (music ? MelvovexAudio.musicVolume : MelvovexAudio.sfxVolume);
    }

    /// <summary>
    /// A sound that loops, can be cancelled, waits, fades, fires an end trigger or changes pitch
    /// needs its own controlled source.
    /// </summary>
    public bool NeedGameObject(float _pitch)
    {
        bool fades = false;
        foreach (MelvovexAudioTrigger trigger in triggers)
        {
            fades |= trigger.fade;
        }
        return loop || cancel || useDelay || fades || hasTriggerEnd || GetPitch(_pitch) != 1f;
    }
}

[Serializable]
public class MelvovexAudioTrigger
{
    public string trigger = MelvovexAudioData.noneTrigger;
    public bool fade;
    public float fadeTime;
}
