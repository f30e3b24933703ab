// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow and Outline (Unity UI, absent here): vertex effects over a VertexHelper; nothing calls them while nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's BaseMeshEffect marks its graphic's vertices dirty when enabled or disabled; this
    /// stub has no such hooks.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var helper = new VertexHelper(mesh))
            {
                ModifyMesh(helper);
                helper.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Unity clamps each axis of effectDistance to plus or minus 600 and marks the vertices
        /// dirty on change; this stub stores any value as given.
        /// </summary>
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            ApplyShadowZeroAlloc(stream, effectColor, 0, stream.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(stream);
        }

        // Appends an untouched copy of verts[start..end) (drawn on top) and turns the originals into the offset shadow.
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vertex = verts[i];
                verts.Add(vertex);
                Color32 shade = color;
                if (useGraphicAlpha)
                {
                    shade.a = (byte)(shade.a * vertex.color.a / 255);
                }
                vertex.position = new Vector3(vertex.position.x + x, vertex.position.y + y, vertex.position.z);
                vertex.color = shade;
                verts[i] = vertex;
            }
        }
    }

    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            float x = effectDistance.x;
            float y = effectDistance.y;
            int start = 0;
            foreach (Vector2 offset in new[] { new Vector2(x, y), new Vector2(x, -y), new Vector2(-x, y), new Vector2(-x, -y) })
            {
                int end = stream.Count;
                ApplyShadowZeroAlloc(stream, effectColor, start, end, offset.x, offset.y);
                start = end;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(stream);
        }
    }
}
