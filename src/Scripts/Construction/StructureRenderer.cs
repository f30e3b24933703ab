/*
 * Merges the meshes of construction attachments into combined render chunks, one per material, per
 * grid cell and per vertex budget. Each chunk is a child GameObject whose MeshFilter mesh is
 * rebuilt from its parts whenever the chunk is marked dirty. Vertex colors carry each attachment's
 * color, with alpha set from health. Attaching and removing mark chunks dirty and call Rebuild.
 * Property changes queue chunks for a color refresh. In batch mode both are deferred until
 * SetBatchMode(false).
 */
using System;
using System.Collections.Generic;
using HurtworldSerialization;
using UnityEngine;

/// <summary>
/// A chunk's combined mesh, with an identity transform and its material.
/// </summary>
public struct RenderMeshData
{
	public ConstructionMesh ConstructionMesh;

	public Matrix4x4 Transform;

	public Material Material;

	public RenderMeshData(ConstructionMesh constructionMesh, Matrix4x4 matrix, Material mat)
	{
		ConstructionMesh = constructionMesh;
		Transform = matrix;
		Material = mat;
	}
}
/// <summary>
/// One attachment mesh placed in a chunk. Transform is offset by the structure root's position, and
/// ChunkIndex and GridPos come from the chunk.
/// </summary>
public class OriginalRenderMeshData
{
	public ConstructionMesh ConstructionMesh;

	public AttachmentData AttachmentData;

	public Matrix4x4 Transform;

	public int ChunkIndex;

	public GridPos3 GridPos;
}
/// <summary>
/// A combined chunk made of the source parts in RenderData. VertCount is a running total that
/// limits how many parts new attachments may add.
/// </summary>
public class OriginalRenderChunk
{
	public List<OriginalRenderMeshData> RenderData;

	public uint VertCount;

	public int ChunkIndex;

	public MeshFilter MeshFilter;

	public GridPos3 GridPos;

	public bool IsInitialized;

	public Material Material;

	public RenderMeshData RenderMesh;
}

public class StructureRenderer : HurtMonoBehavior, IStructureComponent, IStructureRenderer
{
	/// <summary>
	/// GetGridPos and GetRenderChunk use these values as literals, so changing a constant here does
	/// not change their behavior.
	/// </summary>
	private const float GridYScale = 3f;

	private const int ChunkMaxVerts = 10000;

	private const float ChunkSize = 40f;

	/// <summary>
	/// Combined meshes of every chunk created. OnNetDestroy destroys them, and disposing a chunk
	/// does not remove its entry.
	/// </summary>
	public List<RenderMeshData> CombinedMeshes;

	/// <summary>
	/// Chunks each attachment's parts went into. A chunk appears once per mesh filter placed in it,
	/// so it can repeat.
	/// </summary>
	private Dictionary<AttachmentData, List<OriginalRenderChunk>> _attachmentRenderMapping;

	/// <summary>
	/// Chunks waiting to be recombined. Contains checks keep each chunk in the list once.
	/// </summary>
	private List<OriginalRenderChunk> _dirtyMeshes;

	/// <summary>
	/// Chunks per grid cell. Several can share a material once earlier ones reach the vertex cap.
	/// </summary>
	private Dictionary<GridPos3, List<OriginalRenderChunk>> _meshOriginals;

	/// <summary>
	/// Chunks waiting for a color refresh. The set lets each chunk be queued once.
	/// </summary>
	private HashSet<OriginalRenderChunk> _dirtyPropertyChunks;

	private bool _isBatchMode;

	private Dictionary<OriginalRenderChunk, Color32[]> _colorCache;

	public Action<OriginalRenderChunk> OnRenderChunkDisposed;
	public Action<OriginalRenderChunk> OnRenderChunkCreated;

	private StructureRenderer()
	{
		CombinedMeshes = new List<RenderMeshData>();
		_attachmentRenderMapping = new Dictionary<AttachmentData, List<OriginalRenderChunk>>();
		_meshOriginals = new Dictionary<GridPos3, List<OriginalRenderChunk>>();
		_dirtyMeshes = new List<OriginalRenderChunk>();
		_dirtyPropertyChunks = new HashSet<OriginalRenderChunk>();
		_colorCache = new Dictionary<OriginalRenderChunk, Color32[]>();
	}

	private static GridPos3 GetGridPos(Vector3 position)
	{
		return new GridPos3(position, 40f, new Vector3(1f, 3f, 1f));
	}

