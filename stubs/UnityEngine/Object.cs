// Stand-in for the Unity engine's object model: Object (name, the destroyed-equals-null rule, Instantiate,
// Destroy, DontDestroyOnLoad, FindObjectOfType), GameObject, Component, Behaviour and Transform.
// Written from the game's calls; the player loop that drives the components is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>
    /// Only three of Unity's HideFlags values are defined here, and those three have the same
    /// numbers as in Unity.
    /// </summary>
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public partial class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;
        [NonSerialized] private readonly int instanceId = ++lastId;
        private static int lastId;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return ReferenceEquals(this, other) || (other is Object o && this == o);
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate -------------------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

        private static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // An object that is neither a GameObject nor a component is copied with
                // MemberwiseClone, so its arrays, lists and other reference fields stay shared
                // with the original, unlike Unity, which copies an asset's serialized data into
                // new values.
                Object asset = (Object)original.MemberwiseCloneObject();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Host.BeginLoad();
            GameObject copy;
            try
            {
                copy = CloneTree(sourceGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                copy.name = sourceGo.name + "(Clone)";
                // Instantiate(original, parent, true) passes no position, so the copy is parented
                // with worldPositionStays false and keeps the original's local position, rotation
                // and scale under the new parent, unlike Unity, where instantiateInWorldSpace true
                // keeps the original's world position and rotation.
                if (parent != null) copy.transform.SetParent(parent, worldSpace && position.HasValue);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { Host.EndLoad(); }
            return original is GameObject ? copy : (Object)map[original];
        }

        private object MemberwiseCloneObject() { return MemberwiseClone(); }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType());
            map[src] = go;
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in src.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engineAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engineType) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !engineType) continue;
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        private static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Object || value is string || value is Delegate) return value;
            Type t = value.GetType();
            if (t.IsArray)
            {
                var arr = (Array)value;
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(MapValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            if (t.IsClass && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && (t.Namespace == null || !t.Namespace.StartsWith("System")))
            {
                var copy = Activator.CreateInstance(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            // A value of any other type, such as a dictionary, an interface-typed object or a
            // class without [Serializable], is set on the copy as the same reference, unlike
            // Unity, which does not copy fields it cannot serialize and leaves them as the new
            // component's constructor made them.
            return value;
        }

        // ---- Destroy and lookup -------------------------------------------------------------------

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Host.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks its root, unlike Unity, which accepts only root
            // GameObjects and components on them and logs a warning for any other.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] internal int sceneId;
        [NonSerialized] internal readonly long order = ++lastOrder;
        private static long lastOrder;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            Type transformType = componentTypes.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            var tr = (Transform)Activator.CreateInstance(transformType, true);
            tr.go = this;
            components.Add(tr);
            sceneId = Host.CurrentSceneId;
            Host.Register(this);
            foreach (var t in componentTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) Host.HierarchyActivationChanged(this, !was);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                var old = transform;
                var tr = (Transform)Activator.CreateInstance(type, true);
                tr.go = this;
                tr.TakeOver(old);
                components[0] = tr;
                return tr;
            }
            Component c;
            Host.constructingFor = this;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Host.constructingFor = null; }
            c.go = this;
            components.Add(c);
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var rt in req.Types)
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(GetComponents(type));
            foreach (Transform child in transform) child.gameObject.CollectInChildren(type, includeInactive, result);
        }

        /// <summary>
        /// Inactive objects on the way up are searched too, here and in GetComponentsInParent,
        /// unlike Unity, which skips inactive GameObjects in these calls unless asked to include
        /// them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            var result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent) result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Host.InvokeMessage(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is not used: each level is sent DontRequireReceiver, so no
            // error is logged when nothing receives the message, unlike Unity, which logs one
            // under RequireReceiver.
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            // The options argument is not passed on: the object itself and each child are sent
            // DontRequireReceiver, so a message that nothing receives logs no error, unlike Unity
            // under RequireReceiver.
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transform) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                // A leading slash is trimmed and the rest is matched against the end of each path,
                // so "/A/B" also finds a B under an A that sits below some other root, unlike
                // Unity, where a leading slash matches only from a root object.
                if (name.Contains("/") ? go.transform.GetPath().EndsWith("/" + name.TrimStart('/')) || go.transform.GetPath() == name.TrimStart('/') : go.name == name)
                    return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, and null from
            // FindGameObjectWithTag and FindWithTag, unlike Unity, which throws a UnityException
            // for it.
            return Host.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go?.transform; } }

        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string t) { return go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }

        // Called every frame by the player loop for live engine components (animation, audio, particles).
        internal virtual void EngineUpdate() { }
    }

    public partial class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started, enableCalled;
        private bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && go != null && go.activeInHierarchy; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] Types;
        public RequireComponent(Type type) { Types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { Types = new[] { type, type2 }; }
        public RequireComponent(Type type, Type type2, Type type3) { Types = new[] { type, type2, type3 }; }
    }

    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentField;
        [NonSerialized] private readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionField;
        private Quaternion localRotationField = Quaternion.identity;
        private Vector3 localScaleField = Vector3.one;

        protected Transform() { }

        internal void TakeOver(Transform old)
        {
            localPositionField = old.localPositionField;
            localRotationField = old.localRotationField;
            localScaleField = old.localScaleField;
            parentField = old.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c.parentField = this; children.Add(c); }
            old.children.Clear();
        }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, whereas
        /// Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal string GetPath() { return parentField == null ? name : parentField.GetPath() + "/" + name; }

        internal void SetParentRaw(Transform p)
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentRaw(p);
            if (p != null) gameObject.dontDestroyOnLoad = false;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Host.HierarchyActivationChanged(gameObject, !wasActive);
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                cur = cur.children.FirstOrDefault(c => c.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentField) if (t == p) return true; return false; }

        public void DetachChildren() { foreach (var c in children.ToList()) c.SetParent(null); }

        /// <summary>
        /// A root object reports 0 here and SetSiblingIndex ignores it, unlike Unity, which reports
        /// and changes a root's place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }

        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }

        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 localEulerAngles { get { return localRotationField.eulerAngles; } set { localRotationField = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
            return parentField == null ? inParent : parentField.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentField == null ? p : parentField.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationField) * (inParent - localPositionField);
            return new Vector3(Div(v.x, localScaleField.x), Div(v.y, localScaleField.y), Div(v.z, localScaleField.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }

        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers) { localRotationField = localRotationField * Quaternion.Euler(eulers); }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 axis, float angle) { localRotationField = localRotationField * Quaternion.AngleAxis(angle, axis); }
    }
}
