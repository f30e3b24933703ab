// Stand-in for UnityEngine.UI.VertexHelper and UIVertex (Unity UI, absent here): a real vertex and index list that reads and fills a Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public VertexHelper()
        {
        }

        /// <summary>
        /// Unity's VertexHelper also copies normals, tangents and the further UV channels; this
        /// stub keeps only position, colour and first UV.
        /// </summary>
        public VertexHelper(Mesh mesh)
        {
            Vector3[] positions = mesh.vertices;
            Color32[] colors = mesh.colors32;
            Vector2[] uvs = mesh.uv;
            for (int i = 0; i < positions.Length; i++)
            {
                _vertices.Add(new UIVertex
                {
                    position = positions[i],
                    color = i < colors.Length ? colors[i] : new Color32(255, 255, 255, 255),
                    uv0 = i < uvs.Length ? uvs[i] : Vector2.zero
                });
            }
            _indices.AddRange(mesh.triangles);
        }

        public int currentVertCount
        {
            get { return _vertices.Count; }
        }

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in _indices)
            {
                stream.Add(_vertices[index]);
            }
        }

        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            for (int i = 0; i < stream.Count; i++)
            {
                _indices.Add(_vertices.Count);
                _vertices.Add(stream[i]);
            }
        }

        public void FillMesh(Mesh mesh)
        {
            // Unity throws when the helper holds 65000 vertices or more; this stub fills any
            // count.
            var positions = new Vector3[_vertices.Count];
            var colors = new Color32[_vertices.Count];
            var uvs = new Vector2[_vertices.Count];
            for (int i = 0; i < _vertices.Count; i++)
            {
                positions[i] = _vertices[i].position;
                colors[i] = _vertices[i].color;
                uvs[i] = _vertices[i].uv0;
            }
            mesh.Clear();
            mesh.vertices = positions;
            mesh.colors32 = colors;
            mesh.uv = uvs;
            mesh.triangles = _indices.ToArray();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
