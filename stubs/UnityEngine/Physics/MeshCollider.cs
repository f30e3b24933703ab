// Stand-in for UnityEngine.MeshCollider (Unity engine, absent here): mesh collider, tested by the bounds of each separate piece of its mesh.
using System.Collections.Generic;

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
            List<PhysicsShape> pieces = new List<PhysicsShape>();
            foreach (Bounds b in Pieces(sharedMesh))
            {
                // Each connected piece becomes an oriented box around its vertex bounds, so
                // queries hit those boxes rather than the triangles and convex is ignored; Unity
                // tests the actual mesh or its convex hull.
                pieces.Add(PhysicsShape.Box(t.TransformPoint(b.center), t.rotation, Vector3.Scale(b.extents, t.lossyScale)));
            }
            shape = PhysicsShape.Union(pieces.ToArray());
            return true;
        }

        // The bounds of each set of triangles joined by shared vertices (a combined mesh holds one per combined piece).
        private static List<Bounds> Pieces(Mesh mesh)
        {
            Vector3[] vertices = mesh.vertices;
            int[] triangles = mesh.triangles;
            if (vertices.Length == 0 || triangles.Length == 0) return new List<Bounds> { mesh.bounds };
            int[] root = new int[vertices.Length];
            for (int i = 0; i < root.Length; i++) root[i] = i;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = Find(root, triangles[i]);
                root[Find(root, triangles[i + 1])] = a;
                root[Find(root, triangles[i + 2])] = a;
            }
            Dictionary<int, Bounds> pieces = new Dictionary<int, Bounds>();
            foreach (int v in triangles)
            {
                int r = Find(root, v);
                Bounds b;
                if (pieces.TryGetValue(r, out b)) b.Encapsulate(vertices[v]);
                else b = new Bounds(vertices[v], Vector3.zero);
                pieces[r] = b;
            }
            return new List<Bounds>(pieces.Values);
        }

        private static int Find(int[] root, int i)
        {
            while (root[i] != i) i = root[i] = root[root[i]];
            return i;
        }
    }
}
