// Stand-in for the Unity engine's AudioClip and AudioSource, written from the game's calls. No sound is made:
// a clip is a name and a length, and a source keeps the state of playing one (clip, position, loop, volume,
// mute), moving its position on each frame by the real (unscaled) time and stopping at the clip's end unless
// it loops.
using System;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        private float lengthField;

        private AudioClip() { }

        /// <summary>Not in the engine: a blank named clip of the given length in seconds, standing for a sound.</summary>
        public AudioClip(string name, float length)
        {
            if (length < 0f) throw new ArgumentException("A clip's length must not be negative");
            this.name = name;
            lengthField = length;
        }

        /// <summary>A silent clip of lengthSamples samples at frequency samples a second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0 || lengthSamples < 0 || channels <= 0) throw new ArgumentException("Bad clip format");
            return new AudioClip { name = name, lengthField = (float)lengthSamples / frequency };
        }

        /// <summary>In seconds.</summary>
        public float length { get { return lengthField; } }
    }

    public sealed partial class AudioSource : Behaviour
    {
        private AudioClip clipField;
        [NonSerialized] private bool playing;
        [NonSerialized] private float position;
        [NonSerialized] private float delay;
        [NonSerialized] private int playFrame = -1;

        /// <summary>Setting another clip stops the one playing.</summary>
        public AudioClip clip
        {
            get { return clipField; }
            set
            {
                if (ReferenceEquals(clipField, value)) return;
                clipField = value;
                playing = false;
                position = 0f;
                delay = 0f;
            }
        }

        /// <summary>Plays the clip when the source is enabled (on a scene load, an activation).</summary>
        public bool playOnAwake { get; set; } = true;

        public bool loop { get; set; }

        public bool mute { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        /// <summary>True from Play (or PlayDelayed) until Stop or the clip's end, while the source is active and enabled.</summary>
        public bool isPlaying { get { return playing && isActiveAndEnabled; } }

        /// <summary>The position in the clip, in seconds.</summary>
        public float time
        {
            get { return position; }
            set
            {
                float length = clipField != null ? clipField.length : 0f;
                position = Math.Max(0f, Math.Min(length, value));
            }
        }

        /// <summary>Plays from the current position; a source already playing starts again from the start.</summary>
        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clipField == null || !isActiveAndEnabled) return;
            if (playing) position = 0f;
            playing = true;
            this.delay = Math.Max(0f, delay);
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
            delay = 0f;
        }

        // Called by the player loop through reflection, as for scripts.
        private void OnEnable() { if (playOnAwake && clipField != null) Play(); }

        private void OnDisable() { Stop(); }

        internal override void EngineUpdate()
        {
            if (!playing) return;
            if (clipField == null || clipField.destroyed) { Stop(); return; }
            if (playFrame == Time.frameCount) return;
            float dt = Time.unscaledDeltaTime;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            position += dt;
            float length = clipField.length;
            if (position < length) return;
            if (loop && length > 0f) position %= length;
            else Stop();
        }
    }
}
