// Plain stand-in for Unity's 2D physics (Unity engine not rebuilt): the fixed step. It moves bodies (gravity,
// forces, velocity; dynamic bodies stop at solid colliders, one axis at a time, as boxes), then finds touching
// collider pairs and sends the trigger and collision enter/stay/exit messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        const float Skin = 0.01f;        // shapes this close are in contact (resting counts)
        const float Tolerance = 0.002f;  // overlap a moving body may have with what it stands on or slides along

        sealed class Contact
        {
            public (int, int, bool) key;
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public bool trigger;
        }
        static Dictionary<(int, int, bool), Contact> contacts = new Dictionary<(int, int, bool), Contact>();

        static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            var live = colliders.Where(c => c.Live).ToList();
            int n = live.Count;
            var shapes = new Shape2D[n];
            var owner = new Rigidbody2D[n];
            for (int i = 0; i < n; i++) { shapes[i] = live[i].WorldShape(); owner[i] = live[i].attachedRigidbody; }

            foreach (var body in bodies.ToArray())
                if (body.Live) Move(body, dt, live, shapes, owner);

            FindContacts(live, shapes, owner);
        }

        static void Move(Rigidbody2D body, float dt, List<Collider2D> live, Shape2D[] shapes, Rigidbody2D[] owner)
        {
            var tr = body.transform;
            var v = body.velocity;
            body.stepVelocity = v;
            if (!body.isKinematic) v += body.force * (dt / body.Mass) + gravity * (body.gravityScale * dt);
            body.force = Vector2.zero;

            // Its own solid colliders sweep; colliders of the body or below its transform never stop it.
            var own = new List<int>();
            var mine = new bool[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                mine[i] = owner[i] == body || live[i].transform.IsChildOf(tr);
                if (owner[i] == body && !live[i].isTrigger) own.Add(i);
            }

            for (int axis = 0; axis < 2; axis++)
            {
                float d = (axis == 0 ? v.x : v.y) * dt;
                if (d == 0f) continue;
                float moved = body.isKinematic ? d : Sweep(own, mine, axis, d, live, shapes);
                // A blocked axis simply loses its velocity. Bounciness and friction from
                // PhysicsMaterial2D take no part in this, unlike in Unity's solver, where a body
                // bounces and slides by its material.
                if (moved != d) { if (axis == 0) v.x = 0f; else v.y = 0f; }
                if (moved == 0f) continue;
                var p = tr.position;
                if (axis == 0) p.x += moved; else p.y += moved;
                tr.position = p;
                Refresh(tr, live, shapes);
            }
            // Turning is applied without a sweep, and nothing here pushes overlapping colliders
            // apart. A body can therefore rotate or sink into a wall and stay there, unlike in
            // Unity, which separates overlapping colliders.
            if (!body.freezeRotation && body.angularVelocity != 0f)
            {
                body.rotation += body.angularVelocity * dt;
                Refresh(tr, live, shapes);
            }
            body.velocity = v;
        }

        static void Refresh(Transform moved, List<Collider2D> live, Shape2D[] shapes)
        {
            for (int i = 0; i < live.Count; i++)
                if (live[i].transform.IsChildOf(moved)) shapes[i] = live[i].WorldShape();
        }

        // How far (signed) the own colliders can go along the axis before a solid collider stops them.
        // Shapes are taken as their bounding boxes; one already sunk deeper than Tolerance does not hold it.
        static float Sweep(List<int> own, bool[] mine, int axis, float d, List<Collider2D> live, Shape2D[] shapes)
        {
            float allowed = Math.Abs(d);
            foreach (int i in own)
            {
                Vector2 aMin = shapes[i].Min, aMax = shapes[i].Max;
                int layer = live[i].gameObject.layer;
                for (int j = 0; j < live.Count; j++)
                {
                    // Colliders belonging to other bodies, dynamic ones included, block the sweep
                    // like walls, and nothing is ever pushed. In Unity, dynamic bodies shove each
                    // other and trade momentum.
                    if (mine[j] || live[j].isTrigger || !LayersCollide(layer, live[j].gameObject.layer)) continue;
                    Vector2 bMin = shapes[j].Min, bMax = shapes[j].Max;
                    bool side = axis == 0
                        ? aMin.y < bMax.y - Tolerance && aMax.y > bMin.y + Tolerance
                        : aMin.x < bMax.x - Tolerance && aMax.x > bMin.x + Tolerance;
                    if (!side) continue;
                    float gap = axis == 0
                        ? (d > 0 ? bMin.x - aMax.x : aMin.x - bMax.x)
                        : (d > 0 ? bMin.y - aMax.y : aMin.y - bMax.y);
                    if (gap < -Tolerance) continue;
                    allowed = Math.Min(allowed, Math.Max(gap, 0f));
                }
            }
            return d > 0 ? allowed : -allowed;
        }

        static bool Dynamic(Rigidbody2D b) { return b != null && !b.isKinematic; }

        static void FindContacts(List<Collider2D> live, Shape2D[] shapes, Rigidbody2D[] owner)
        {
            var next = new Dictionary<(int, int, bool), Contact>();
            for (int i = 0; i < live.Count; i++)
            {
                if (owner[i] == null) continue;   // static pairs never touch: every pair has a body side i
                for (int j = 0; j < live.Count; j++)
                {
                    Rigidbody2D ri = owner[i], rj = owner[j];
                    if (rj != null && j <= i) continue;   // body-body pairs once
                    if (ri == rj) continue;               // both on one body
                    Collider2D a = live[i], b = live[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ri) && !Dynamic(rj)) continue;
                    if (!LayersCollide(a.gameObject.layer, b.gameObject.layer)) continue;
                    Vector2 aMin = shapes[i].Min, aMax = shapes[i].Max, bMin = shapes[j].Min, bMax = shapes[j].Max;
                    if (aMin.x > bMax.x + Skin || bMin.x > aMax.x + Skin || aMin.y > bMax.y + Skin || bMin.y > aMax.y + Skin) continue;
                    if (Shape2D.Distance(shapes[i], shapes[j]) > Skin) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { var t = a; a = b; b = t; var r = ri; ri = rj; rj = r; }
                    var key = (a.GetInstanceID(), b.GetInstanceID(), trigger);
                    next[key] = contacts.TryGetValue(key, out var old) ? old : new Contact { key = key, a = a, b = b, ra = ri, rb = rj, trigger = trigger };
                }
            }

            var prev = contacts;
            contacts = next;
            foreach (var c in next.Values.ToList())
                if (contacts.ContainsKey(c.key)) Notify(c, prev.ContainsKey(c.key) ? "Stay" : "Enter");
            foreach (var c in prev.Values)
                if (!next.ContainsKey(c.key)) Notify(c, "Exit");
        }

        // A collider's object turned off (or is being destroyed): its contacts end now.
        internal static void Drop(Collider2D c)
        {
            foreach (var ct in contacts.Values.Where(x => x.a == (object)c || x.b == (object)c).ToList())
            {
                contacts.Remove(ct.key);
                Notify(ct, "Exit");
            }
        }

        static void Notify(Contact c, string phase)
        {
            if (c.trigger)
            {
                Send(c.a, c.ra, "OnTrigger" + phase + "2D", c.b);
                Send(c.b, c.rb, "OnTrigger" + phase + "2D", c.a);
            }
            else
            {
                string name = "OnCollision" + phase + "2D";
                Send(c.a, c.ra, name, MakeCollision(c.a, c.ra, c.b, c.rb, phase != "Exit"));
                Send(c.b, c.rb, name, MakeCollision(c.b, c.rb, c.a, c.ra, phase != "Exit"));
            }
        }

        // To the collider's object, and to its rigidbody's object when that is another one; only active objects.
        static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            var g = self.go;
            if (Alive(g)) Engine.Send(g, message, arg, true);
            if (body != null && body.go != g && Alive(body.go)) Engine.Send(body.go, message, arg, true);
        }
        static bool Alive(GameObject g) { return g != null && !g.destroyed && !g.pending && g.activeInHierarchy; }

        static Collision2D MakeCollision(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody, bool withContacts)
        {
            var col = new Collision2D
            {
                collider = other, otherCollider = self, rigidbody = otherBody, otherRigidbody = selfBody,
                relativeVelocity = (otherBody != null ? otherBody.stepVelocity : Vector2.zero) - (selfBody != null ? selfBody.stepVelocity : Vector2.zero),
            };
            if (withContacts && self.Live && other.Live)
            {
                Shape2D s = self.WorldShape(), o = other.WorldShape();
                var sum = new Shape2D { c = o.c, e = o.e + s.e, r = o.r + s.r };
                // Only one contact point is built, at the point of the other shape closest to this
                // collider's centre. Unity often reports two contacts, for example for a box
                // resting flat on another box.
                col.contacts = new[] { new ContactPoint2D
                {
                    point = o.Closest(s.c), normal = sum.NormalTowards(s.c), separation = Shape2D.Distance(s, o),
                    collider = other, otherCollider = self,
                } };
            }
            return col;
        }
    }
}
