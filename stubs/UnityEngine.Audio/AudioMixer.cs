// Stand-in for the Unity engine's UnityEngine.Audio mixer, written from the game's calls: snapshots that the
// game moves the mixer to (TransitionTo), and the mixer's update mode. No sound is mixed; the mixer records
// which snapshot it is in, for the host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public partial class AudioMixer : Object
    {
        private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        /// <summary>Not in the engine: a mixer with the named snapshots; it starts in the first.</summary>
        public AudioMixer(string name, params string[] snapshotNames)
        {
            this.name = name;
            foreach (var s in snapshotNames) snapshots.Add(new AudioMixerSnapshot(this, s));
            currentSnapshot = snapshots.Count > 0 ? snapshots[0] : null;
        }

        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>The snapshot with that name, or null.</summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }

        /// <summary>Not in the engine: the snapshot the mixer was last moved to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        /// <summary>Not in the engine: the time the last move to a snapshot was given to take, in seconds.</summary>
        public float lastTransitionTime { get; internal set; }
    }

    public partial class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.currentSnapshot = this;
            audioMixer.lastTransitionTime = timeToReach;
        }
    }
}