	/// <summary>
	/// Queues every chunk holding the attachment's meshes for a color refresh, then applies the
	/// queue now unless in batch mode. An attachment with no chunks just flushes what is already
	/// queued.
	/// </summary>
	public void InvalidateStructureProperties(AttachmentData attachment)
	{
		if (attachment == null)
		{
			Debug.LogError("Attachment was null!");
			return;
		}
		List<OriginalRenderChunk> renderChunks;
		if (_attachmentRenderMapping.TryGetValue(attachment, out renderChunks))
		{
			for (int i = 0; i < renderChunks.Count; i++)
			{
				OriginalRenderChunk renderChunk = renderChunks[i];
				_dirtyPropertyChunks.Add(renderChunk);
			}
		}
		InvalidateDirtyColors();
	}

	private void InvalidateDirtyColors()
	{
		if (_isBatchMode)
		{
			return;
		}
		using (HashSet<OriginalRenderChunk>.Enumerator enumerator = _dirtyPropertyChunks.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				InvalidateColor(enumerator.Current);
			}
		}
		_dirtyPropertyChunks.Clear();
	}

	/// <summary>
	/// Leaving batch mode rebuilds dirty meshes first and then applies queued colors. Entering
	/// batch mode only sets the flag.
	/// </summary>
	public void SetBatchMode(bool isBatchMode)
	{
		_isBatchMode = isBatchMode;
		if (!isBatchMode)
		{
			Rebuild();
			InvalidateDirtyColors();
		}
	}

	public uint GetRenderCost()
	{
		return 0u;
	}

	/// <summary>
	/// Recombines each dirty chunk's parts into its shared mesh, recomputes bounds and repaints the
	/// colors. A chunk with no parts left is disposed instead. The loop walks backward because
	/// DisposeRenderChunk removes entries from _dirtyMeshes while it runs.
	/// </summary>
	private void Rebuild()
	{
		if (_isBatchMode)
		{
			return;
		}
		for (int index = _dirtyMeshes.Count - 1; index >= 0; index--)
		{
			OriginalRenderChunk originalRenderChunk = _dirtyMeshes[index];
			if (originalRenderChunk == null)
			{
				Debug.LogError("Dirty meshes contained null OriginalRenderChunk!", this);
				continue;
			}
			List<OriginalRenderMeshData> renderData = originalRenderChunk.RenderData;
			if (renderData.Count == 0)
			{
				DisposeRenderChunk(originalRenderChunk);
				continue;
			}
			CombineInstance[] combineInstances = new CombineInstance[renderData.Count];
			RenderMeshData renderMesh = originalRenderChunk.RenderMesh;
			for (int i = 0; i < renderData.Count; i++)
			{
				combineInstances[i].mesh = renderData[i].ConstructionMesh.Mesh;
				combineInstances[i].transform = renderData[i].Transform;
			}
			// The combined vertices follow RenderData order, and InvalidateColor relies on that
			// order to find each part's vertex range.
			renderMesh.ConstructionMesh.Mesh.CombineMeshes(combineInstances, mergeSubMeshes: true);
			renderMesh.ConstructionMesh.Mesh.RecalculateBounds();
			InvalidateColor(originalRenderChunk);
		}
		_dirtyMeshes.Clear();
	}

	/// <summary>
	/// Notifies listeners, unlinks the chunk from every attachment and grid list, removes it from
	/// the dirty list, and destroys its mesh and GameObject.
	/// </summary>
	private void DisposeRenderChunk(OriginalRenderChunk originalRenderChunk)
	{
		if (OnRenderChunkDisposed != null)
		{
			OnRenderChunkDisposed(originalRenderChunk);
		}
		using (Dictionary<AttachmentData, List<OriginalRenderChunk>>.Enumerator enumerator = _attachmentRenderMapping.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.Value.Remove(originalRenderChunk);
			}
		}
		using (Dictionary<GridPos3, List<OriginalRenderChunk>>.Enumerator enumerator2 = _meshOriginals.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				enumerator2.Current.Value.Remove(originalRenderChunk);
			}
		}
		_dirtyMeshes.Remove(originalRenderChunk);
		UnityEngine.Object.Destroy(originalRenderChunk.MeshFilter.sharedMesh);
		UnityEngine.Object.Destroy(originalRenderChunk.MeshFilter.gameObject);
	}

	/// <summary>
	/// Walks the parts in RenderData order and gives each consecutive range of VertexCount vertices
	/// the attachment's color. Alpha comes from health: 65535 maps to 255, and 32768 maps to
	/// round(127.50) = 128. A cached buffer is reused only when its length matches the mesh.
	/// Otherwise a new buffer is filled with white. Parts whose final color is opaque white are
	/// left as the buffer already holds them.
	/// </summary>
	public void InvalidateColor(OriginalRenderChunk originalRenderChunk)
	{
		Mesh mesh = originalRenderChunk.RenderMesh.ConstructionMesh.Mesh;
		int vertexCount = mesh.vertexCount;
		Color32[] colors;
		if (!_colorCache.TryGetValue(originalRenderChunk, out colors) || colors.Length != vertexCount)
		{
			colors = new Color32[vertexCount];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = Color.white;
			}
		}
		uint vertexOffset = 0u;
		for (int j = 0; j < originalRenderChunk.RenderData.Count; j++)
		{
			OriginalRenderMeshData originalRenderMeshData = originalRenderChunk.RenderData[j];
			uint partVertexCount = originalRenderMeshData.ConstructionMesh.VertexCount;
			AttachmentProperties properties = originalRenderMeshData.AttachmentData.Properties;
			Color32 color = properties.Color;
			byte alpha = (byte)Mathf.RoundToInt((float)properties.Health / 65535f * 255f);
			color = new Color32(color.r, color.g, color.b, alpha);
			if (color != Color.white)
			{
				for (uint vertexIndex = vertexOffset; vertexIndex < vertexOffset + partVertexCount; vertexIndex++)
				{
					try
					{
						colors[(int)vertexIndex] = color;
					}
					catch (IndexOutOfRangeException)
					{
						Debug.LogError(string.Format("Exception updating at {0}. VertCount = {1}. VertCounter = {2}. Total verts = {3}", vertexIndex, partVertexCount, vertexOffset, originalRenderChunk.VertCount), originalRenderChunk.MeshFilter);
					}
				}
			}
			vertexOffset += partVertexCount;
		}
		mesh.colors32 = colors;
	}

	/// <summary>
	/// Removes this attachment's parts from every chunk that holds them, marks those chunks dirty
	/// and drops the mapping. Rebuild then recombines the chunks, or in batch mode waits until
	/// batch mode ends.
	/// </summary>
	public void RemoveAttachment(AttachmentData attachmentData)
	{
		List<OriginalRenderChunk> renderChunks;
		if (!_attachmentRenderMapping.TryGetValue(attachmentData, out renderChunks))
		{
			Debug.LogError("Failed to removed attachment");
			return;
		}
		for (int i = 0; i < renderChunks.Count; i++)
		{
			OriginalRenderChunk originalRenderChunk = renderChunks[i];
			List<OriginalRenderMeshData> meshRendererAttachments = attachmentData.MeshRendererAttachments;
			for (int j = 0; j < meshRendererAttachments.Count; j++)
			{
				originalRenderChunk.RenderData.Remove(meshRendererAttachments[j]);
			}
			if (!_dirtyMeshes.Contains(originalRenderChunk))
			{
				_dirtyMeshes.Add(originalRenderChunk);
			}
		}
		_attachmentRenderMapping.Remove(attachmentData);
		Rebuild();
	}

	/// <summary>
	/// Places each of the prefab's mesh filters as a part in a chunk chosen by the attachment's
	/// ObjectPosition and that filter's material. All filters of one attachment share the grid cell
	/// of that position. A filter gets no chunk when it has no material and there is no error
	/// material, and it is then skipped. A duplicate mapping is only logged, and the new list
	/// replaces the old.
	/// </summary>
	public void AttachAttachment(AttachmentData attachmentData, StaticConstructionAttachment constructionAttachment)
	{
		MeshFilter[] meshFilters = attachmentData.Prefab.MeshFilters;
		if (_attachmentRenderMapping.ContainsKey(attachmentData))
		{
			Debug.LogError("Attachment Render Mapping already contained AttachmentData!");
		}
		List<OriginalRenderChunk> renderChunks = new List<OriginalRenderChunk>();
		for (int i = 0; i < meshFilters.Length; i++)
		{
			MeshFilter meshFilter = meshFilters[i];
			OriginalRenderChunk renderChunk = GetRenderChunk(attachmentData.ObjectPosition, attachmentData.Prefab.GetMaterialFromFilter(meshFilter));
			if (renderChunk == null)
			{
				continue;
			}
			Mesh sharedMesh = meshFilter.sharedMesh;
			// The transform keeps the filter's world pose but subtracts the root's position,
			// because render objects sit at the root's local origin.
			Matrix4x4 transform = Matrix4x4.TRS(-base.transform.position, Quaternion.identity, Vector3.one) * meshFilter.transform.localToWorldMatrix;
			// Outside batch mode, only the first filter plays the build puff.
			if (!_isBatchMode && i == 0)
			{
				Singleton<EffectManager>.Instance.BuildPuffClient(meshFilter.transform.position, meshFilter.transform.rotation, meshFilter.transform.lossyScale, meshFilters[i].sharedMesh);
			}
			OriginalRenderMeshData originalRenderMeshData = new OriginalRenderMeshData
			{
				ConstructionMesh = new ConstructionMesh(sharedMesh),
				Transform = transform,
				ChunkIndex = renderChunk.ChunkIndex,
				AttachmentData = attachmentData,
				GridPos = renderChunk.GridPos
			};
			renderChunk.RenderData.Add(originalRenderMeshData);
			attachmentData.MeshRendererAttachments.Add(originalRenderMeshData);
			renderChunk.VertCount += originalRenderMeshData.ConstructionMesh.VertexCount;
			if (!_dirtyMeshes.Contains(renderChunk))
			{
				_dirtyMeshes.Add(renderChunk);
			}
			renderChunks.Add(renderChunk);
		}
		_attachmentRenderMapping[attachmentData] = renderChunks;
		Rebuild();
	}

	/// <summary>
	/// Searches the cell's chunks newest first for one with the same material and fewer than 10000
	/// vertices, and creates a new chunk if none fits. The cap is checked before adding, so a chunk
	/// can exceed it by one part, for example 9990 + 500 = 10490.
	/// </summary>
	public OriginalRenderChunk GetRenderChunk(Vector3 position, Material material)
	{
		GridPos3 gridPos = GetGridPos(position);
		List<OriginalRenderChunk> renderChunks;
		if (!_meshOriginals.TryGetValue(gridPos, out renderChunks))
		{
			_meshOriginals[gridPos] = new List<OriginalRenderChunk>();
			renderChunks = _meshOriginals[gridPos];
		}
		for (int index = renderChunks.Count - 1; index >= 0; index--)
		{
			OriginalRenderChunk originalRenderChunk = renderChunks[index];
			if (originalRenderChunk.Material == material && originalRenderChunk.VertCount < 10000)
			{
				return originalRenderChunk;
			}
		}
		return CreateNewRenderChunk(material, gridPos, renderChunks);
	}

	/// <summary>
	/// Falls back to ConstructionManager's ErrorMaterial when the material is null, and returns
	/// null if that is also missing. The new chunk is a child object on layer 22 with an empty
	/// mesh. It is registered in CombinedMeshes and in the cell's list, where its position gives
	/// ChunkIndex.
	/// </summary>
	private OriginalRenderChunk CreateNewRenderChunk(Material material, GridPos3 gridPos, List<OriginalRenderChunk> originalMeshData)
	{
		if (material == null)
		{
			Debug.LogError("Material was null!");
			material = Singleton<ConstructionManager>.Instance.ErrorMaterial;
			if (material == null)
			{
				return null;
			}
		}
		int chunkIndex = originalMeshData.Count;
		GameObject renderObject = new GameObject("RenderObject_" + gridPos + "_" + material.name);
		renderObject.gameObject.layer = 22;
		renderObject.transform.SetParent(base.transform);
		renderObject.transform.localPosition = Vector3.zero;
		MeshFilter meshFilter = renderObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = new Mesh();
		meshFilter.sharedMesh.RecalculateBounds();
		MeshRenderer meshRenderer = renderObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = material;
		RenderMeshData renderMesh = new RenderMeshData(new ConstructionMesh(meshFilter.sharedMesh), Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), material);
		OriginalRenderChunk originalRenderChunk = new OriginalRenderChunk
		{
			RenderData = new List<OriginalRenderMeshData>(),
			ChunkIndex = chunkIndex,
			GridPos = gridPos,
			Material = material,
			RenderMesh = renderMesh,
			MeshFilter = meshFilter
		};
		CombinedMeshes.Add(renderMesh);
		originalMeshData.Add(originalRenderChunk);
		if (OnRenderChunkCreated != null)
		{
			OnRenderChunkCreated(originalRenderChunk);
		}
		return originalRenderChunk;
	}

	/// <summary>
	/// Destroys every combined mesh and clears three collections. The chunk GameObjects and the
	/// grid lists are left in place.
	/// </summary>
	public void OnNetDestroy()
	{
		for (int i = 0; i < CombinedMeshes.Count; i++)
		{
			RenderMeshData renderMeshData = CombinedMeshes[i];
			UnityEngine.Object.Destroy(renderMeshData.ConstructionMesh.Mesh);
		}
		CombinedMeshes.Clear();
		_dirtyMeshes.Clear();
		_attachmentRenderMapping.Clear();
	}
}
