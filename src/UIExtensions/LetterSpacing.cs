using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Effects/Extensions/Letter Spacing")]
	public class LetterSpacing : BaseMeshEffect
	{
		#region Inspector settings
		[SerializeField]
		float m_spacing;
		#endregion
		protected LetterSpacing()
		{
		}

		public float spacing
		{
			get
			{
				return this.m_spacing;
			}
			set
			{
				// Unchanged values return early so the mesh is not rebuilt needlessly.
				if (this.m_spacing == value)
				{
					return;
				}
				this.m_spacing = value;
				if (base.graphic != null)
				{
					base.graphic.SetVerticesDirty();
				}
			}
		}
	  
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!this.IsActive())
				return;

			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);

			Text text = GetComponent<Text>();
			if (text == null) {
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			// One quad per character is assumed. Splitting on '\n' lines the loop up with the
			// generator's quads.
			string[] lines = text.text.Split('\n');
			Vector3 letterOffset;
			// Spacing is in hundredths of the font size: spacing 10 at size 20 gives 2 units per
			// letter.
			float letterSpacing = spacing * (float)text.fontSize / 100.0f;
		
			float alignmentFactor;
			switch (text.alignment) {
				case TextAnchor.LowerLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.UpperLeft:
					alignmentFactor = 0f;
					break;
				case TextAnchor.LowerCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.UpperCenter:
					alignmentFactor = 0.5f;
					break;
				case TextAnchor.LowerRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.UpperRight:
					alignmentFactor = 1f;
					break;
				default:
					alignmentFactor = 0f;
					break;
			}
		
			var vert = 0;
			for (int line = 0; line < lines.Length; line++) {
				string s = lines [line];
				// Centre and right alignment shift the line back by part of its added width. With
				// 5 letters, 2 units and centre, the offset is 4, so letters move from -4 to +4
				// and stay centred.
				float letterOffsetMultiplier = (s.Length - 1) * letterSpacing * alignmentFactor;
				for (int letter = 0; letter < s.Length; letter++) {
					// Each letter is represented by six vertices as UI consists of just quads.
					// We are going to modify their positions in the vertex data:
					int i1 = vert * 6;
					int i2 = vert * 6 + 1;
					int i3 = vert * 6 + 2;
					int i4 = vert * 6 + 3;
					int i5 = vert * 6 + 4;
					int i6 = vert * 6 + 5;

					// Skip over any empty or incomplete set of vertices (e.g. the last line quad might not have been generated if its empty).
					if (i6 > output.Count - 1)
						return;

					UIVertex v1 = output [i1];
					UIVertex v2 = output [i2];
					UIVertex v3 = output [i3];
					UIVertex v4 = output [i4];
					UIVertex v5 = output [i5];
					UIVertex v6 = output [i6];

					letterOffset = Vector3.right * (letterSpacing * letter - letterOffsetMultiplier);

					// Move the positions of each vert by the letter offset
					v1.position += letterOffset;
					v2.position += letterOffset;
					v3.position += letterOffset;
					v4.position += letterOffset;
					v5.position += letterOffset;
					v6.position += letterOffset;

					output [i1] = v1;
					output [i2] = v2;
					output [i3] = v3;
					output [i4] = v4;
					output [i5] = v5;
					output [i6] = v6;

					vert++;
				}
				// The extra step skips the quad generated for the newline between lines.
				vert++;
			}
			// The shifted stream replaces the helper's vertices.
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}
}
