// Stand-in for the Unity engine's UnityEvent family (UnityAction delegates, UnityEvent and UnityEvent<T0>), written
// from the game's calls: AddListener, RemoveListener, RemoveAllListeners and Invoke. Listeners added by code are not
// copied by Instantiate, as in the engine; calls wired in the editor are "persistent" and are copied, their targets
// remapped to the copy; the host wires them with AddPersistentListener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        [NonSerialized] private List<Delegate> calls = new List<Delegate>();

        /// <summary>
        /// Not in the engine: wires a call as the editor does, to a public method of target by name (a GameObject's
        /// "SetActive", a script's "OnButtonClick", a property setter as "set_enabled"). With an argument the method
        /// takes that argument; without one it takes the event's arguments if it has as many parameters, else none.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (ReferenceEquals(target, null)) throw new ArgumentNullException(nameof(target));
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = argument != null });
        }

        public int GetPersistentEventCount() { return persistentCalls.Count; }

        public void RemoveAllListeners() { calls.Clear(); }

        internal void AddCall(Delegate call) { if (call != null) calls.Add(call); }

        internal void RemoveCall(Delegate call) { calls.Remove(call); }

        /// <summary>Persistent calls first, then the listeners added by code, in the order they were added.</summary>
        internal void InvokeAll(object[] args)
        {
            foreach (var call in persistentCalls.ToArray()) call.Invoke(args);
            foreach (var call in calls.ToArray()) Run(call, args);
        }

        private static void Run(Delegate call, object[] args)
        {
            switch (call)
            {
                case UnityAction a: a(); return;
            }
            try { call.DynamicInvoke(args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    // One call wired in the editor: copied with the event, its target remapped by Instantiate.
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        public void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).ToArray();
            MethodInfo method;
            object[] args;
            if (hasArgument)
            {
                method = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
                args = new[] { argument };
            }
            else
            {
                method = methods.FirstOrDefault(m => m.GetParameters().Length == eventArgs.Length) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                args = method != null && method.GetParameters().Length == 0 ? new object[0] : eventArgs;
            }
            if (method == null)
            {
                Debug.LogError("Invalid method " + methodName + " on " + target.name + " for an event call");
                return;
            }
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
