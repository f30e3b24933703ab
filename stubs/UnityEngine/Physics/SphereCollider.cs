// Stand-in for UnityEngine.SphereCollider (Unity engine, absent here): sphere collider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 c = t.TransformPoint(center);
            shape = PhysicsShape.Capsule(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
            return true;
        }
    }
}
