// Stands in for Unity's audio: AudioSource, AudioClip and UnityEngine.Audio's mixer. Values are kept; nothing is heard.
// A playing non-looping source stops by itself once its clip's length has run (scaled by pitch).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        private float _time;

        public void Play()
        {
            _time = 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            _time = 0f;
        }

        private void Update()
        {
            if (!isPlaying) return;
            _time += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (_time < clip.length) return;
            if (loop) _time %= clip.length;
            else Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true is returned in this stub, unlike Unity, which returns false
        /// when the mixer exposes no parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
