// Stand-in for the Unity engine's player loop: the component lifecycle (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause), coroutines, Invoke, Time and scene loading.
// `Host` is not a Unity type: it is the face the host program (the example, the tests) drives frames through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();
        private static readonly List<GameObject> loadedInBatch = new List<GameObject>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static int loadDepth;
        private static float fixedAccumulator;
        internal static GameObject constructingFor;
        internal static int CurrentSceneId;
        private static int lastSceneId;

        /// <summary>Everything the game logged as an error or exception, for the host to show or check.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Whether Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        // While the player quits, objects go without the messages of the contacts they end.
        internal static bool Quitting;

        /// <summary>The scenes loaded now, by name, in load order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Runs a builder as a scene load does: Awake and OnEnable wait until every object and field is set.</summary>
        public static void Build(Action build)
        {
            BeginLoad();
            try { build(); }
            finally { EndLoad(); }
        }

        public static IEnumerable<GameObject> RootObjects
        {
            get { return gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList(); }
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is T t && !c.destroyed && (!(c is Behaviour b) || b.enabled)) yield return t;
            }
        }

        /// <summary>Forgets every object, scene, resource, pref cache and clock: a fresh start for a test.</summary>
        public static void Reset()
        {
            // As the player quits: every live object is disabled and destroyed (with no physics messages), then forgotten.
            Quitting = true;
            foreach (var go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) DestroyNow(go);
            Quitting = false;
            foreach (var go in gameObjects.ToArray()) go.destroyed = true;
            foreach (var b in behaviours) b.destroyed = true;
            gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            loadedInBatch.Clear(); sceneBuilders.Clear(); nextFrame.Clear(); LoadedScenes.Clear(); Errors.Clear();
            loadDepth = 0; fixedAccumulator = 0; CurrentSceneId = 0; lastSceneId = 0; QuitRequested = false;
            Time.Reset();
            Resources.Clear();
            PlayerPrefs.Forget();
            ResetPhysics();
            ResetInput();
            ResetMedia();
        }

        // Each subsystem's file implements its own: physics (Physics2D.cs), input and UI events (Input.cs), media.
        static partial void ResetPhysics();
        static partial void ResetInput();
        static partial void ResetMedia();
        static partial void StepPhysics();
        static partial void StepInput();

        // ---- registration and lifecycle -----------------------------------------------------------

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            if (loadDepth > 0) loadedInBatch.Add(go);
        }

        internal static void BeginLoad() { loadDepth++; }

        internal static void EndLoad()
        {
            if (--loadDepth > 0) return;
            var batch = loadedInBatch.ToList();
            loadedInBatch.Clear();
            foreach (var go in batch)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) if (c is Behaviour b) Awake(b);
            foreach (var go in batch)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) if (c is Behaviour b) Enable(b);
        }

        private static bool InBatch(GameObject go) { return loadDepth > 0 && loadedInBatch.Contains(go); }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            behaviours.Add(b);
            if (InBatch(c.go) || !c.go.activeInHierarchy) return;
            Awake(b);
            Enable(b);
        }

        private static void Awake(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        private static void Enable(Behaviour b)
        {
            if (b.destroyed || b.enableCalled || !b.enabled || !b.go.activeInHierarchy) return;
            b.enableCalled = true;
            Call(b, "OnEnable");
        }

        private static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.go.activeInHierarchy || InBatch(b.go)) return;
            if (b.enabled) { Awake(b); Enable(b); }
            else Disable(b);
        }

        internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
        {
            if (InBatch(root)) return;
            var all = root.components.OfType<Behaviour>().Where(b => !b.destroyed).ToList();
            foreach (Transform child in root.transform) Collect(child.gameObject, all);
            if (nowActive)
            {
                foreach (var b in all) Awake(b);
                foreach (var b in all) Enable(b);
            }
            else
            {
                foreach (var b in all) Disable(b);
                foreach (var b in all) if (b is MonoBehaviour mb) StopCoroutines(mb, null);
            }
        }

        private static void Collect(GameObject go, List<Behaviour> into)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components) if (c is Behaviour b && !b.destroyed) into.Add(b);
            foreach (Transform child in go.transform) Collect(child.gameObject, into);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) if (c is Behaviour b) Disable(b);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, children included;
                // Unity refuses and only logs an error asking for Destroy on the GameObject
                // itself.
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is Behaviour b) Disable(b);
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b is MonoBehaviour mb) { StopCoroutines(mb, null); invokes.RemoveAll(i => i.owner == mb); }
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- messages by name ---------------------------------------------------------------------

        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsAbstract);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a lifecycle method by name; an exception is logged, as the engine does, and the loop goes on.</summary>
        internal static void Call(Behaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return;
            Run(b, m, args);
        }

        private static void Run(Behaviour b, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(b, args);
                // A message that returns an IEnumerator is started as a coroutine whatever its
                // name, Awake and Update included; Unity runs only some messages, such as Start,
                // as coroutines and does not do so for Awake.
                if (result is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static bool InvokeMessage(MonoBehaviour mb, string name, object value)
        {
            var m = value == null ? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1) : FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            Run(mb, m, ps.Length == 0 ? new object[0] : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            return true;
        }

        /// <summary>Sends a message (a physics callback, say) to the live scripts of one object.</summary>
        public static void SendToScripts(GameObject go, string name, params object[] args)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Call(mb, name, args);
        }

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            return behaviours.Where(b => !b.destroyed && b.enabled && b.awoken && b.go.activeInHierarchy).ToList();
        }

        // ---- the frame ----------------------------------------------------------------------------

        /// <summary>Runs one frame of dt seconds of real time.</summary>
        public static void Frame(float dt = 1f / 30f)
        {
            foreach (var action in nextFrame.ToList()) { nextFrame.Remove(action); action(); }
            Time.Advance(dt);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                foreach (var b in LiveBehaviours()) if (b.enabled && !b.destroyed) Call(b, "FixedUpdate");
                StepPhysics();
                Time.inFixedStep = false;
                ResumeCoroutines(Wait.FixedUpdate);
            }
            StepInput();
            RunStarts();
            foreach (var b in LiveBehaviours()) if (b.enabled && !b.destroyed) Call(b, "Update");
            ResumeCoroutines(Wait.Update);
            RunInvokes();
            foreach (var c in Live<Component>().Where(Ticks).ToList()) if (!c.destroyed) c.EngineUpdate();
            foreach (var b in LiveBehaviours()) if (b.enabled && !b.destroyed) Call(b, "LateUpdate");
            // OnGUI is called once per frame here, with no GUI event behind it; Unity calls it at
            // least twice a frame (layout and repaint) and again for each input event.
            foreach (var b in LiveBehaviours()) if (b.enabled && !b.destroyed) Call(b, "OnGUI");
            ResumeCoroutines(Wait.EndOfFrame);
            RunDestroys();
        }

        /// <summary>Runs frames until the given seconds of real time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += dt) Frame(dt);
        }

        private static readonly Dictionary<Type, bool> ticking = new Dictionary<Type, bool>();

        // Whether a component's type has per-frame engine work (overrides EngineUpdate).
        private static bool Ticks(Component c)
        {
            Type t = c.GetType();
            if (!ticking.TryGetValue(t, out bool ticks))
                ticking[t] = ticks = t.GetMethod("EngineUpdate", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Component);
            return ticks;
        }

        // A behaviour that another's Start switches on starts too before the frame's updates.
        private static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in LiveBehaviours())
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = any = true;
                    Call(b, "Start");
                }
            }
        }

        private static void RunDestroys()
        {
            foreach (var pair in pendingDestroy.ToList())
            {
                if (pair.Key > Time.time) continue;
                pendingDestroy.Remove(pair);
                DestroyNow(pair.Value);
            }
        }

        /// <summary>Tells every live script that the application is paused or resumed.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in behaviours.Where(b => !b.destroyed && b.awoken).ToList()) Call(b, "OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            QuitRequested = true;
            // Only OnApplicationQuit is sent and the prefs saved: objects stay live, with no
            // OnDisable or OnDestroy, until the host calls Reset; a Unity player goes on to
            // disable and destroy every object as it quits.
            foreach (var b in behaviours.Where(b => !b.destroyed && b.awoken).ToList()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- scenes -------------------------------------------------------------------------------

        internal static AsyncOperation LoadScene(string name, LoadSceneMode mode, bool async)
        {
            if (!sceneBuilders.TryGetValue(name, out var build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            nextFrame.Add(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad).ToList())
                        DestroyNow(go);
                    LoadedScenes.Clear();
                }
                int previous = CurrentSceneId;
                CurrentSceneId = ++lastSceneId;
                LoadedScenes.Add(name);
                try { Build(build); }
                finally { CurrentSceneId = previous == 0 || mode == LoadSceneMode.Single ? lastSceneId : previous; }
                op.Complete();
            });
            return op;
        }

        // ---- coroutines and Invoke ----------------------------------------------------------------

        internal enum Wait { Update, FixedUpdate, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; }
                if (!more || co.owner.destroyed) { Finish(co); return; }
                object y = co.routine.Current;
                if (y is IEnumerator nested)
                {
                    var child = StartCoroutine(co.owner, nested, null);
                    if (child == null || child.done) continue;
                    co.waitFor = child;
                }
                else if (y is Coroutine started && started.done) continue;
                else co.waitFor = y;
                co.waitStart = Time.time;
                co.yieldedFrame = Time.frameCount;
                co.yieldedInFixed = Time.inFixedStep;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var waiter in coroutines.Where(c => c.waitFor == co).ToList()) Resume(waiter);
        }

        private static void Resume(Coroutine co)
        {
            co.waitFor = null;
            Step(co);
        }

        private static void ResumeCoroutines(Wait phase)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner.destroyed || co.owner.go == null) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Resume(co);
            }
        }

        private static bool Ready(Coroutine co, Wait phase)
        {
            object w = co.waitFor;
            switch (w)
            {
                case WaitForFixedUpdate _: return phase == Wait.FixedUpdate;
                case WaitForEndOfFrame _: return phase == Wait.EndOfFrame;
                case Coroutine _: return false;
            }
            if (phase != Wait.Update) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time - co.waitStart >= s.seconds - 1e-5f;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction c: return !c.keepWaiting;
            }
            return co.yieldedFrame < Time.frameCount || co.yieldedInFixed;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && (which == null || which(c))).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, name = name, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Any(i => i.owner == owner && (name == null || i.name == name));
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.OrderBy(i => i.at).ToList())
            {
                if (i.at > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                // Call finds no method and does nothing, so an Invoke of a method name the script
                // lacks passes silently; Unity logs an error that the method couldn't be called.
                Call(i.owner, i.name);
            }
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public float at, repeat;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done, yieldedInFixed;
        internal object waitFor;
        internal float waitStart;
        internal int yieldedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until - 1e-5f; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress stays 0 until the load runs at the start of the next frame and then jumps to 1;
        /// Unity reports partial progress while a load is under way.
        /// </summary>
        public float progress { get; private set; }
        /// <summary>
        /// This flag is stored but never read: a load completes and activates its scene even when
        /// it is false, where Unity holds the load at progress 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Complete has run is never called here; Unity calls a handler added
        /// to a finished operation right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime * timeScale : scaledDelta; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Like every clock here, it moves only by the dt each Frame is given, so a host that runs
        /// ten frames of 1/30 s reads about 0.333 s whatever the wall clock did; Unity's reads real
        /// time, paused or not.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Not reset by a scene load: after a scene loads at a time of 12 s it still reads 12,
        /// where Unity's would read 0 and count from the load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Gives the frame's time, not the start of the last fixed step; in Unity fixedTime moves
        /// in fixedDeltaTime steps, and Time.time read inside FixedUpdate returns that fixed time,
        /// which this stub's time never does.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// No smoothing: it equals deltaTime every frame, so one slow frame shows in full, unlike
        /// Unity's averaged value.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        private static float scaledDelta;
        internal static bool inFixedStep;
        // The system clock when the run began: the device's clock goes on from there with the frames (UnbiasedTime).
        internal static DateTime startedUtc = DateTime.UtcNow;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            scaledDelta = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += scaledDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = scaledDelta = 0f;
            startedUtc = DateTime.UtcNow;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Host.FindMethod(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
            return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopAllCoroutines() { Host.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Host.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }

        public bool IsInvoking() { return Host.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName, LoadSceneMode.Single, false); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.LoadScene(sceneName, mode, false); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.LoadScene(sceneName, LoadSceneMode.Single, true); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Host.LoadScene(sceneName, mode, true); }
    }
}
