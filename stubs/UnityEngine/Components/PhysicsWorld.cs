// Stand-in for Unity's physics simulation step: integrates bodies, rests them on colliders below, pulls joints together and raises trigger/collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        const float StepHeight = 0.3f; // a body already this far into a top face still climbs onto it

        class Contact { public Collider a, b; public bool trigger; }
        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        static bool Live(Component c) { return c != null && c.gameObject.activeInHierarchy; }

        internal static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (Live(c) && c.enabled) list.Add(c);
            return list;
        }

        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            var colliders = ActiveColliders();
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (var c in colliders)
            {
                var rb = c.attachedRigidbody;
                if (rb != null && rb.detectCollisions) bodyOf[c] = rb;
            }

            // Bodies move one after another, and the only push-back is a lift onto a top face.
            // Unlike Unity's solver, there is no sideways or body-against-body response, so a
            // moving body can pass through walls.
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!Live(rb)) continue;
                float before = rb.isKinematic ? 0f : Bottom(rb, colliders, bodyOf);
                rb.Integrate(dt);
                if (!rb.isKinematic) Rest(rb, before, colliders, bodyOf);
            }

            // Every joint found gets the same anchor-to-anchor pull, whatever its type. Unity's
            // springs, limits and free axes are not modelled.
            foreach (var j in Object.FindObjectsOfType<Joint>())
                if (Live(j) && !j.m_Broken) Pull(j, dt);

            Contacts(colliders, bodyOf);
        }

        static bool Solid(Collider c, Rigidbody rb, Dictionary<Collider, Rigidbody> bodyOf)
        {
            Rigidbody other;
            return !c.isTrigger && !(bodyOf.TryGetValue(c, out other) && other == rb);
        }

        static float Bottom(Rigidbody rb, List<Collider> colliders, Dictionary<Collider, Rigidbody> bodyOf)
        {
            float bottom = float.PositiveInfinity;
            foreach (var c in colliders)
            {
                Rigidbody owner;
                if (!c.isTrigger && bodyOf.TryGetValue(c, out owner) && owner == rb)
                    bottom = Mathf.Min(bottom, c.bounds.center.y - c.bounds.extents.y);
            }
            return bottom;
        }

        // A falling body stops on the top face of a solid collider it was above (or barely below) before the step.
        static void Rest(Rigidbody rb, float before, List<Collider> colliders, Dictionary<Collider, Rigidbody> bodyOf)
        {
            if (float.IsInfinity(before)) return;
            float lift = 0f;
            foreach (var mine in colliders)
            {
                Rigidbody owner;
                if (mine.isTrigger || !bodyOf.TryGetValue(mine, out owner) || owner != rb) continue;
                Bounds m = mine.bounds;
                float bottom = m.center.y - m.extents.y;
                foreach (var c in colliders)
                {
                    if (!Solid(c, rb, bodyOf) || Physics.ignoredPairs.Contains(Physics.PairKey(mine, c))) continue;
                    Bounds o = c.bounds;
                    float top = o.center.y + o.extents.y;
                    if (Mathf.Abs(m.center.x - o.center.x) > m.extents.x + o.extents.x) continue;
                    if (Mathf.Abs(m.center.z - o.center.z) > m.extents.z + o.extents.z) continue;
                    if (top <= before + StepHeight && top > bottom) lift = Mathf.Max(lift, top - bottom);
                }
            }
            if (lift <= 0f) return;
            rb.transform.position += new Vector3(0f, lift, 0f);
            if (rb.velocity.y < 0f) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
        }

        // Moves both bodies (by inverse mass) so the anchors meet; breaks when the force needed
        // for that in one step exceeds breakForce.
        static void Pull(Joint j, float dt)
        {
            var self = j.GetComponent<Rigidbody>();
            var other = j.connectedBody;
            Vector3 delta = j.ConnectedWorldAnchor() - j.transform.TransformPoint(j.anchor);
            float w1 = self != null && !self.isKinematic ? 1f / self.mass : 0f;
            float w2 = other != null && !other.isKinematic ? 1f / (other.mass * Mathf.Max(j.connectedMassScale, 1e-4f)) : 0f;
            if (w1 + w2 <= 0f || delta.magnitude <= 0f) return;
            // This is an estimate: the mass-weighted gap over dt squared, not the solver's
            // constraint force that Unity compares with breakForce. For example, a 0.01 gap
            // between two unit masses with dt 0.02 gives 0.01 / 2 / 0.0004 = 12.5.
            float force = delta.magnitude / (w1 + w2) / (dt * dt);
            if (force > j.breakForce)
            {
                var go = j.gameObject;
                j.m_Broken = true;
                Object.Destroy(j);
                go.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Move(self, delta * (w1 / (w1 + w2)), dt);
            Move(other, delta * (-w2 / (w1 + w2)), dt);
        }

        static void Move(Rigidbody rb, Vector3 shift, float dt)
        {
            if (rb == null || rb.isKinematic) return;
            rb.transform.position += shift;
            rb.velocity += shift / dt;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return Mathf.Abs(a.center.x - b.center.x) <= a.extents.x + b.extents.x
                && Mathf.Abs(a.center.y - b.center.y) <= a.extents.y + b.extents.y
                && Mathf.Abs(a.center.z - b.center.z) <= a.extents.z + b.extents.z;
        }

        // Trigger pairs: a trigger and any collider, one of them on a rigidbody. Collision pairs: two
        // solid colliders, one of them on a non-kinematic rigidbody. Enter/Stay/Exit as pairs change.
        static void Contacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> bodyOf)
        {
            var bounds = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bounds[i] = colliders[i].bounds;
            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < colliders.Count; i++)
                for (int k = i + 1; k < colliders.Count; k++)
                {
                    Collider a = colliders[i], b = colliders[k];
                    Rigidbody ra, rbb;
                    bool hasA = bodyOf.TryGetValue(a, out ra), hasB = bodyOf.TryGetValue(b, out rbb);
                    if (!hasA && !hasB || ra == rbb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(hasA && !ra.isKinematic) && !(hasB && !rbb.isKinematic)) continue;
                    long key = Physics.PairKey(a, b);
                    if (Physics.ignoredPairs.Contains(key) || !Overlap(bounds[i], bounds[k])) continue;
                    now[key] = new Contact { a = a, b = b, trigger = trigger };
                }

            var old = s_Contacts;
            s_Contacts = now;
            foreach (var p in now)
                Raise(p.Value, old.ContainsKey(p.Key) ? "Stay" : "Enter");
            foreach (var p in old)
                if (!now.ContainsKey(p.Key) && Live(p.Value.a) && Live(p.Value.b) && p.Value.a.enabled && p.Value.b.enabled)
                    Raise(p.Value, "Exit");
        }

        static void Raise(Contact c, string phase)
        {
            if (c.trigger)
            {
                Send(c.a, "OnTrigger" + phase, c.b);
                Send(c.b, "OnTrigger" + phase, c.a);
                return;
            }
            // Each collision reports a single contact point: the centre of the two boxes' overlap,
            // with a face-axis normal. Unity reports the solver's actual contact points.
            Bounds x = c.a.bounds, y = c.b.bounds;
            Vector3 lo1 = x.center - x.extents, lo2 = y.center - y.extents, hi1 = x.center + x.extents, hi2 = y.center + y.extents;
            var mid = new Vector3(Mathf.Max(lo1.x, lo2.x) + Mathf.Min(hi1.x, hi2.x), Mathf.Max(lo1.y, lo2.y) + Mathf.Min(hi1.y, hi2.y),
                Mathf.Max(lo1.z, lo2.z) + Mathf.Min(hi1.z, hi2.z)) * 0.5f;
            Vector3 n = Normal(x, y);
            Send(c.a, "OnCollision" + phase, new Collision { other = c.b, contacts = new[] { new ContactPoint { point = mid, normal = n } } });
            Send(c.b, "OnCollision" + phase, new Collision { other = c.a, contacts = new[] { new ContactPoint { point = mid, normal = n * -1f } } });
        }

        // Normal on a's side: along the axis of least overlap, from b towards a.
        static Vector3 Normal(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center;
            float ox = a.extents.x + b.extents.x - Mathf.Abs(d.x);
            float oy = a.extents.y + b.extents.y - Mathf.Abs(d.y);
            float oz = a.extents.z + b.extents.z - Mathf.Abs(d.z);
            if (ox <= oy && ox <= oz) return new Vector3(d.x < 0 ? -1f : 1f, 0f, 0f);
            if (oy <= oz) return new Vector3(0f, d.y < 0 ? -1f : 1f, 0f);
            return new Vector3(0f, 0f, d.z < 0 ? -1f : 1f);
        }

        // Messages go to the collider's object and, when different, its rigidbody's object.
        static void Send(Collider receiver, string message, object arg)
        {
            if (receiver == null) return;
            var go = receiver.gameObject;
            var rb = receiver.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject != null)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
