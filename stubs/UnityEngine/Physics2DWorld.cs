// Stand-in for the Unity engine's 2D physics simulation, written from the game's calls: each fixed step dynamic
// bodies fall and move and stop against solid colliders, kinematic bodies move by their velocity, and the
// trigger and collision messages (OnTriggerEnter2D/Stay2D/Exit2D, OnCollisionEnter2D/Stay2D/Exit2D) are sent.
// Plain and deterministic: shapes are axis-aligned boxes and circles, every pair is tested, no broadphase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Host
    {
        static partial void StepPhysics() { Physics2DWorld.Step(); }

        static partial void ResetPhysics() { Physics2DWorld.Reset(); }
    }

    // Not in the engine: a collider's shape in world space, an axis-aligned box or a circle.
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public float minX, minY, maxX, maxY;

        public bool Valid { get { return circle ? radius > 1e-6f : maxX - minX > 1e-6f && maxY - minY > 1e-6f; } }

        public float Area { get { return circle ? (float)Math.PI * radius * radius : (maxX - minX) * (maxY - minY); } }

        public bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius;
            return p.x >= minX && p.x <= maxX && p.y >= minY && p.y <= maxY;
        }
    }

    // Not in the engine: the 2D physics world the stand-in types share (shapes, contacts, queries, the step).
    internal static class Physics2DWorld
    {
        // Shapes this close count as touching for collision messages (the engine's default contact offset).
        private const float ContactOffset = 0.01f;
        // Triggers need a real overlap deeper than this, so that shapes resting edge to edge do not flicker.
        private const float TriggerSlop = 1e-4f;
        private const int MaxSubsteps = 64;
        private const int ResolveIterations = 8;

        private sealed class Entry
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public RigidbodyType2D kind;
            public Shape2D shape;
            public int layer;
            public bool trigger;
            public int index;

            public bool Moving { get { return kind != RigidbodyType2D.Static; } }
        }

        private sealed class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D bodyA, bodyB;
            public bool trigger;
            public Vector2 normal; // from b towards a
            public Vector2 point;
            public float separation;
        }

        private static readonly Dictionary<(int, int, bool), Contact> contacts = new Dictionary<(int, int, bool), Contact>();

        // Every collider made, in the order made; destroyed ones are dropped as they are met.
        private static readonly List<Collider2D> colliders = new List<Collider2D>();

        internal static void Register(Collider2D c) { colliders.Add(c); }

        internal static void Reset()
        {
            contacts.Clear();
            colliders.Clear();
            Physics2D.ResetSettings();
        }

        // ---- shapes -------------------------------------------------------------------------------

        internal static Shape2D ShapeOf(Collider2D c)
        {
            // The transform's rotation is never read here, so every box stays axis-aligned in
            // world space, unlike Unity, where a BoxCollider2D turns with its transform.
            Transform t = c.transform;
            Vector3 pos = t.position;
            Vector3 scale = t.lossyScale;
            var s = new Shape2D();
            Vector2 offset = c.offset;
            s.center = new Vector2(pos.x + offset.x * scale.x, pos.y + offset.y * scale.y);
            if (c is CircleCollider2D circle)
            {
                s.circle = true;
                s.radius = Math.Abs(circle.radius) * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                s.minX = s.center.x - s.radius; s.maxX = s.center.x + s.radius;
                s.minY = s.center.y - s.radius; s.maxY = s.center.y + s.radius;
            }
            else
            {
                // Only box and circle colliders get a size in this stub. Any other collider type
                // becomes a zero box, which Valid rejects, so it takes no part in the step or in
                // any query. In Unity, polygon, capsule, edge and other colliders collide and are
                // hit by queries.
                Vector2 size = c is BoxCollider2D box ? box.size : Vector2.zero;
                float hw = Math.Abs(size.x * scale.x) * 0.5f, hh = Math.Abs(size.y * scale.y) * 0.5f;
                s.minX = s.center.x - hw; s.maxX = s.center.x + hw;
                s.minY = s.center.y - hh; s.maxY = s.center.y + hh;
            }
            return s;
        }

        /// <summary>The colliders that take part now (live, enabled, on active objects, with a simulated body or none), in the order made.</summary>
        private static List<Entry> Gather(Func<Collider2D, bool> filter = null)
        {
            var list = new List<Entry>();
            bool prune = false;
            foreach (var c in colliders)
            {
                if (c.destroyed || c.gameObject == null || c.gameObject.destroyed) { prune = true; continue; }
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                if (filter != null && !filter(c)) continue;
                var body = c.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                var shape = ShapeOf(c);
                if (!shape.Valid) continue;
                list.Add(new Entry { collider = c, body = body, kind = body == null ? RigidbodyType2D.Static : body.bodyType, shape = shape, layer = c.gameObject.layer, trigger = c.isTrigger, index = list.Count });
            }
            if (prune) colliders.RemoveAll(c => c.destroyed || c.gameObject == null || c.gameObject.destroyed);
            return list;
        }

        private static bool LayersCollide(Entry a, Entry b) { return !Physics2D.GetIgnoreLayerCollision(a.layer, b.layer); }

        private static bool BoxesNear(Shape2D a, Shape2D b, float margin)
        {
            return a.minX - margin <= b.maxX && b.minX - margin <= a.maxX && a.minY - margin <= b.maxY && b.minY - margin <= a.maxY;
        }

        private static float OverlapArea(Shape2D a, Shape2D b)
        {
            float w = Math.Min(a.maxX, b.maxX) - Math.Max(a.minX, b.minX);
            float h = Math.Min(a.maxY, b.maxY) - Math.Max(a.minY, b.minY);
            return w > 0 && h > 0 ? w * h : 0f;
        }

        /// <summary>Separation of two shapes (negative while overlapping), the normal from b towards a, and a contact point.</summary>
        private static void Separate(Shape2D a, Shape2D b, out float separation, out Vector2 normal, out Vector2 point)
        {
            if (a.circle && b.circle)
            {
                Vector2 d = a.center - b.center;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector2.up;
                separation = dist - a.radius - b.radius;
                point = b.center + normal * (b.radius + separation * 0.5f);
                return;
            }
            if (a.circle) { CircleBox(a, b, out separation, out normal, out point); return; }
            if (b.circle)
            {
                CircleBox(b, a, out separation, out normal, out point);
                normal = -normal;
                return;
            }
            float ox = Math.Min(a.maxX, b.maxX) - Math.Max(a.minX, b.minX);
            float oy = Math.Min(a.maxY, b.maxY) - Math.Max(a.minY, b.minY);
            float sx = (a.minX + a.maxX) >= (b.minX + b.maxX) ? 1f : -1f;
            float sy = (a.minY + a.maxY) >= (b.minY + b.maxY) ? 1f : -1f;
            point = new Vector2((Math.Max(a.minX, b.minX) + Math.Min(a.maxX, b.maxX)) * 0.5f,
                                (Math.Max(a.minY, b.minY) + Math.Min(a.maxY, b.maxY)) * 0.5f);
            if (ox <= 0f && oy <= 0f)
            {
                separation = (float)Math.Sqrt(ox * ox + oy * oy);
                normal = separation > 1e-6f ? new Vector2(sx * -ox, sy * -oy) / separation : new Vector2(0f, sy);
            }
            else if (ox <= 0f) { separation = -ox; normal = new Vector2(sx, 0f); }
            else if (oy <= 0f) { separation = -oy; normal = new Vector2(0f, sy); }
            else if (oy <= ox) { separation = -oy; normal = new Vector2(0f, sy); }
            else { separation = -ox; normal = new Vector2(sx, 0f); }
        }

        // The circle c against the box b; the normal points from the box towards the circle.
        private static void CircleBox(Shape2D c, Shape2D b, out float separation, out Vector2 normal, out Vector2 point)
        {
            Vector2 p = c.center;
            var closest = new Vector2(Math.Max(b.minX, Math.Min(p.x, b.maxX)), Math.Max(b.minY, Math.Min(p.y, b.maxY)));
            Vector2 d = p - closest;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d / dist;
                separation = dist - c.radius;
                point = closest;
                return;
            }
            // The centre is inside the box: leave through the nearest face.
            float left = p.x - b.minX, right = b.maxX - p.x, down = p.y - b.minY, up = b.maxY - p.y;
            float best = up; normal = Vector2.up; point = new Vector2(p.x, b.maxY);
            if (down < best) { best = down; normal = Vector2.down; point = new Vector2(p.x, b.minY); }
            if (left < best) { best = left; normal = Vector2.left; point = new Vector2(b.minX, p.y); }
            if (right < best) { best = right; normal = Vector2.right; point = new Vector2(b.maxX, p.y); }
            separation = -(best + c.radius);
        }

        // ---- bodies -------------------------------------------------------------------------------

        internal static Vector2 CenterOfMass(Rigidbody2D body)
        {
            var own = OwnShapes(body);
            var weighted = own.Where(e => !e.trigger).ToList();
            if (weighted.Count == 0) weighted = own;
            float total = 0f;
            Vector2 sum = Vector2.zero;
            foreach (var e in weighted)
            {
                float area = e.shape.Area;
                Vector2 c = e.shape.circle ? e.shape.center : new Vector2((e.shape.minX + e.shape.maxX) * 0.5f, (e.shape.minY + e.shape.maxY) * 0.5f);
                sum += c * area;
                total += area;
            }
            return total > 0f ? sum / total : (Vector2)body.transform.position;
        }

        /// <summary>Rotational inertia about the centre from the largest attached shape (mass times a shape factor).</summary>
        internal static float Inertia(Rigidbody2D body)
        {
            // Only the largest attached shape sets the inertia here, unlike Unity, where every
            // attached collider adds to the body's inertia.
            var own = OwnShapes(body).OrderByDescending(e => e.shape.Area).FirstOrDefault();
            float factor = 0.1f;
            if (own != null)
            {
                var s = own.shape;
                factor = s.circle ? s.radius * s.radius * 0.5f
                    : ((s.maxX - s.minX) * (s.maxX - s.minX) + (s.maxY - s.minY) * (s.maxY - s.minY)) / 12f;
            }
            return Math.Max(body.mass * factor, 1e-4f);
        }

        private static List<Entry> OwnShapes(Rigidbody2D body)
        {
            var list = new List<Entry>();
            foreach (Collider2D c in body.GetComponentsInChildren<Collider2D>())
            {
                if (c.destroyed || !c.isActiveAndEnabled || c.attachedRigidbody != body) continue;
                var s = ShapeOf(c);
                if (s.Valid) list.Add(new Entry { collider = c, body = body, shape = s, trigger = c.isTrigger, layer = c.gameObject.layer });
            }
            return list;
        }

        // ---- the step -----------------------------------------------------------------------------

        internal static void Step()
        {
            float dt = Time.deltaTime;
            var entries = Gather();
            foreach (var body in Host.Live<Rigidbody2D>().ToList())
            {
                if (body.destroyed || !body.simulated) continue;
                Advance(body, entries, dt);
            }
            UpdateContacts(Gather());
        }

        private static void Advance(Rigidbody2D body, List<Entry> entries, float dt)
        {
            Vector2 force = body.pendingForce;
            float torque = body.pendingTorque;
            Vector2? move = body.pendingMove;
            body.pendingForce = Vector2.zero;
            body.pendingTorque = 0f;
            body.pendingMove = null;
            RigidbodyType2D kind = body.bodyType;
            if (kind == RigidbodyType2D.Static || body.sleeping) return;

            var own = entries.Where(e => ReferenceEquals(e.body, body)).ToList();
            Transform tr = body.transform;
            if (move.HasValue)
            {
                Vector3 p = tr.position;
                tr.position = new Vector3(move.Value.x, move.Value.y, p.z);
                Refresh(own);
            }

            if (kind == RigidbodyType2D.Dynamic)
            {
                Vector2 v = body.linearVelocity + (Physics2D.gravity * body.gravityScale + force / body.mass) * dt;
                body.linearVelocity = v * (1f / (1f + dt * body.drag));
                float w = body.angularVelocityValue + (torque != 0f ? torque / Inertia(body) * Mathf.Rad2Deg * dt : 0f);
                body.angularVelocityValue = w * (1f / (1f + dt * body.angularDrag));
            }

            Vector2 delta = move.HasValue ? Vector2.zero : body.linearVelocity * dt;
            var solid = own.Where(e => !e.trigger).ToList();
            if (kind == RigidbodyType2D.Dynamic && solid.Count > 0)
            {
                float reach = Math.Abs(delta.x) + Math.Abs(delta.y) + ContactOffset;
                Shape2D around = solid[0].shape;
                foreach (var s in solid)
                {
                    around.minX = Math.Min(around.minX, s.shape.minX); around.maxX = Math.Max(around.maxX, s.shape.maxX);
                    around.minY = Math.Min(around.minY, s.shape.minY); around.maxY = Math.Max(around.maxY, s.shape.maxY);
                }
                var others = new List<Entry>();
                foreach (var o in entries)
                    if (!o.trigger && !ReferenceEquals(o.body, body) && BoxesNear(around, o.shape, reach) && solid.Any(s => LayersCollide(s, o)))
                        others.Add(o);
                float smallest = solid.Min(s => Math.Min(s.shape.maxX - s.shape.minX, s.shape.maxY - s.shape.minY));
                float maxStep = Math.Max(0.005f, smallest * 0.25f);
                int steps = Math.Min(MaxSubsteps, Math.Max(1, (int)Math.Ceiling(delta.magnitude / maxStep)));
                for (int i = 0; i < steps; i++)
                {
                    if (delta.x != 0f || delta.y != 0f) { Translate(tr, delta / steps); Refresh(own); }
                    Resolve(body, solid, others, own);
                }
            }
            else if (delta.x != 0f || delta.y != 0f)
            {
                Translate(tr, delta);
                Refresh(own);
            }

            float turn = body.angularVelocityValue * dt;
            if (turn != 0f) tr.rotation = Quaternion.Euler(0f, 0f, turn) * tr.rotation;
        }

        private static void Translate(Transform tr, Vector2 by)
        {
            Vector3 p = tr.position;
            tr.position = new Vector3(p.x + by.x, p.y + by.y, p.z);
        }

        private static void Refresh(List<Entry> own)
        {
            foreach (var e in own) e.shape = ShapeOf(e.collider);
        }

        // Pushes the body out of the solid colliders it overlaps, the largest overlap first, and stops its motion into them.
        private static void Resolve(Rigidbody2D body, List<Entry> solid, List<Entry> others, List<Entry> own)
        {
            for (int iteration = 0; iteration < ResolveIterations; iteration++)
            {
                float bestArea = -1f, bestSep = 0f;
                Vector2 bestNormal = Vector2.zero;
                Entry bestOther = null;
                foreach (var s in solid)
                    foreach (var o in others)
                    {
                        if (!BoxesNear(s.shape, o.shape, 0f) || !LayersCollide(s, o)) continue;
                        Separate(s.shape, o.shape, out float sep, out Vector2 n, out Vector2 _);
                        if (sep >= -1e-5f) continue;
                        float area = OverlapArea(s.shape, o.shape);
                        if (area > bestArea) { bestArea = area; bestSep = sep; bestNormal = n; bestOther = o; }
                    }
                if (bestOther == null) return;
                // Only the body being advanced is pushed out here. The other body is neither moved
                // nor given an impulse, unlike Unity, where a collision between two dynamic bodies
                // acts on both.
                Translate(body.transform, bestNormal * -bestSep);
                Refresh(own);
                Vector2 otherVelocity = bestOther.Moving && bestOther.body != null ? bestOther.body.linearVelocity : Vector2.zero;
                float into = Vector2.Dot(body.linearVelocity - otherVelocity, bestNormal);
                // Only the velocity into the surface is removed, and velocity along the surface is
                // kept unchanged. So in this stub a body slides with no friction, unlike Unity,
                // where the friction of the colliders' physics materials slows it.
                if (into < 0f) body.linearVelocity -= bestNormal * into;
            }
        }

        // ---- contacts and messages ----------------------------------------------------------------

        private static (int, int, bool) Key(Collider2D a, Collider2D b, bool trigger)
        {
            int ia = a.GetInstanceID(), ib = b.GetInstanceID();
            return ia < ib ? (ia, ib, trigger) : (ib, ia, trigger);
        }

        private static void UpdateContacts(List<Entry> entries)
        {
            var found = new List<Contact>();
            foreach (var a in entries)
            {
                if (!a.Moving) continue;
                foreach (var b in entries)
                {
                    if (!BoxesNear(a.shape, b.shape, ContactOffset)) continue;
                    if (b == a || (b.Moving && b.index < a.index)) continue;
                    if (ReferenceEquals(a.body, b.body) || !LayersCollide(a, b)) continue;
                    bool trigger = a.trigger || b.trigger;
                    if (!trigger && a.kind != RigidbodyType2D.Dynamic && b.kind != RigidbodyType2D.Dynamic) continue;
                    Separate(a.shape, b.shape, out float sep, out Vector2 n, out Vector2 point);
                    if (trigger ? sep >= -TriggerSlop : sep > ContactOffset) continue;
                    var first = a.index < b.index ? a : b;
                    var second = first == a ? b : a;
                    found.Add(new Contact
                    {
                        a = first.collider, b = second.collider, bodyA = first.body, bodyB = second.body, trigger = trigger,
                        normal = first == a ? n : -n, point = point, separation = sep,
                    });
                }
            }
            found.Sort((x, y) => Order(x).CompareTo(Order(y)));

            var previous = new Dictionary<(int, int, bool), Contact>(contacts);
            var enters = new List<Contact>();
            var stays = new List<Contact>();
            contacts.Clear();
            foreach (var c in found)
            {
                var key = Key(c.a, c.b, c.trigger);
                if (contacts.ContainsKey(key)) continue;
                contacts[key] = c;
                if (previous.Remove(key)) stays.Add(c); else enters.Add(c);
            }

            foreach (var gone in previous.OrderBy(p => p.Key).Select(p => p.Value).ToList()) Send(gone, "Exit");
            foreach (var c in enters)
            {
                if (!Current(c)) continue;
                if (!c.trigger) WakeOnHit(c);
                Send(c, "Enter");
            }
            foreach (var c in stays)
            {
                if (!Current(c)) continue;
                bool awake = (c.bodyA != null && c.bodyA.bodyType != RigidbodyType2D.Static && !c.bodyA.sleeping)
                          || (c.bodyB != null && c.bodyB.bodyType != RigidbodyType2D.Static && !c.bodyB.sleeping);
                if (awake) Send(c, "Stay");
            }
        }

        private static (long, long) Order(Contact c)
        {
            return (c.a.gameObject.order * 64 + c.a.gameObject.components.IndexOf(c.a), c.b.gameObject.order * 64 + c.b.gameObject.components.IndexOf(c.b));
        }

        private static bool Current(Contact c)
        {
            return contacts.TryGetValue(Key(c.a, c.b, c.trigger), out var now) && now == c;
        }

        // A body put to sleep wakes when a moving body starts touching it.
        private static void WakeOnHit(Contact c)
        {
            bool aMoving = c.bodyA != null && c.bodyA.bodyType != RigidbodyType2D.Static && !c.bodyA.sleeping;
            bool bMoving = c.bodyB != null && c.bodyB.bodyType != RigidbodyType2D.Static && !c.bodyB.sleeping;
            if (aMoving && c.bodyB != null) c.bodyB.sleeping = false;
            if (bMoving && c.bodyA != null) c.bodyA.sleeping = false;
        }

        private static void Send(Contact c, string phase)
        {
            if (c.trigger)
            {
                string message = "OnTrigger" + phase + "2D";
                foreach (var go in Receivers(c.a, c.bodyA)) Host.SendToScripts(go, message, c.b);
                foreach (var go in Receivers(c.b, c.bodyB)) Host.SendToScripts(go, message, c.a);
            }
            else
            {
                string message = "OnCollision" + phase + "2D";
                var toA = Collision(c.a, c.bodyA, c.b, c.bodyB, c.normal, c);
                foreach (var go in Receivers(c.a, c.bodyA)) Host.SendToScripts(go, message, toA);
                var toB = Collision(c.b, c.bodyB, c.a, c.bodyA, -c.normal, c);
                foreach (var go in Receivers(c.b, c.bodyB)) Host.SendToScripts(go, message, toB);
            }
        }

        // The message goes to the collider's object and, when it differs, to the object of its body.
        private static IEnumerable<GameObject> Receivers(Collider2D c, Rigidbody2D body)
        {
            var go = c.gameObject;
            if (go != null) yield return go;
            if (body != null && body.gameObject != null && body.gameObject != go) yield return body.gameObject;
        }

        private static Collision2D Collision(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody, Vector2 normal, Contact c)
        {
            var point = new ContactPoint2D { point = c.point, normal = normal, separation = c.separation, collider = other, otherCollider = self };
            // Each collision reports a single contact point here, unlike Unity, where two boxes
            // touching along a side can report two.
            return new Collision2D { collider = other, otherCollider = self, rigidbody = otherBody, otherRigidbody = selfBody, contacts = new[] { point } };
        }

        /// <summary>Ends (with Exit messages) the contacts of a collider that is being disabled, deactivated or destroyed.</summary>
        internal static void EndContactsOf(Collider2D collider)
        {
            End(c => ReferenceEquals(c.a, collider) || ReferenceEquals(c.b, collider));
        }

        /// <summary>Ends (with Exit messages) the contacts of the colliders of a body that stops being simulated.</summary>
        internal static void EndContactsOfBody(Rigidbody2D body)
        {
            End(c => ReferenceEquals(c.bodyA, body) || ReferenceEquals(c.bodyB, body));
        }

        private static void End(Func<Contact, bool> which)
        {
            var ending = contacts.Where(p => which(p.Value)).OrderBy(p => p.Key).ToList();
            foreach (var p in ending) contacts.Remove(p.Key);
            if (!Host.Quitting) foreach (var p in ending) Send(p.Value, "Exit");
        }

        // ---- queries ------------------------------------------------------------------------------

        private static Func<Collider2D, bool> Queryable(int layerMask, float minDepth, float maxDepth)
        {
            bool anyDepth = float.IsNegativeInfinity(minDepth) && float.IsPositiveInfinity(maxDepth);
            return c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                if (c.isTrigger && !Physics2D.queriesHitTriggers) return false;
                if (anyDepth) return true;
                float z = c.transform.position.z;
                return z >= minDepth && z <= maxDepth;
            };
        }

        internal static List<RaycastHit2D> RayHits(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<(float t, int order, RaycastHit2D hit)>();
            if (direction.sqrMagnitude < 1e-12f || float.IsNaN(distance)) return new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            if (distance < 0f) distance = 0f;
            foreach (var e in Gather(Queryable(layerMask, minDepth, maxDepth)))
            {
                if (!Ray(e.shape, origin, d, out float t, out Vector2 normal)) continue;
                if (t > distance) continue;
                if (t == 0f && !Physics2D.queriesStartInColliders) continue;
                var hit = new RaycastHit2D { m_Collider = e.collider, m_Point = origin + d * t, m_Normal = normal, m_Distance = t };
                hits.Add((t, e.index, hit));
            }
            return hits.OrderBy(h => h.t).ThenBy(h => h.order).Select(h => h.hit).ToList();
        }

        // Where a ray from origin along the unit direction d first meets the shape; t = 0 when it starts inside.
        private static bool Ray(Shape2D s, Vector2 origin, Vector2 d, out float t, out Vector2 normal)
        {
            t = 0f;
            normal = -d;
            if (s.Contains(origin)) return true;
            if (s.circle)
            {
                Vector2 m = origin - s.center;
                float b = Vector2.Dot(m, d);
                float c = m.sqrMagnitude - s.radius * s.radius;
                float disc = b * b - c;
                if (disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                normal = ((origin + d * t) - s.center).normalized;
                return true;
            }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 enterNormal = Vector2.zero;
            if (!Slab(origin.x, d.x, s.minX, s.maxX, new Vector2(1f, 0f), ref tMin, ref tMax, ref enterNormal)) return false;
            if (!Slab(origin.y, d.y, s.minY, s.maxY, new Vector2(0f, 1f), ref tMin, ref tMax, ref enterNormal)) return false;
            if (tMax < tMin || tMax < 0f || tMin < 0f) return false;
            t = tMin;
            normal = enterNormal;
            return true;
        }

        private static bool Slab(float o, float d, float lo, float hi, Vector2 axis, ref float tMin, ref float tMax, ref Vector2 enterNormal)
        {
            if (Math.Abs(d) < 1e-12f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            Vector2 n1 = -axis;
            if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n1 = axis; }
            if (t1 > tMin) { tMin = t1; enterNormal = n1; }
            if (t2 < tMax) tMax = t2;
            return tMin <= tMax;
        }

        internal static List<Collider2D> PointOverlaps(Vector2 point, int layerMask, float minDepth, float maxDepth)
        {
            return Gather(Queryable(layerMask, minDepth, maxDepth)).Where(e => e.shape.Contains(point)).Select(e => e.collider).ToList();
        }

        internal static List<Collider2D> CircleOverlaps(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth)
        {
            var probe = new Shape2D { circle = true, center = point, radius = Math.Max(radius, 0f) };
            return Gather(Queryable(layerMask, minDepth, maxDepth)).Where(e => CircleTouches(probe, e.shape)).Select(e => e.collider).ToList();
        }

        private static bool CircleTouches(Shape2D probe, Shape2D s)
        {
            if (s.circle) return (probe.center - s.center).magnitude <= probe.radius + s.radius;
            float cx = Math.Max(s.minX, Math.Min(probe.center.x, s.maxX));
            float cy = Math.Max(s.minY, Math.Min(probe.center.y, s.maxY));
            return (probe.center - new Vector2(cx, cy)).sqrMagnitude <= probe.radius * probe.radius;
        }
    }
}
