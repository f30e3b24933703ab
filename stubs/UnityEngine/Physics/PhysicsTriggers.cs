// Stand-in for Unity's physics step trigger messages (Unity engine, absent here): OnTriggerEnter/Stay/Exit from overlap tests once per fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Sends trigger messages by testing each enabled trigger collider's shape against the other
    /// enabled colliders once per Step; a collider that is disabled drops out of the next test, so
    /// its pairs get OnTriggerExit, which Unity does not send when a collider is disabled.
    /// </summary>
    internal static class PhysicsTriggers
    {
        private static Dictionary<(Collider, Collider), (Rigidbody, Rigidbody)> s_Touching = new Dictionary<(Collider, Collider), (Rigidbody, Rigidbody)>();

        public static void Step()
        {
            var now = new Dictionary<(Collider, Collider), (Rigidbody, Rigidbody)>();
            var all = new List<Collider>();
            bool anyTrigger = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                all.Add(c);
                anyTrigger |= c.isTrigger;
            }
            if (!anyTrigger && s_Touching.Count == 0) return;
            if (anyTrigger)
            {
                int n = all.Count;
                var bodies = new Rigidbody[n];
                var shapes = new PhysicsShape[n];
                var hasShape = new bool[n];
                for (int i = 0; i < n; i++)
                {
                    bodies[i] = all[i].attachedRigidbody;
                    hasShape[i] = all[i].TryGetShape(out shapes[i]);
                }
                for (int i = 0; i < n; i++)
                {
                    Collider a = all[i];
                    if (!a.isTrigger || !hasShape[i]) continue;
                    for (int j = 0; j < n; j++)
                    {
                        Collider b = all[j];
                        if (j == i || !hasShape[j] || (b.isTrigger && j < i) || a.gameObject == b.gameObject) continue;
                        if (bodies[i] != null && bodies[i] == bodies[j]) continue;
                        if (bodies[i] == null && bodies[j] == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                        if (!Overlaps(shapes[i], shapes[j])) continue;
                        now[(a, b)] = (bodies[i], bodies[j]);
                    }
                }
            }
            foreach (var pair in s_Touching)
            {
                if (!now.ContainsKey(pair.Key) && !now.ContainsKey((pair.Key.Item2, pair.Key.Item1))) Send("OnTriggerExit", pair.Key, pair.Value);
            }
            var before = s_Touching;
            s_Touching = now;
            foreach (var pair in now)
            {
                bool stay = before.ContainsKey(pair.Key) || before.ContainsKey((pair.Key.Item2, pair.Key.Item1));
                Send(stay ? "OnTriggerStay" : "OnTriggerEnter", pair.Key, pair.Value);
            }
        }

        private static bool Overlaps(PhysicsShape a, PhysicsShape b)
        {
            if (b.parts != null) return System.Array.Exists(b.parts, part => Overlaps(a, part));
            return b.isBox ? a.OverlapsBox(b) : a.OverlapsCapsule(b.p0, b.p1, b.radius);
        }

        private static void Send(string message, (Collider, Collider) pair, (Rigidbody, Rigidbody) bodies)
        {
            SendTo(pair.Item1, bodies.Item1, message, pair.Item2);
            SendTo(pair.Item2, bodies.Item2, message, pair.Item1);
        }

        private static void SendTo(Collider self, Rigidbody body, string message, Collider other)
        {
            Messages.Send(self.m_GameObject, message, other);
            if (body != null && body.m_GameObject != self.m_GameObject) Messages.Send(body.m_GameObject, message, other);
        }
    }
}
