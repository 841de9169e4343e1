// Stand-in for Unity's sound (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio): nothing is heard; a source plays for its clip's length in simulated time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; a placeholder clip lasts 1 s. The host may set it.
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        bool playing;        // clip started by Play and not stopped
        float startTime;     // Time.time at which the clip was at 0
        float oneShotsEnd;   // Time.time at which the last PlayOneShot ends

        float Length { get { return clip == null ? 0f : clip.length; } }

        // True while the clip started by Play has not reached its end (always while looping) or a one-shot still sounds.
        public bool isPlaying
        {
            get { return (playing && (loop || Time.time < startTime + Length)) || Time.time < oneShotsEnd; }
        }

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            oneShotsEnd = Mathf.Max(oneShotsEnd, Time.time + clip.length);
        }

        public void Stop()
        {
            playing = false;
            oneShotsEnd = 0f;
        }
    }
}

namespace UnityEngine.Audio
{
    // Keeps the exposed parameters that were set.
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }
}
