// Stand-in helper for the UnityEngine physics queries (Unity engine, absent here): world-space box and capsule geometry.
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        public bool isBox;
        public Vector3 center;
        public Quaternion rotation;
        public Vector3 half;
        public Vector3 p0;
        public Vector3 p1;
        public float radius;
        public PhysicsShape[] parts; // a shape of separate pieces (a mesh's): the union of these

        public static PhysicsShape Union(PhysicsShape[] parts)
        {
            if (parts.Length == 1) return parts[0];
            PhysicsShape s = new PhysicsShape();
            s.parts = parts;
            s.rotation = Quaternion.identity;
            return s;
        }

        public static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            PhysicsShape s = new PhysicsShape();
            s.isBox = true;
            s.center = center;
            s.rotation = rotation;
            s.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            return s;
        }

        public static PhysicsShape Capsule(Vector3 p0, Vector3 p1, float radius)
        {
            PhysicsShape s = new PhysicsShape();
            s.p0 = p0;
            s.p1 = p1;
            s.radius = Math.Abs(radius);
            s.rotation = Quaternion.identity;
            return s;
        }

        public Bounds bounds
        {
            get
            {
                if (parts != null)
                {
                    Bounds all = parts[0].bounds;
                    foreach (PhysicsShape part in parts) all.Encapsulate(part.bounds);
                    return all;
                }
                if (isBox)
                {
                    Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
                    Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
                    Vector3 az = rotation * new Vector3(0f, 0f, half.z);
                    Vector3 e = new Vector3(
                        Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                        Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                        Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                    return new Bounds(center, e * 2f);
                }
                Bounds b = new Bounds(p0, Vector3.zero);
                b.Encapsulate(p1);
                b.Expand(radius * 2f);
                return b;
            }
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (parts != null)
            {
                Vector3 best = parts[0].ClosestPoint(p);
                foreach (PhysicsShape part in parts)
                {
                    Vector3 near = part.ClosestPoint(p);
                    if ((near - p).sqrMagnitude < (best - p).sqrMagnitude) best = near;
                }
                return best;
            }
            if (isBox)
            {
                Quaternion inv = Quaternion.Inverse(rotation);
                Vector3 local = inv * (p - center);
                Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                return center + rotation * clamped;
            }
            Vector3 q = ClosestOnSegment(p0, p1, p);
            Vector3 d = p - q;
            float m = d.magnitude;
            if (m <= radius) return p;
            return q + d / m * radius;
        }

        public float Distance(Vector3 p)
        {
            return (ClosestPoint(p) - p).magnitude;
        }

        public float DistanceToSegment(Vector3 a, Vector3 b)
        {
            if (parts != null)
            {
                float least = float.PositiveInfinity;
                foreach (PhysicsShape part in parts) least = Math.Min(least, part.DistanceToSegment(a, b));
                return least;
            }
            if ((b - a).sqrMagnitude < 1e-12f) return Distance(a);
            float lo = 0f;
            float hi = 1f;
            for (int i = 0; i < 50; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (Distance(Vector3.LerpUnclamped(a, b, m1)) <= Distance(Vector3.LerpUnclamped(a, b, m2))) hi = m2;
                else lo = m1;
            }
            return Math.Min(Distance(Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f)), Math.Min(Distance(a), Distance(b)));
        }

        public bool OverlapsSphere(Vector3 c, float r)
        {
            return Distance(c) <= r;
        }

        public bool OverlapsCapsule(Vector3 a, Vector3 b, float r)
        {
            return DistanceToSegment(a, b) <= r;
        }

        public bool OverlapsBox(PhysicsShape box)
        {
            if (parts != null) return Array.Exists(parts, part => part.OverlapsBox(box));
            if (!isBox) return box.DistanceToSegment(p0, p1) <= radius;
            Vector3[] a = { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            Vector3[] b = { box.rotation * Vector3.right, box.rotation * Vector3.up, box.rotation * Vector3.forward };
            Vector3 t = box.center - center;
            for (int i = 0; i < 3; i++)
            {
                if (Separated(a[i], a, b, half, box.half, t)) return false;
                if (Separated(b[i], a, b, half, box.half, t)) return false;
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Vector3 axis = Vector3.Cross(a[i], b[j]);
                    if (axis.sqrMagnitude < 1e-10f) continue;
                    if (Separated(axis, a, b, half, box.half, t)) return false;
                }
            }
            return true;
        }

        private static bool Separated(Vector3 axis, Vector3[] a, Vector3[] b, Vector3 ha, Vector3 hb, Vector3 t)
        {
            float ra = Math.Abs(Vector3.Dot(a[0], axis)) * ha.x + Math.Abs(Vector3.Dot(a[1], axis)) * ha.y + Math.Abs(Vector3.Dot(a[2], axis)) * ha.z;
            float rb = Math.Abs(Vector3.Dot(b[0], axis)) * hb.x + Math.Abs(Vector3.Dot(b[1], axis)) * hb.y + Math.Abs(Vector3.Dot(b[2], axis)) * hb.z;
            return Math.Abs(Vector3.Dot(t, axis)) > ra + rb;
        }

        // Sweeps a sphere of radius r (0 for a ray) from origin along unit dir; false when not hit or when starting inside.
        public bool Cast(Vector3 origin, Vector3 dir, float maxDistance, float r, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = Vector3.zero;
            normal = Vector3.zero;
            if (Distance(origin) <= r) return false;
            if (parts != null)
            {
                bool found = false;
                foreach (PhysicsShape part in parts)
                {
                    float d;
                    Vector3 pt;
                    Vector3 nm;
                    if (part.Cast(origin, dir, maxDistance, r, out d, out pt, out nm) && (!found || d < distance))
                    {
                        distance = d;
                        point = pt;
                        normal = nm;
                        found = true;
                    }
                }
                return found;
            }
            float best = float.PositiveInfinity;
            if (isBox)
            {
                Quaternion inv = Quaternion.Inverse(rotation);
                Vector3 lo = inv * (origin - center);
                Vector3 ld = inv * dir;
                float t;
                if (r <= 0f)
                {
                    if (RayBox(lo, ld, half, out t)) best = t;
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 h = half;
                        h[i] += r;
                        if (RayBox(lo, ld, h, out t) && t < best) best = t;
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        int j = (i + 1) % 3;
                        int k = (i + 2) % 3;
                        for (int sj = -1; sj <= 1; sj += 2)
                        {
                            for (int sk = -1; sk <= 1; sk += 2)
                            {
                                Vector3 e0 = Vector3.zero;
                                e0[j] = sj * half[j];
                                e0[k] = sk * half[k];
                                Vector3 e1 = e0;
                                e0[i] = -half[i];
                                e1[i] = half[i];
                                if (RayCapsule(lo, ld, e0, e1, r, out t) && t < best) best = t;
                            }
                        }
                    }
                }
            }
            else
            {
                float t;
                if (RayCapsule(origin, dir, p0, p1, radius + r, out t)) best = t;
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            distance = best;
            Vector3 c = origin + dir * best;
            point = ClosestPoint(c);
            Vector3 n = c - point;
            if (n.sqrMagnitude < 1e-6f)
            {
                Vector3 inner = isBox ? center : ClosestOnSegment(p0, p1, c);
                n = c - inner;
                if (isBox)
                {
                    Vector3 local = Quaternion.Inverse(rotation) * n;
                    int axis = 0;
                    float bestRatio = -1f;
                    for (int i = 0; i < 3; i++)
                    {
                        float ratio = half[i] > 0f ? Math.Abs(local[i]) / half[i] : float.PositiveInfinity;
                        if (ratio > bestRatio)
                        {
                            bestRatio = ratio;
                            axis = i;
                        }
                    }
                    Vector3 ln = Vector3.zero;
                    ln[axis] = local[axis] >= 0f ? 1f : -1f;
                    n = rotation * ln;
                }
            }
            normal = n.sqrMagnitude > 0f ? n.normalized : -dir;
            return true;
        }

        private static bool RayBox(Vector3 o, Vector3 d, Vector3 h, out float t)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i];
                float t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMin < 0f) return false;
            t = tMin;
            return true;
        }

        private static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0f;
        }

        private static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            float best = float.PositiveInfinity;
            float ts;
            if (RaySphere(o, d, a, r, out ts)) best = ts;
            if (RaySphere(o, d, b, r, out ts) && ts < best) best = ts;
            Vector3 axis = b - a;
            float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len;
                Vector3 m = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u);
                Vector3 mp = m - u * Vector3.Dot(m, u);
                float qa = Vector3.Dot(dp, dp);
                float qb = Vector3.Dot(dp, mp);
                float qc = Vector3.Dot(mp, mp) - r * r;
                if (qa > 1e-12f && qc > 0f)
                {
                    float disc = qb * qb - qa * qc;
                    if (disc >= 0f)
                    {
                        float tc = (-qb - (float)Math.Sqrt(disc)) / qa;
                        if (tc >= 0f)
                        {
                            float s = Vector3.Dot(m + d * tc, u);
                            if (s >= 0f && s <= len && tc < best) best = tc;
                        }
                    }
                }
            }
            t = best;
            return !float.IsPositiveInfinity(best);
        }

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            if (l < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
    }
}
