using System;
using System.Collections.Generic;
using HurtworldSerialization;
using UnityEngine;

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
public class OriginalRenderMeshData
{
	public ConstructionMesh ConstructionMesh;

	public AttachmentData AttachmentData;

	public Matrix4x4 Transform;

	public int ChunkIndex;

	public GridPos3 GridPos;
}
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
	private const float GridYScale = 3f;

	private const int ChunkMaxVerts = 10000;

	private const float ChunkSize = 40f;

	public List<RenderMeshData> CombinedMeshes;

	private Dictionary<AttachmentData, List<OriginalRenderChunk>> _attachmentRenderMapping;

	private List<OriginalRenderChunk> _dirtyMeshes;

	private Dictionary<GridPos3, List<OriginalRenderChunk>> _meshOriginals;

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

	public void InvalidateStructureProperties(AttachmentData attachment)
	{
		if (attachment == null)
		{
			Debug.LogError("Attachment was null!");
			return;
		}
		List<OriginalRenderChunk> value;
		if (_attachmentRenderMapping.TryGetValue(attachment, out value))
		{
			for (int i = 0; i < value.Count; i++)
			{
				OriginalRenderChunk item = value[i];
				_dirtyPropertyChunks.Add(item);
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

	private void Rebuild()
	{
		if (_isBatchMode)
		{
			return;
		}
		for (int num = _dirtyMeshes.Count - 1; num >= 0; num--)
		{
			OriginalRenderChunk originalRenderChunk = _dirtyMeshes[num];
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
			CombineInstance[] array = new CombineInstance[renderData.Count];
			RenderMeshData renderMesh = originalRenderChunk.RenderMesh;
			for (int i = 0; i < renderData.Count; i++)
			{
				array[i].mesh = renderData[i].ConstructionMesh.Mesh;
				array[i].transform = renderData[i].Transform;
			}
			renderMesh.ConstructionMesh.Mesh.CombineMeshes(array, mergeSubMeshes: true);
			renderMesh.ConstructionMesh.Mesh.RecalculateBounds();
			InvalidateColor(originalRenderChunk);
		}
		_dirtyMeshes.Clear();
	}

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

	public void InvalidateColor(OriginalRenderChunk originalRenderChunk)
	{
		Mesh mesh = originalRenderChunk.RenderMesh.ConstructionMesh.Mesh;
		int vertexCount = mesh.vertexCount;
		Color32[] value;
		if (!_colorCache.TryGetValue(originalRenderChunk, out value) || value.Length != vertexCount)
		{
			value = new Color32[vertexCount];
			for (int i = 0; i < value.Length; i++)
			{
				value[i] = Color.white;
			}
		}
		uint num = 0u;
		for (int j = 0; j < originalRenderChunk.RenderData.Count; j++)
		{
			OriginalRenderMeshData originalRenderMeshData = originalRenderChunk.RenderData[j];
			uint vertexCount2 = originalRenderMeshData.ConstructionMesh.VertexCount;
			AttachmentProperties properties = originalRenderMeshData.AttachmentData.Properties;
			Color32 color = properties.Color;
			byte b = (byte)Mathf.RoundToInt((float)properties.Health / 65535f * 255f);
			color = new Color32(color.r, color.g, color.b, b);
			if (color != Color.white)
			{
				for (uint num2 = num; num2 < num + vertexCount2; num2++)
				{
					try
					{
						value[(int)num2] = color;
					}
					catch (IndexOutOfRangeException)
					{
						Debug.LogError(string.Format("Exception updating at {0}. VertCount = {1}. VertCounter = {2}. Total verts = {3}", num2, vertexCount2, num, originalRenderChunk.VertCount), originalRenderChunk.MeshFilter);
					}
				}
			}
			num += vertexCount2;
		}
		mesh.colors32 = value;
	}

	public void RemoveAttachment(AttachmentData attachmentData)
	{
		List<OriginalRenderChunk> value;
		if (!_attachmentRenderMapping.TryGetValue(attachmentData, out value))
		{
			Debug.LogError("Failed to removed attachment");
			return;
		}
		for (int i = 0; i < value.Count; i++)
		{
			OriginalRenderChunk originalRenderChunk = value[i];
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

	public void AttachAttachment(AttachmentData attachmentData, StaticConstructionAttachment constructionAttachment)
	{
		MeshFilter[] meshFilters = attachmentData.Prefab.MeshFilters;
		if (_attachmentRenderMapping.ContainsKey(attachmentData))
		{
			Debug.LogError("Attachment Render Mapping already contained AttachmentData!");
		}
		List<OriginalRenderChunk> list = new List<OriginalRenderChunk>();
		for (int i = 0; i < meshFilters.Length; i++)
		{
			MeshFilter meshFilter = meshFilters[i];
			OriginalRenderChunk renderChunk = GetRenderChunk(attachmentData.ObjectPosition, attachmentData.Prefab.GetMaterialFromFilter(meshFilter));
			if (renderChunk == null)
			{
				continue;
			}
			Mesh sharedMesh = meshFilter.sharedMesh;
			Matrix4x4 transform = Matrix4x4.TRS(-base.transform.position, Quaternion.identity, Vector3.one) * meshFilter.transform.localToWorldMatrix;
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
			list.Add(renderChunk);
		}
		_attachmentRenderMapping[attachmentData] = list;
		Rebuild();
	}

	public OriginalRenderChunk GetRenderChunk(Vector3 position, Material material)
	{
		GridPos3 gridPos = GetGridPos(position);
		List<OriginalRenderChunk> value;
		if (!_meshOriginals.TryGetValue(gridPos, out value))
		{
			_meshOriginals[gridPos] = new List<OriginalRenderChunk>();
			value = _meshOriginals[gridPos];
		}
		for (int num = value.Count - 1; num >= 0; num--)
		{
			OriginalRenderChunk originalRenderChunk = value[num];
			if (originalRenderChunk.Material == material && originalRenderChunk.VertCount < 10000)
			{
				return originalRenderChunk;
			}
		}
		return CreateNewRenderChunk(material, gridPos, value);
	}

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
		int count = originalMeshData.Count;
		GameObject gameObject = new GameObject("RenderObject_" + gridPos + "_" + material.name);
		gameObject.gameObject.layer = 22;
		gameObject.transform.SetParent(base.transform);
		gameObject.transform.localPosition = Vector3.zero;
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = new Mesh();
		meshFilter.sharedMesh.RecalculateBounds();
		MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = material;
		RenderMeshData item = new RenderMeshData(new ConstructionMesh(meshFilter.sharedMesh), Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one), material);
		OriginalRenderChunk originalRenderChunk = new OriginalRenderChunk
		{
			RenderData = new List<OriginalRenderMeshData>(),
			ChunkIndex = count,
			GridPos = gridPos,
			Material = material,
			RenderMesh = item,
			MeshFilter = meshFilter
		};
		CombinedMeshes.Add(item);
		originalMeshData.Add(originalRenderChunk);
		if (OnRenderChunkCreated != null)
		{
			OnRenderChunkCreated(originalRenderChunk);
		}
		return originalRenderChunk;
	}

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
