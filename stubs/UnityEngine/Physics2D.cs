// Stand-in for the Unity engine's 2D physics types: Physics2D queries, RaycastHit2D, Collider2D, BoxCollider2D,
// CircleCollider2D, Rigidbody2D, Collision2D and ContactPoint2D, written from the game's calls.
// Shapes are axis-aligned boxes and circles (a box ignores its transform's rotation). The simulation that moves
// bodies and sends the trigger and collision messages is in Physics2DWorld.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get; set; } = defaultGravity;

        /// <summary>Whether queries (raycasts, overlaps) report trigger colliders; true by default, as in the engine.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        /// <summary>Whether a ray that starts inside a collider hits it (at distance 0); true by default.</summary>
        public static bool queriesStartInColliders { get; set; } = true;

        // The layer collision matrix (the game sets it in the project settings; the host sets it through this call).
        private static readonly bool[,] ignoredLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32)
                throw new ArgumentOutOfRangeException("layer", "Layer numbers must be between 0 and 31.");
            ignoredLayers[layer1, layer2] = ignore;
            ignoredLayers[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32) return false;
            return ignoredLayers[layer1, layer2];
        }

        internal static void ResetSettings()
        {
            gravity = defaultGravity;
            queriesHitTriggers = true;
            queriesStartInColliders = true;
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
        }

        // ---- raycasts -----------------------------------------------------------------------------

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, float.NegativeInfinity, float.PositiveInfinity); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        { return Raycast(origin, direction, distance, DefaultRaycastLayers, float.NegativeInfinity, float.PositiveInfinity); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        { return Raycast(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth)
        { return Raycast(origin, direction, distance, layerMask, minDepth, float.PositiveInfinity); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = Physics2DWorld.RayHits(origin, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Physics2DWorld.RayHits(origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        /// <summary>Fills results with the hits nearest first (entries past the count are left as they were) and returns the count.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            var hits = Physics2DWorld.RayHits(origin, direction, distance, layerMask, minDepth, maxDepth);
            return Fill(hits, results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 d = end - start;
            return Raycast(start, d, d.magnitude, layerMask, minDepth, maxDepth);
        }

        // ---- overlaps -----------------------------------------------------------------------------

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Physics2DWorld.PointOverlaps(point, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Physics2DWorld.PointOverlaps(point, layerMask, minDepth, maxDepth).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Physics2DWorld.CircleOverlaps(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Physics2DWorld.CircleOverlaps(point, radius, layerMask, minDepth, maxDepth).ToArray();
        }

        /// <summary>Fills results with the overlapping colliders (entries past the count are left as they were) and returns the count.</summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Physics2DWorld.CircleOverlaps(point, radius, layerMask, minDepth, maxDepth), results);
        }

        private static int Fill<T>(List<T> found, T[] results)
        {
            if (results == null) throw new ArgumentNullException(nameof(results));
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal Vector2 m_Normal;
        internal float m_Distance;

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        /// <summary>True when the ray hit something.</summary>
        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        protected Collider2D() { Physics2DWorld.Register(this); }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        /// <summary>The body this collider moves with: the Rigidbody2D on its object or the nearest one above it.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The world box around the shape (zero size while the collider is disabled or inactive, as in the engine).</summary>
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled || destroyed) return new Bounds(Vector3.zero, Vector3.zero);
                var s = Physics2DWorld.ShapeOf(this);
                float z = transform.position.z;
                return new Bounds(new Vector3((s.minX + s.maxX) * 0.5f, (s.minY + s.maxY) * 0.5f, z),
                                  new Vector3(s.maxX - s.minX, s.maxY - s.minY, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled || destroyed) return false;
            return Physics2DWorld.ShapeOf(this).Contains(point);
        }

        // Lifecycle message from the player loop: a collider that is disabled, deactivated or destroyed ends its contacts.
        private void OnDisable() { Physics2DWorld.EndContactsOf(this); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private bool m_Simulated = true;

        [NonSerialized] internal Vector2 linearVelocity;
        [NonSerialized] internal float angularVelocityValue;
        [NonSerialized] internal Vector2 pendingForce;
        [NonSerialized] internal float pendingTorque;
        [NonSerialized] internal Vector2? pendingMove;
        [NonSerialized] internal bool sleeping;

        [SerializeField] private float m_LinearDrag;
        [SerializeField] private float m_AngularDrag = 0.05f;

        public float drag { get { return m_LinearDrag; } set { m_LinearDrag = Math.Max(value, 0f); } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(value, 0f); } }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                if (m_BodyType == value) return;
                m_BodyType = value;
                if (value == RigidbodyType2D.Static) { linearVelocity = Vector2.zero; angularVelocityValue = 0f; }
                pendingForce = Vector2.zero;
                pendingTorque = 0f;
                sleeping = false;
            }
        }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        /// <summary>Whether the body takes part in the simulation; turning it off ends its colliders' contacts.</summary>
        public bool simulated
        {
            get { return m_Simulated; }
            set
            {
                if (m_Simulated == value) return;
                m_Simulated = value;
                if (!value) Physics2DWorld.EndContactsOfBody(this);
            }
        }

        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 0.0001f); } }

        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }

        public Vector2 velocity
        {
            get { return linearVelocity; }
            set
            {
                if (m_BodyType == RigidbodyType2D.Static) return;
                linearVelocity = value;
                if (value.x != 0f || value.y != 0f) sleeping = false;
            }
        }

        /// <summary>Degrees per second about the z axis.</summary>
        public float angularVelocity
        {
            get { return angularVelocityValue; }
            set
            {
                if (m_BodyType == RigidbodyType2D.Static) return;
                angularVelocityValue = value;
                if (value != 0f) sleeping = false;
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                transform.position = new Vector3(value.x, value.y, transform.position.z);
                sleeping = false;
            }
        }

        /// <summary>The centre of the attached solid colliders, weighted by area (the object's position without any).</summary>
        public Vector2 worldCenterOfMass { get { return Physics2DWorld.CenterOfMass(this); } }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) linearVelocity += force / m_Mass;
            else pendingForce += force;
            sleeping = false;
        }

        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }

        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) angularVelocityValue += torque / Physics2DWorld.Inertia(this) * Mathf.Rad2Deg;
            else pendingTorque += torque;
            sleeping = false;
        }

        /// <summary>Moves the body to the position in the next physics step.</summary>
        public void MovePosition(Vector2 target)
        {
            if (m_BodyType == RigidbodyType2D.Static) return;
            pendingMove = target;
            sleeping = false;
        }

        public bool IsSleeping() { return sleeping; }

        /// <summary>Stops the body (velocity zero) until it is woken by WakeUp, a new velocity or force, or a moving body hitting it.</summary>
        public void Sleep()
        {
            sleeping = true;
            linearVelocity = Vector2.zero;
            angularVelocityValue = 0f;
            pendingForce = Vector2.zero;
            pendingTorque = 0f;
        }

        public void WakeUp() { sleeping = false; }
    }

    public class ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>Points from the other collider towards the one receiving the message.</summary>
        public Vector2 normal { get; internal set; }
        /// <summary>Distance between the shapes at the point; negative while they overlap.</summary>
        public float separation { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
    }

    /// <summary>What OnCollisionEnter2D/Stay2D/Exit2D receive: the other side of the contact.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }

        /// <summary>The incoming object: the other body's object when it has a body, else the other collider's.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null; } }

        public Transform transform { get { var g = gameObject; return g != null ? g.transform : null; } }
    }
}
