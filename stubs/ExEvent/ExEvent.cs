// Stand-in for the ExEvent event bus: a behaviour registers its [ExEventHandler(typeof(E))] methods when it
// wakes and drops them when it is destroyed; BaseEvent.Call hands an event to every registered live handler,
// in the order they registered. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExEvent
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ExEventHandlerAttribute : Attribute
    {
        public readonly Type EventType;
        public ExEventHandlerAttribute(Type eventType) { EventType = eventType; }

        // The game passes false here for some handlers; delivery is the same: every registered live handler.
        public ExEventHandlerAttribute(Type eventType, bool flag) { EventType = eventType; }
    }

    public abstract class BaseEvent
    {
        private static readonly List<(Type type, EventBehaviour target, MethodInfo method)> handlers = new List<(Type, EventBehaviour, MethodInfo)>();

        internal static void Register(EventBehaviour target)
        {
            if (handlers.Any(h => ReferenceEquals(h.target, target))) return;
            for (Type t = target.GetType(); t != null && t != typeof(EventBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (var a in m.GetCustomAttributes<ExEventHandlerAttribute>())
                        handlers.Add((a.EventType, target, m));
        }

        internal static void Unregister(EventBehaviour target) { handlers.RemoveAll(h => ReferenceEquals(h.target, target)); }

        public static void Call(BaseEvent e)
        {
            foreach (var h in handlers.ToList())
            {
                if (!h.type.IsInstanceOfType(e) || h.target == null) continue;
                try { h.method.Invoke(h.target, h.method.GetParameters().Length == 0 ? new object[0] : new object[] { e }); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }
    }

    public class EventBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { BaseEvent.Register(this); }

        protected virtual void OnDestroy() { BaseEvent.Unregister(this); }
    }
}
