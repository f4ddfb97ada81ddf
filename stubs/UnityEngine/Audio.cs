// Stands in for Unity's audio: AudioSource keeps its settings and plays nothing, but is "playing" from Play until
// its clip's length has passed (or for good when looping); AudioClip and AudioMixerGroup are blank assets.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float length = 0.5f;
        // A clip named in a Resources .json asset loads as a blank clip.
        [System.Text.Json.Serialization.JsonConstructor] internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] float startedAt = -1, pausedFor = -1;

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        public int priority { get; set; } = 128;

        float Elapsed { get { return pausedFor >= 0 ? pausedFor : (float)Time.UnscaledNow - startedAt; } }

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0 || pausedFor >= 0 || clip == null) return false;
                return loop || Elapsed * System.Math.Abs(pitch) < clip.length;
            }
        }

        public void Play() { startedAt = (float)Time.UnscaledNow; pausedFor = -1; }
        public void Pause() { if (isPlaying) pausedFor = Elapsed; }
        public void UnPause() { if (pausedFor >= 0) { startedAt = (float)Time.UnscaledNow - pausedFor; pausedFor = -1; } }
        // The last one-shot's clip and volume scale, for a test to read.
        public AudioClip oneShotClip { get; private set; }
        public float oneShotVolume { get; private set; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotClip = clip; oneShotVolume = volumeScale; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
