// Stands in for UnityEngine AudioClip/AudioSource and UnityEngine.Audio.AudioMixer: values only, no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public bool mute { get; set; }
        public float time { get; set; }
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        // Not Unity's: the last clip name given to PlayOneShot and how many one-shots were played.
        [NonSerialized] public string lastOneShot;
        [NonSerialized] public int oneShotCount;

        public void Play() { playing = true; time = 0f; }
        public void Stop() { playing = false; time = 0f; }
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip != null ? clip.name : null; oneShotCount++; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] Dictionary<string, float> values;
        /// <summary>
        /// Any name is stored and true is returned here, unlike Unity, which returns false for a
        /// parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { (values ??= new Dictionary<string, float>())[name] = value; return true; }
        public bool GetFloat(string name, out float value) { value = 0f; return values != null && values.TryGetValue(name, out value); }
    }
}
