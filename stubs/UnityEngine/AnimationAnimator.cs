// Stand-in for the Unity engine's Animator, RuntimeAnimatorController, AnimatorStateInfo and
// AnimatorTransitionInfo, written from the game's calls. One layer; a controller is a set of named states, each
// with a clip, and transitions fired by triggers (or by the end of a state's clip). Transitions are instant, with
// no blending, so the Animator is never inside a transition.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Transition
        {
            public string from, trigger, to;
        }

        internal readonly List<string> stateNames = new List<string>();
        internal readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        internal readonly List<Transition> transitions = new List<Transition>();
        private string defaultStateField;

        /// <summary>Not in the engine: the host adds a state with its clip (null: an empty state of one second).</summary>
        public void AddState(string name, AnimationClip clip)
        {
            if (!stateNames.Contains(name)) stateNames.Add(name);
            clips[name] = clip;
            if (defaultStateField == null) defaultStateField = name;
        }

        /// <summary>
        /// Not in the engine: the host adds a transition from a state (null: from any state) to another, taken when
        /// the trigger is set (trigger null: taken when the from-state's clip reaches its end, its exit time).
        /// </summary>
        public void AddTransition(string fromState, string trigger, string toState)
        {
            transitions.Add(new Transition { from = fromState, trigger = trigger, to = toState });
        }

        /// <summary>Not in the engine: the state entered when the Animator starts; the first state added unless set.</summary>
        public string defaultState
        {
            get { return defaultStateField; }
            set { defaultStateField = value; }
        }

        internal bool HasState(string name) { return name != null && clips.ContainsKey(name); }

        internal AnimationClip ClipOf(string state)
        {
            return state != null && clips.TryGetValue(state, out var clip) ? clip : null;
        }

        // Transitions from any state come first, as in the engine.
        internal Transition TriggeredFrom(string state, ICollection<string> triggers)
        {
            return transitions.FirstOrDefault(t => t.from == null && t.trigger != null && triggers.Contains(t.trigger))
                ?? transitions.FirstOrDefault(t => t.from == state && t.trigger != null && triggers.Contains(t.trigger));
        }

        internal Transition ExitFrom(string state)
        {
            return transitions.FirstOrDefault(t => t.from == state && t.trigger == null);
        }
    }

    public partial class Animator : Behaviour
    {
        private const string LayerPrefix = "Base Layer.";

        private RuntimeAnimatorController controller;
        private float speedField = 1f;
        [NonSerialized] private string current;
        [NonSerialized] private float stateTime;
        [NonSerialized] private readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                Rebind();
            }
        }

        public float speed { get { return speedField; } set { speedField = value; } }

        /// <summary>UnscaledTime: the Animator runs on real time, on while the game is slowed or stopped.</summary>
        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Plays a state; a state already current goes on from its time.</summary>
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        /// <summary>Plays a state from normalizedTime (negative infinity: from the start, or on if it is already current).</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (controller == null || go == null || !go.activeInHierarchy) return;
            if (layer > 0)
            {
                Debug.LogWarning("Invalid Layer Index '" + layer + "'");
                return;
            }
            string target = ShortName(stateName);
            if (!controller.HasState(target))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            bool keepTime = float.IsNegativeInfinity(normalizedTime);
            if (keepTime && target == current) return;
            Enter(target);
            if (!keepTime) stateTime = normalizedTime * StateLength;
        }

        public void SetTrigger(string name)
        {
            if (name != null) triggers.Add(name);
        }

        /// <summary>Evaluates the Animator by hand: takes a triggered transition and advances deltaTime (times speed).</summary>
        public void Update(float deltaTime)
        {
            if (controller == null || go == null || !go.activeInHierarchy) return;
            Advance(deltaTime * speedField);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) return default(AnimatorStateInfo);
            float length = StateLength;
            float normalized = length > 0f ? stateTime / length : (stateTime > 0f ? 1f : 0f);
            return new AnimatorStateInfo(current, normalized, length);
        }

        /// <summary>Transitions are instant here, so this is always the empty info of "not in a transition".</summary>
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }

        // The engine puts an Animator back in its default state when it is enabled.
        private void OnEnable() { Rebind(); }

        internal override void EngineUpdate()
        {
            if (controller != null) Advance((updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speedField);
        }

        private void Rebind()
        {
            triggers.Clear();
            current = null;
            stateTime = 0f;
            if (controller != null && controller.HasState(controller.defaultState)) Enter(controller.defaultState);
        }

        private void Enter(string state)
        {
            current = state;
            stateTime = 0f;
        }

        private static string ShortName(string stateName)
        {
            if (stateName != null && stateName.StartsWith(LayerPrefix, StringComparison.Ordinal)) return stateName.Substring(LayerPrefix.Length);
            return stateName;
        }

        private float StateLength
        {
            get
            {
                var clip = controller?.ClipOf(current);
                return clip != null ? clip.length : 1f;
            }
        }

        private void Advance(float dt)
        {
            if (current == null) return;
            var triggered = controller.TriggeredFrom(current, triggers);
            if (triggered != null && controller.HasState(triggered.to))
            {
                triggers.Remove(triggered.trigger);
                Enter(triggered.to);
            }
            string state = current;
            var clip = controller.ClipOf(state);
            float length = StateLength;
            bool loop = clip != null && (clip.isLooping || clip.wrapMode == WrapMode.Loop);
            float from = stateTime, to = Mathf.Max(0f, from + dt);
            stateTime = to;
            clip?.FireEvents(gameObject, from, to, loop);
            if (destroyed || current != state || controller == null) return;
            var exit = controller.ExitFrom(state);
            if (exit != null && stateTime >= length && controller.HasState(exit.to)) Enter(exit.to);
        }
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        private readonly string stateName;
        private readonly float normalizedTimeField;
        private readonly float lengthField;

        internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
        {
            this.stateName = stateName;
            normalizedTimeField = normalizedTime;
            lengthField = length;
        }

        /// <summary>Whether the state is the named one, by its short name or as "Base Layer.Name".</summary>
        public bool IsName(string name)
        {
            if (stateName == null || name == null) return false;
            return name == stateName || name == "Base Layer." + stateName;
        }

        public float normalizedTime { get { return normalizedTimeField; } }

        public float length { get { return lengthField; } }
    }

    public struct AnimatorTransitionInfo
    {
        public bool IsName(string name) { return false; }
    }
}
