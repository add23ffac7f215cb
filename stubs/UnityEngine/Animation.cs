// Stand-in for the Unity engine's clip animation: Motion, AnimationClip, AnimationEvent, WrapMode and the legacy
// Animation component with its AnimationState entries, written from the game's calls. A clip has a length and
// events but no curves: nothing is posed, only time, play state and the events sent to the object's scripts.
// The Animator (state machine) is in AnimationAnimator.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        private readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        private float lengthField;

        public AnimationClip() { name = ""; }

        /// <summary>Not in the engine as settable: the host gives the clip its length in seconds.</summary>
        public float length
        {
            get { return lengthField; }
            set { lengthField = Mathf.Max(0f, value); }
        }

        public WrapMode wrapMode { get; set; }

        /// <summary>Not in the engine as settable: the host flags a clip as looping (its import setting).</summary>
        public bool isLooping { get; set; }

        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
            set
            {
                eventList.Clear();
                if (value != null) foreach (var e in value) AddEvent(e);
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) throw new ArgumentNullException(nameof(evt));
            eventList.Add(evt);
        }

        internal List<AnimationEvent> EventList { get { return eventList; } }

        private readonly List<(string path, string property, AnimationCurve curve)> curves = new List<(string, string, AnimationCurve)>();

        /// <summary>Animates a property of the object at relativePath; here only a GameObject's m_IsActive (shown while above 0.5).</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (type != typeof(GameObject) || propertyName != "m_IsActive") throw new NotSupportedException(propertyName);
            curves.Add((relativePath, propertyName, curve));
        }

        // Sets the animated properties of go's objects to their values at the clip's time.
        internal void ApplyCurves(GameObject go, float time)
        {
            foreach (var (path, _, curve) in curves)
            {
                var target = string.IsNullOrEmpty(path) ? go.transform : go.transform.Find(path);
                if (target != null) target.gameObject.SetActive(curve.Evaluate(time) > 0.5f);
            }
        }

        internal float[] EventTimes { get { return eventList.Select(e => e.time).ToArray(); } }

        // Sends the events passed while the clip's time moved from 'from' to 'to' to the scripts of go.
        internal void FireEvents(GameObject go, float from, float to, bool loop)
        {
            if (eventList.Count == 0 || go == null) return;
            var passed = ClipClock.Passed(from, to, length, loop, EventTimes).Select(i => eventList[i]).ToList();
            foreach (var e in passed)
            {
                if (go.destroyed) return;
                e.SendTo(go);
            }
        }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        public AnimationEvent() { }

        // Calls functionName on every script of go that has it, with the parameter its signature asks for
        // (none, the float, int, string or object parameter, or the event itself); no receiver is not an error.
        internal void SendTo(GameObject go)
        {
            if (string.IsNullOrEmpty(functionName)) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = Host.FindMethod(mb.GetType(), functionName, 1);
                if (m != null)
                {
                    Host.Call(mb, functionName, new[] { ArgumentFor(m.GetParameters()[0].ParameterType) });
                    continue;
                }
                if (Host.FindMethod(mb.GetType(), functionName, 0) != null) Host.Call(mb, functionName);
            }
        }

        private object ArgumentFor(Type t)
        {
            if (t == typeof(AnimationEvent)) return this;
            if (t == typeof(float)) return floatParameter;
            if (t == typeof(int)) return intParameter;
            if (t == typeof(string)) return stringParameter;
            if (t.IsEnum) return Enum.ToObject(t, intParameter);
            if (typeof(Object).IsAssignableFrom(t)) return t.IsInstanceOfType(objectReferenceParameter) ? objectReferenceParameter : null;
            if (t == typeof(object)) return objectReferenceParameter ?? (object)stringParameter;
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }

    // Not in the engine: which event times a move of a clip's time passes, shared by Animation, Animator and Spine.
    internal static class ClipClock
    {
        /// <summary>
        /// Indices of the times (seconds into a clip of the given length) passed when the clip's time moves from
        /// 'from' to 'to', in the order they are passed. A looping clip's time is unwrapped (it keeps growing) and
        /// passes its times again each loop; a clip that does not loop passes them once, a time at its end included.
        /// Moving backwards passes them in reverse.
        /// </summary>
        internal static List<int> Passed(float from, float to, float length, bool loop, IList<float> times)
        {
            var result = new List<int>();
            if (from == to || times.Count == 0) return result;
            length = Mathf.Max(0f, length);
            var clamped = times.Select(t => Math.Max(0f, Math.Min(t, length))).ToList();
            if (to < from)
            {
                // Backwards: mirror the clip so the walk runs forwards.
                return Passed(length - from, length - to, length, loop, clamped.Select(t => length - t).ToList());
            }
            var order = Enumerable.Range(0, clamped.Count).OrderBy(i => clamped[i]).ToList();
            if (!loop || length <= 0f)
            {
                if (length > 0f && from >= length) return result;
                foreach (int i in order)
                    if (clamped[i] >= from && (clamped[i] < to || to >= length)) result.Add(i);
                return result;
            }
            long first = (long)Math.Floor((double)from / length), last = (long)Math.Floor((double)to / length);
            if (last - first > 10000) first = last - 10000;
            for (long k = first; k <= last; k++)
            {
                double start = (double)k * length;
                foreach (int i in order)
                {
                    double t = clamped[i];
                    if (t < length)
                    {
                        double at = start + t;
                        if (at >= from && at < to) result.Add(i);
                    }
                    else
                    {
                        double at = start + length;
                        if (at > from && at <= to) result.Add(i);
                    }
                }
            }
            return result;
        }

        /// <summary>How many loop ends (multiples of length) a looping clip passes moving forwards from 'from' to 'to'.</summary>
        internal static int LoopEnds(float from, float to, float length)
        {
            if (length <= 0f || to <= from) return 0;
            long n = (long)Math.Floor((double)to / length) - (long)Math.Floor((double)from / length);
            return (int)Math.Min(n, 10000);
        }
    }

    public sealed class AnimationState
    {
        internal readonly Animation owner;
        internal bool playing;
        internal WrapMode wrapModeField;

        internal AnimationState(Animation owner, string name, AnimationClip clip)
        {
            this.owner = owner;
            this.name = name;
            this.clip = clip;
            wrapModeField = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public string name { get; set; }

        public AnimationClip clip { get; internal set; }

        public float time { get; set; }

        public float speed { get; set; } = 1f;

        public float length { get { return clip != null ? clip.length : 0f; } }

        internal bool Loops(out bool clampForever)
        {
            WrapMode m = wrapModeField;
            if (m == WrapMode.Default) m = owner.wrapMode;
            if (m == WrapMode.Default && clip != null && clip.isLooping) m = WrapMode.Loop;
            clampForever = m == WrapMode.ClampForever;
            return m == WrapMode.Loop || m == WrapMode.PingPong;
        }
    }

    public sealed partial class Animation : Behaviour
    {
        // What a scene or prefab holds; copied by Instantiate. The states are built from it on first use.
        private List<AnimationClip> clipList = new List<AnimationClip>();
        private List<string> clipNames = new List<string>();
        private AnimationClip defaultClip;
        private bool playAutomaticallyField = true;
        private WrapMode wrapModeField;
        [NonSerialized] private List<AnimationState> states;

        public bool playAutomatically { get { return playAutomaticallyField; } set { playAutomaticallyField = value; } }

        public WrapMode wrapMode { get { return wrapModeField; } set { wrapModeField = value; } }

        /// <summary>The default clip, played by Play(); setting it adds a state named after the clip if none has that name.</summary>
        public AnimationClip clip
        {
            get { return defaultClip; }
            set
            {
                defaultClip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        private List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    for (int i = 0; i < clipList.Count && i < clipNames.Count; i++)
                        states.Add(new AnimationState(this, clipNames[i], clipList[i]));
                }
                return states;
            }
        }

        public AnimationState this[string name]
        {
            get { return States.FirstOrDefault(s => s.name == name); }
        }

        public bool isPlaying { get { return States.Any(s => s.playing); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new ArgumentNullException(nameof(clip));
            int i = clipNames.IndexOf(newName);
            if (i >= 0) { clipList[i] = clip; } else { clipList.Add(clip); clipNames.Add(newName); }
            var state = this[newName];
            if (state != null) state.clip = clip;
            else States.Add(new AnimationState(this, newName, clip));
        }

        public AnimationClip GetClip(string name)
        {
            return this[name]?.clip;
        }

        public int GetClipCount() { return States.Count; }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            if (defaultClip == null) return false;
            var state = States.FirstOrDefault(s => s.clip == defaultClip && s.name == defaultClip.name)
                        ?? States.FirstOrDefault(s => s.clip == defaultClip);
            if (state == null) { AddClip(defaultClip, defaultClip.name); state = this[defaultClip.name]; }
            return Play(state);
        }

        /// <summary>Plays the named state and stops the others; a state already playing goes on from its time.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return Play(state);
        }

        private bool Play(AnimationState state)
        {
            foreach (var s in States)
                if (s != state && s.playing) StopState(s);
            state.playing = true;
            return true;
        }

        /// <summary>Stops every state and rewinds it to the start.</summary>
        public void Stop()
        {
            foreach (var s in States) StopState(s);
        }

        private static void StopState(AnimationState s)
        {
            s.playing = false;
            s.time = 0f;
        }

        /// <summary>Applies the playing states at their current times (the curves the host gave the clips); no events.</summary>
        public void Sample()
        {
            foreach (var s in States)
                if (s.playing && s.clip != null) s.clip.ApplyCurves(gameObject, s.time);
        }

        private void OnEnable()
        {
            if (playAutomatically && defaultClip != null && !isPlaying) Play();
        }

        private void OnDisable()
        {
            if (states != null) Stop();
        }

        internal override void EngineUpdate()
        {
            Advance(Time.deltaTime);
        }

        private void Advance(float dt)
        {
            foreach (var s in States.ToArray())
            {
                if (!s.playing || s.clip == null) continue;
                float from = s.time, delta = dt * s.speed, to = from + delta;
                float length = s.length;
                bool loop = s.Loops(out bool clampForever);
                bool backwards = delta < 0f || (delta == 0f && s.speed < 0f);
                bool ended = !loop && (backwards ? to <= 0f : to >= length);
                if (ended)
                {
                    if (clampForever) s.time = backwards ? 0f : length;
                    else StopState(s);
                }
                else s.time = to;
                s.clip.ApplyCurves(gameObject, ended ? (backwards ? 0f : length) : s.time);
                s.clip.FireEvents(gameObject, from, to, loop);
                if (destroyed) return;
            }
        }
    }
}
