// Stand-in for UnityEngine.Mesh, MeshFilter, CombineInstance and BoneWeight (Unity engine, absent here): meshes hold their arrays; combining and bounds are computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return _vertices.Length; } }
        public int subMeshCount { get { return _subMeshes.Count; } }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in _subMeshes)
                {
                    all.AddRange(sub);
                }
                return all.ToArray();
            }
            set { _subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; }
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])_subMeshes[submesh].Clone();
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _subMeshes = new List<int[]> { new int[0] };
            uv = new Vector2[0];
            colors32 = new Color32[0];
            boneWeights = new BoneWeight[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds result = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++)
            {
                result.Encapsulate(_vertices[i]);
            }
            bounds = result;
        }

        /// <summary>
        /// This stub has an empty body, so vertex and index order stay as they are; Unity reorders
        /// them for rendering.
        /// </summary>
        public void Optimize()
        {
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color32> colors = new List<Color32>();
            List<BoneWeight> weights = new List<BoneWeight>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh mesh = ci.mesh;
                if (mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                foreach (Vector3 v in mesh._vertices)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                }
                if (mesh.uv.Length == mesh._vertices.Length)
                {
                    uvs.AddRange(mesh.uv);
                }
                if (mesh.colors32.Length == mesh._vertices.Length)
                {
                    colors.AddRange(mesh.colors32);
                }
                if (mesh.boneWeights.Length == mesh._vertices.Length)
                {
                    weights.AddRange(mesh.boneWeights);
                }
                int[] source = mesh._subMeshes[System.Math.Min(ci.subMeshIndex, mesh._subMeshes.Count - 1)];
                int[] shifted = new int[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    shifted[i] = source[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(shifted);
                }
                else
                {
                    subs.Add(shifted);
                }
            }
            _vertices = verts.ToArray();
            _subMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
            uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            colors32 = colors.Count == verts.Count ? colors.ToArray() : new Color32[0];
            boneWeights = weights.Count == verts.Count ? weights.ToArray() : new BoneWeight[0];
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }
}
