// Stand-in for UnityEngine.MeshCollider (Unity engine, absent here): mesh collider, tested by its mesh bounds.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            shape = default(PhysicsShape);
            if (sharedMesh == null) return false;
            Transform t = transform;
            Bounds b = sharedMesh.bounds;
            shape = PhysicsShape.Box(t.TransformPoint(b.center), t.rotation, Vector3.Scale(b.extents, t.lossyScale));
            return true;
        }
    }
}
