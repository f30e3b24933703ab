// Stand-in for UnityEngine.BoxCollider (Unity engine, absent here): oriented box collider.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            Transform t = transform;
            shape = PhysicsShape.Box(t.TransformPoint(center), t.rotation, Vector3.Scale(size, t.lossyScale) * 0.5f);
            return true;
        }
    }
}
