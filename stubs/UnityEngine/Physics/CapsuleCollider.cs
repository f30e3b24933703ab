// Stand-in for UnityEngine.CapsuleCollider (Unity engine, absent here): capsule collider along a local axis.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            shape = MakeCapsule(transform, center, radius, height, direction);
            return true;
        }

        internal static PhysicsShape MakeCapsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            float axisScale = Mathf.Abs(s[direction]);
            float r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float halfLine = Mathf.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 w = t.rotation * axis * halfLine;
            return PhysicsShape.Capsule(c - w, c + w, r);
        }
    }
}
