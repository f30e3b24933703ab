/*
 * Draws an outline by adding four shadow copies of a UI mesh at diagonal offsets. When the Text
 * resizes for best fit, the offsets shrink or grow with the font size that was actually used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Effects/Extensions/BestFit Outline")]
	public class BestFitOutline : Shadow
	{
		protected BestFitOutline()
		{}

		public override void ModifyMesh(Mesh mesh)
		{
			if (!this.IsActive())
				return;

			List<UIVertex> output = new List<UIVertex>();
			using (var vertexHelper = new VertexHelper(mesh))
			{
				vertexHelper.GetUIVertexStream(output);
			}

			Text text = GetComponent<Text>();
			float scaleFactor = 1f;
			if(text && text.resizeTextForBestFit)
			{
				// For example, a best-fit size of 20 with a maximum of 41 gives 20 / 40 = 0.5, so
				// an effect distance of (1, -1) becomes (0.5, -0.5).
				scaleFactor = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (float)(text.resizeTextMaxSize - 1);
			}
		
			int start = 0;
			int end = output.Count;
			// Each pass grows the vertex list, so the next pass starts at the count the previous
			// pass ended with, and later passes also cover earlier copies.
			ApplyShadowZeroAlloc(output, effectColor, start, output.Count, effectDistance.x * scaleFactor, effectDistance.y * scaleFactor);

			start = end;
			end = output.Count;
			ApplyShadowZeroAlloc(output, effectColor, start, output.Count, effectDistance.x * scaleFactor, -effectDistance.y * scaleFactor);

			start = end;
			end = output.Count;
			ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -effectDistance.x * scaleFactor, effectDistance.y * scaleFactor);

			start = end;
			end = output.Count;
			ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -effectDistance.x * scaleFactor, -effectDistance.y * scaleFactor);

			// Rebuilds the mesh from the enlarged triangle stream.
			using (var vertexHelper = new VertexHelper())
			{
				vertexHelper.AddUIVertexTriangleStream(output);
				vertexHelper.FillMesh(mesh);
			}
		}
	}
}
