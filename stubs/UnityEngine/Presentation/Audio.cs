// Stand-in for UnityEngine.AudioSource, AudioClip and AudioHighPassFilter (Unity engine, absent here): hold their settings and playing state (Play and one-shots) by clip length and Time; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        public bool LoadAudioData()
        {
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _start;
        private AudioClip _oneShot;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get
            {
                AudioClip playing = _oneShot ?? clip;
                if (_playing && (_oneShot != null || !loop) && playing != null && Time.time >= _start + playing.length / Mathf.Max(Mathf.Abs(pitch), 0.01f))
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            _oneShot = null;
            _playing = clip != null;
            _start = Time.time + delay;
        }

        /// <summary>
        /// While anything is playing, a one-shot is dropped here, and volumeScale is ignored; Unity
        /// plays one-shots on top of whatever the source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && !isPlaying)
            {
                _oneShot = clip;
                _playing = true;
                _start = Time.time;
            }
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _parameters = new System.Collections.Generic.Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and reported as set here; Unity's AudioMixer returns false for a name
        /// that is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
