/*
 * Plays one controlled sound on its own AudioSource and returns itself to the router's pool when
 * done. The owning entry calls Setup on a new or pooled object, then AudioUpdate every frame while
 * the source stays enabled. semaphore counts outstanding starts: Setup and Replay add one, while
 * Cancel and a finished non-looping clip take one away. At zero with the source stopped,
 * ReturnObject disables the source and re-pools the object. fadein and fadeout are seconds left,
 * and GetVolume turns them into a level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MelvovexAudioInstance : MonoBehaviour
{
    private MelvovexAudioSound template;
    public AudioSource source;

    private float receivedPan;
    private float receivedVolume;
    private float receivedPitch;

    // Timmers
    private float fadeout;
    private float fadeoutMax;
    private float fadein;
    private float fadeinMax;

    private float delay;

    // Local variables
    private bool canceled;

    /// <summary>
    /// Read by the entry's Receive to decide whether a looping sound may start again. ReturnObject
    /// sets it back to 0, so Setup on a pooled object brings it to 1.
    /// </summary>
    public int semaphore;

    // Script variables
    private bool paused;

    public void Setup(MelvovexAudioSound _template, float _pan, float _volume, float _pitch, string _trigger)
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = MelvovexAudio.instance.mixer;
            source.playOnAwake = false;
        }

        semaphore++;
        template = _template;

        fadeout = 0f;
        fadein = 0f;
        delay = 0f;
        canceled = false;

        // Only a trigger marked to fade gives a fade-in. If several triggers match, the last one
        // wins.
        for (int i = 0; i < (template.extraTriggers ? template.triggers.Count : 1); i++)
        {
            if (_trigger == template.triggers[i].trigger && template.triggers[i].fade)
            {
                fadein = template.triggers[i].fadeTime;
                fadeinMax = fadein;
            }
        }

        // Save Pan, Pitch, Volumen
        receivedPan = _pan;
        receivedVolume = _volume;
        receivedPitch = _pitch;

        // Music gets priority 0, which Unity treats as most important, and everything else gets
        // the default 128.
        source.priority = template.music ? 0 : 128;

        if (template.useDelay)
        {
            delay = template.delay;
        }

        // Clip, pitch, volume and pan are applied before the source is enabled and played. With a
        // positive delay Play is left to AudioUpdate.
        Refresh();
        source.enabled = true;

        if (!template.useDelay || delay <= 0f)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Re-arms a live instance without restarting the clip. The pan, volume and pitch arguments are
    /// not applied here.
    /// </summary>
    public void Replay(float _pan, float _volume, float _pitch, string _trigger)
    {
        semaphore++;
        canceled = false;

        if (fadeout > 0f)
        {
            bool applyFade = false;

            for (int i = 0; i < (template.extraTriggers ? template.triggers.Count : 1); i++)
            {
                if (template.triggers[i].trigger == _trigger && template.triggers[i].fade)
                {
                    applyFade = true;
                    fadein = template.triggers[i].fadeTime;
                    fadeinMax = fadein;
                }
            }

            if (applyFade)
            {
                // Keeps the level continuous. With fadeoutMax 2 and fadeout 0.5 left the level is
                // 0.25, and a 1 s fade trigger gives fadein 0.75, so GetVolume yields 1 - 0.75 =
                // 0.25 and rises from there.
                fadein *= 1f - (fadeout / fadeoutMax);
            }

            fadeout = 0f;
        }
    }

    private void Refresh()
    {
        source.clip = template.GetClip();
        source.loop = template.loop;
        source.pitch = template.GetPitch(receivedPitch);
        source.volume = GetVolume();
        source.panStereo = template.GetPan(receivedPan);
    }

    public void Pause()
    {
        paused = true;
        source.Pause();
    }

    public void UnPause()
    {
        paused = false;
        source.UnPause();
    }

    public void Cancel(string _trigger)
    {
        semaphore--;

        // If the Queue its empty, Fade and Destroy (if its not already) Object
        if (semaphore <= 0)
        {
            canceled = true;
            float fadeTime = 0;

            for (int i = 0; i < template.triggerCancels.Count; i++)
            {
                if (_trigger == template.triggerCancels[i].trigger && template.triggerCancels[i].fade)
                {
                    fadeTime = template.triggerCancels[i].fadeTime;
                }
            }

            // Start fade one more time if needed - DO NOT STOP SOUND IF CLIP STILL RUNNING!
            if (fadeTime > 0f && delay <= 0f)
            {
                fadeout = fadeTime;
                fadeoutMax = fadeout;
                // A running fade-in ends here; the fade-out starts from the level it reached.
                if (fadein > 0f)
                {
                    // Stretches the fade-out so it starts at the fade-in's level. With fadein 1 of
                    // fadeinMax 2 (level 0.5) and fadeTime 1, fadeoutMax becomes 2, so fadeout 1 /
                    // 2 = 0.5 carries on from the same level.
                    fadeoutMax /= 1f - (fadein / fadeinMax);
                    fadein = 0f;
                }
            }
            else
            {
                ReturnObject();
            }
        }
    }

	public float GetVolume()
	{
        // Apply Automix Volume - Volume
        float result = 0f;
        // With volumeAuto the template volume is ignored. Otherwise template.volume 0.8 and
        // received 0.5 give 0.4; a fade-in at 0.25 of 1 scales it to 0.3, and the music or sfx
        // multiplier is applied last.
        if (template.volumeAuto)
        {
            result = receivedVolume;
        }
        else
        {
            result = template.volume * receivedVolume;
        }

        // Check fading
        if (fadein > 0f)
        {
            // Fade Inn
            result *= 1f - (fadein / fadeinMax);
        }
        else if (fadeout > 0f)
        {
            result *= fadeout / fadeoutMax;
        }

        // Apply Music/SFX Volume
        result *= template.music ? MelvovexAudio.musicVolume : MelvovexAudio.sfxVolume;

        return result;
    }

    public void ReturnObject()
    {
        // The enabled check keeps a second call from adding the same object to the pool twice.
        if (source.enabled)
        {
            semaphore = 0;
            source.enabled = false;
            MelvovexAudio.instance.freeInstances.Add(this);
        }
    }

	public void AudioUpdate(float _deltaTime)
	{
        // While a delay is pending, fades, end detection and volume updates are all held back, and
        // pausing freezes the countdown.
        if (template.useDelay && delay > 0f)
        {
            // Update delay
            if (!paused)
            {
                delay -= _deltaTime;
                // Play is skipped if a fade-out has started, since that path ends the sound
                // instead.
                if (delay <= 0f && !source.isPlaying && fadeout <= 0)
                {
                    source.Play();
                }
            }
        }
        else
        {
            if (fadeout > 0f)
            {
                fadeout -= _deltaTime;

                if (fadeout <= 0)
                {
                    ReturnObject();
                }
            }

            if (fadein > 0f)
            {
                fadein -= _deltaTime;
            }

            // If sound ends and not loop, release the semaphore, the update its only called if the gameObject its enabled so there's no need to check if it still exists and ready
            if (!template.loop && !source.isPlaying && source.enabled && !paused)
            {
                semaphore--;
            }
            if (semaphore <= 0 && !source.isPlaying)
            {
                ReturnObject();
                // canceled is set only when Cancel drove the count to zero, so the end trigger
                // fires only for natural endings.
                if (!canceled)
                {
                    if (template.hasTriggerEnd)
                    {
                        MelvovexAudio.WEvent(template.endedTrig);
                    }
                }
            }

            // Audio changes during playback depending on timmers fade and possible volume modifier change
            source.volume = GetVolume();
        }
    }

}
