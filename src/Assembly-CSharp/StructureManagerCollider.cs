/*
 * Merges the collision meshes of a structure's attachments into shared MeshColliders. These are
 * grouped first by GameObject layer, then by grid cell, then into chunks whose vertex count is
 * capped. AttachAttachment and RemoveAttachment edit a chunk's ColliderData, adjust its vertex and
 * triangle counts and mark it dirty. RebuildDirtyMeshes then creates, recombines or destroys those
 * chunks, refreshes the triangle total behind GetRenderCost and, on the server, resizes the
 * NavmeshCut to fit all colliders. Batch mode holds rebuilds back until SetBatchMode(false). Each
 * mesh record keeps its layer, grid cell and chunk index so removal can find its chunk again.
 */
using System;
using System.Runtime.CompilerServices;
using Pathfinding;
using uLink;
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using System.Linq;

public class StructureManagerCollider
	: HurtMonoBehavior, IStructureCollider, IStructureComponent
{
    private const float GridYScale = 3f;
    /// <summary>
    /// Same limit as the 5000 checked in GetColliderChunk: a chunk at or above it is no longer
    /// chosen for new meshes.
    /// </summary>
    private const int ChunkMaxVerts = 5000;
    private const int ChunkSize = 20;
    public NavmeshCut Cut;
    /// <summary>
    /// Bounds last applied to the navmesh cut; UpdateNavmesh compares against it to skip repeat
    /// updates.
    /// </summary>
    private Bounds _buildingBounds;
    public Action<OriginalColliderChunk> OnColliderChunkDisposed;
    public Action<OriginalColliderChunk> OnColliderChunkCreated;
    /// <summary>
    /// MeshCollider of every initialized chunk, across all layers; UpdateBounds encapsulates these.
    /// </summary>
    protected List<MeshCollider> Colliders;
    private bool _isBatchMode;
    /// <summary>
    /// May hold the same chunk several times, once per mesh added or removed; RebuildDirtyMeshes
    /// removes duplicates before rebuilding.
    /// </summary>
    private readonly List<OriginalColliderChunk> _dirtyColliderChunks;
    /// <summary>
    /// Keyed by layer; each value maps a grid cell to its ordered list of chunks, and a chunk's
    /// ChunkIndex is its position in that list.
    /// </summary>
    private Dictionary<int, GridColliderChunkMap> _colliderChunkMapping;
    /// <summary>
    /// Sum of TriCount over every chunk, refreshed by RecalculateComplexityCache after each
    /// rebuild.
    /// </summary>
    private uint _renderCostCache;

    private StructureManagerCollider()
    {
        _colliderChunkMapping = new Dictionary<int, GridColliderChunkMap>();
        _dirtyColliderChunks = new List<OriginalColliderChunk>();
        Colliders = new List<MeshCollider>();
    }

    protected void OnNetInstantiate()
    {
        NetworkStart();
    }

    /// <summary>
    /// Resets the collections, bounds and batch flag to an empty, non-batched state when the object
    /// is network-instantiated.
    /// </summary>
    protected void NetworkStart()
    {
        _colliderChunkMapping.Clear();
        _dirtyColliderChunks.Clear();
        _isBatchMode = false;
        _buildingBounds = default(Bounds);
        Colliders.Clear();
    }

    private void UpdateNavmesh()
    {
        Bounds lastBuildingBounds = _buildingBounds;
        _buildingBounds = UpdateBounds();

        // Exact Bounds equality, so the cut and the tile handler are only forced to update when
        // the collider extent really changed.
        if (lastBuildingBounds == _buildingBounds)
        {
            return;
        }

        Cut.enabled = true;
        Cut.rectangleSize = _buildingBounds.size.xz();

        Cut.height = _buildingBounds.size.y;
        // Cut center is given as an offset from this object's position, not in world space.
        Cut.center = _buildingBounds.center - transform.position;
        Cut.ForceUpdate();

        if (Singleton<TileHandlerHelper>.HasInstance())
        {
            Singleton<TileHandlerHelper>.Instance.ForceUpdate();
        }
    }

    private Bounds UpdateBounds()
    {
        // No colliders gives default Bounds (zero center and size).
        if (Colliders.Count == 0)
        {
            return default(Bounds);
        }

        Bounds result = Colliders[0].bounds;
        for (int i = 1; i < Colliders.Count; i++)
        {
            result.Encapsulate(Colliders[i].bounds);
        }

        // Expand grows the size by this vector, e.g. colliders spanning 10x3x10 give a 14x13x14
        // box, 2 units of margin per horizontal side and 5 above and below.
        result.Expand(new Vector3(4f, 10f, 4f));

        return result;
    }

    /// <summary>
    /// Rebuild dirty collider meshes
    /// </summary>
    /// <param name="force">If true, the meshes rebuild even in batch mode, and the navmesh is not updated</param>
    public void RebuildDirtyMeshes(bool force = false)
    {
        if (_isBatchMode && !force)
        {
            return;
        }
        // Distinct collapses repeated entries so each chunk is rebuilt once per call.
        List<OriginalColliderChunk> list =
            _dirtyColliderChunks.Distinct().ToList();
        for (int i = list.Count - 1; i >= 0; i--)
        {
            OriginalColliderChunk originalColliderChunk = list[i];
            // New chunks from GetColliderChunk have no collider yet; it is created here on first
            // rebuild.
            if (!originalColliderChunk.IsInitialized)
            {
                InitializeColliderChunk(originalColliderChunk);
            }
            // A chunk left with no mesh data is destroyed and removed from the mapping instead of
            // rebuilt.
            if (originalColliderChunk.ColliderData.Count == 0)
            {
                DisposeColliderChunk(originalColliderChunk);
            }
            else
            {
                List<OriginalColliderMeshData> colliderData =
                    originalColliderChunk.ColliderData;
                MeshCollider meshCollider = originalColliderChunk.MeshCollider;
                // Instances follow ColliderData order, which GetAttachmentDataFromTri relies on
                // when mapping a triangle index back to its mesh.
                CombineInstance[] array = new CombineInstance[colliderData.Count];
                for (int j = 0; j < array.Length; j++)
                {
                    OriginalColliderMeshData originalColliderMeshData =
                        colliderData[j];
                    array[j].mesh = originalColliderMeshData.Mesh.Mesh;
                    array[j].transform = originalColliderMeshData.Transform;
                }
                // Merging submeshes yields one submesh; each instance's Transform is already
                // relative to this object's position.
                meshCollider.sharedMesh.CombineMeshes(array, mergeSubMeshes: true);
                meshCollider.sharedMesh.Optimize();
                // Clearing and reassigning sharedMesh makes the MeshCollider rebuild its collision
                // shape from the changed mesh data.
                Mesh sharedMesh = meshCollider.sharedMesh;
                meshCollider.sharedMesh = null;
                meshCollider.sharedMesh = sharedMesh;
            }
        }
        RecalculateComplexityCache();
        // Navmesh is only updated on the server, and never on a forced rebuild.
        if (uLink.Network.isServer && !force)
        {
            UpdateNavmesh();
        }
        _dirtyColliderChunks.Clear();
    }

    /// <summary>
    /// Walks every layer and grid cell, adding each chunk's TriCount.
    /// </summary>
    private void RecalculateComplexityCache()
    {
        _renderCostCache = 0u;

        foreach (KeyValuePair<int, GridColliderChunkMap> kvp in _colliderChunkMapping)
        {
            GridColliderChunkMap map = kvp.Value;
            foreach (KeyValuePair<GridPos3, List<OriginalColliderChunk>> pair in map)
            {
                List<OriginalColliderChunk> chunks = pair.Value;
                for (int i = 0; i < chunks.Count; i++)
                    _renderCostCache += chunks[i].TriCount;
            }
        }
    }

    /// <summary>
    /// Raises the disposed callback first, while the chunk is still intact, then removes it from
    /// its cell list. It renumbers the remaining chunks and their mesh records so
    /// RemoveAttachment's list[ChunkIndex] lookup stays valid: removing chunk 1 of 0,1,2 turns old
    /// chunk 2 into index 1.
    /// </summary>
    private void DisposeColliderChunk(OriginalColliderChunk colliderChunk)
    {
        if (OnColliderChunkDisposed != null)
            OnColliderChunkDisposed(colliderChunk);

        foreach (KeyValuePair<int, GridColliderChunkMap> pair in _colliderChunkMapping)
        {
            GridColliderChunkMap dictionary = pair.Value;
            foreach (KeyValuePair<GridPos3, List<OriginalColliderChunk>> keyValuePair in dictionary)
            {
                List<OriginalColliderChunk> list = keyValuePair.Value;
                if (list.Remove(colliderChunk))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i].ChunkIndex = i;
                        for (int j = 0; j < list[i].ColliderData.Count; j++)
                        {
                            list[i].ColliderData[j].ChunkIndex = i;
                        }
                    }
                }
            }
        }
        // RebuildDirtyMeshes iterates its own deduplicated copy, so removing from this list during
        // that loop is fine.
        _dirtyColliderChunks.Remove(colliderChunk);
        Colliders.Remove(colliderChunk.MeshCollider);
        // The mesh was created in InitializeColliderChunk, so it is destroyed along with the child
        // GameObject.
        UnityEngine.Object.Destroy(colliderChunk.MeshCollider.sharedMesh);
        UnityEngine.Object.Destroy(colliderChunk.MeshCollider.gameObject);
    }

    /// <summary>
    /// Creates a child GameObject on the chunk's layer, so physics queries see it on that layer,
    /// and gives it an empty Mesh that the rebuild fills.
    /// </summary>
    private void InitializeColliderChunk(OriginalColliderChunk colliderGroup)
    {
        GameObject gameObject =
            new GameObject(string.Format("MeshColliderGroup_{0}_{1}_{2}", colliderGroup.GridPos, colliderGroup.ChunkIndex, colliderGroup.Layer));
        gameObject.transform.SetParent(transform);
        // Zero local offset lines the child up with this object's position, which AttachAttachment
        // subtracts from each mesh's world matrix.
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.gameObject.layer = colliderGroup.Layer;
        MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
        meshCollider.sharedMesh = new Mesh();
        colliderGroup.MeshCollider = meshCollider;
        Colliders.Add(meshCollider);
        colliderGroup.IsInitialized = true;

        if (OnColliderChunkCreated != null)
            OnColliderChunkCreated(colliderGroup);
    }

    private static GridPos3 GetGridPos(Vector3 position)
    {
        // Every chunk lookup buckets positions with cell size 20 and per-axis scale (1, 3, 1).
        return new GridPos3(position, 20f, new Vector3(1f, 3f, 1f));
    }

    /// <summary>
    /// Finds or creates the layer map and cell list, then scans from the end for a chunk under 5000
    /// vertices. If none is found, it appends a new, uninitialized chunk whose ChunkIndex is its
    /// list position. The limit is checked before a mesh is added, so 4900 vertices plus a
    /// 300-vertex mesh leaves the chunk at 5200, and later calls skip it.
    /// </summary>
    private OriginalColliderChunk GetColliderChunk(Vector3 position, int layer)
    {
        GridPos3 gridPos = GetGridPos(position);
        GridColliderChunkMap gridColliderChunkMap;
        if (!_colliderChunkMapping.TryGetValue(layer, out gridColliderChunkMap))
        {
            gridColliderChunkMap = new GridColliderChunkMap();
            _colliderChunkMapping[layer] = gridColliderChunkMap;
        }

        List<OriginalColliderChunk> list;
        if (!gridColliderChunkMap.TryGetValue(gridPos, out list))
        {
            gridColliderChunkMap[gridPos] = new List<OriginalColliderChunk>();
            list = gridColliderChunkMap[gridPos];
        }
        for (int i = list.Count - 1; i >= 0; i--)
        {
            OriginalColliderChunk originalColliderChunk = list[i];
            if (originalColliderChunk.VertCount < 5000u)
            {
                return originalColliderChunk;
            }
        }
        OriginalColliderChunk originalColliderChunk2 =
            new OriginalColliderChunk
            {
                ColliderData =
                    new List<OriginalColliderMeshData>(),
                ChunkIndex = list.Count,
                GridPos = gridPos,
                Layer = layer
            };
        list.Add(originalColliderChunk2);
        return originalColliderChunk2;
    }

    public uint GetRenderCost()
    {
        return _renderCostCache;
    }

    /// <summary>
    /// Only searches the layer 22 map for the chunk owning this collider.
    /// </summary>
    public AttachmentData GetAttachmentDataFromTri(MeshCollider meshCollider, int triIndex)
    {
        GridColliderChunkMap gridColliderChunkMap;
        if (!_colliderChunkMapping.TryGetValue(22, out gridColliderChunkMap))
        {
            Debug.LogWarning("This is weird? Should this ever happen?");
            return null;
        }
        foreach (KeyValuePair<GridPos3, List<OriginalColliderChunk>> keyValuePair in gridColliderChunkMap)
        {
            List<OriginalColliderChunk> value =
                keyValuePair.Value;
            for (int i = 0; i < value.Count; i++)
            {
                OriginalColliderChunk originalColliderChunk =
                    value[i];
                if (originalColliderChunk.MeshCollider == meshCollider)
                {
                    uint num = 0u;
                    // Running triangle totals in combine order: with meshes of 12 and 8 triangles,
                    // triIndex 15 fails against 12 but passes against 20, giving the second mesh.
                    for (int j = 0; j < originalColliderChunk.ColliderData.Count; j++)
                    {
                        OriginalColliderMeshData originalColliderMeshData =
                            originalColliderChunk.ColliderData[j];
                        num += originalColliderMeshData.Mesh.TriCount;
                        if (num > triIndex)
                        {
                            return originalColliderMeshData.AttachmentData;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys each chunk's shared mesh and clears the mapping, with the batch flag set while this
    /// runs.
    /// </summary>
    public void OnNetDestroy()
    {
        _isBatchMode = true; //We're being destroyed, lets just invalidate everything in one go
        foreach (KeyValuePair<int, GridColliderChunkMap> kvp in _colliderChunkMapping)
        {
            GridColliderChunkMap colliderChunkMap = kvp.Value;
            foreach (KeyValuePair<GridPos3, List<OriginalColliderChunk>> keyValuePair in colliderChunkMap)
            {
                KeyValuePair<GridPos3, List<OriginalColliderChunk>> pair = keyValuePair;
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    OriginalColliderChunk originalColliderChunk =
                        pair.Value[i];
                    if (originalColliderChunk.MeshCollider != null && originalColliderChunk.MeshCollider.sharedMesh != null)
                    {
                        Destroy(originalColliderChunk.MeshCollider.sharedMesh);
                    }
                }
            }
        }
        _colliderChunkMapping.Clear();
        _isBatchMode = false;
        // A zero-size cut, forced to update, stops carving the navmesh where the structure stood.
        if (Cut != null)
        {
            Cut.rectangleSize = Vector2.zero;
            Cut.height = 0f;
            Cut.center = Vector3.zero;
            Cut.ForceUpdate();
        }

    }


    /// <summary>
    /// For each mesh record of the attachment, finds its chunk by layer, grid cell and ChunkIndex.
    /// It removes the record, subtracts its counts and marks the chunk dirty, then rebuilds, which
    /// is deferred in batch mode.
    /// </summary>
    public void RemoveAttachment(AttachmentData attachmentData)
    {
        for (int i = 0; i < attachmentData.MeshColliderAttachments.Count; i++)
        {
            OriginalColliderMeshData originalColliderMeshData =
                attachmentData.MeshColliderAttachments[i];
            GridColliderChunkMap gridColliderChunkMap =
                _colliderChunkMapping[originalColliderMeshData.Layer];
            List<OriginalColliderChunk> list;
            if (!gridColliderChunkMap.TryGetValue(originalColliderMeshData.GridPos, out list))
            {
                Debug.LogError("Failed to get collider at GridPos " + originalColliderMeshData.GridPos);
            }
            else
            {
                // A stale index past the end of the list is skipped silently.
                if (originalColliderMeshData.ChunkIndex >= list.Count)
                {
                    continue;
                }

                OriginalColliderChunk originalColliderChunk =
                    list[originalColliderMeshData.ChunkIndex];

                if (!originalColliderChunk.ColliderData.Remove(originalColliderMeshData))
                {
                    Debug.Log(string.Concat(new object[]
					    {
						    "Failed to remove collider at ",
						    originalColliderMeshData.GridPos,
						    ", ",
						    originalColliderMeshData.ChunkIndex
					    }));
                }
                else
                {
                    originalColliderChunk.TriCount -=
                        originalColliderMeshData.Mesh.TriCount;
                    originalColliderChunk.VertCount -=
                        originalColliderMeshData.Mesh.VertexCount;
                    _dirtyColliderChunks.Add(originalColliderChunk);
                }
            }
        }
        RebuildDirtyMeshes();
    }

    /// <summary>
    /// Picks a chunk per collider using the attachment's ObjectPosition, so all its pieces share
    /// one grid cell while each keeps its own layer.
    /// </summary>
    public void AttachAttachment(AttachmentData attachmentData, StaticConstructionAttachment constructionAttachment)
    {
        MeshCollider[] meshColliders = constructionAttachment.MeshColliders;
        for (int i = 0; i < meshColliders.Length; i++)
        {
            OriginalColliderChunk colliderChunk = GetColliderChunk(attachmentData.ObjectPosition, meshColliders[i].gameObject.layer);

            Mesh sharedMesh = meshColliders[i].sharedMesh;
            if (sharedMesh == null)
            {
                Debug.LogError("Missing mesh on ConstructionAttachment " + meshColliders[i].name, meshColliders[i]);
            }
            // World matrix shifted by minus this object's position: with the structure at
            // (100,0,50), a piece at (105,2,50) lands at (5,2,0).
            Matrix4x4 transform1 = Matrix4x4.TRS(-transform.position, Quaternion.identity, Vector3.one) * meshColliders[i].transform.localToWorldMatrix;
            OriginalColliderMeshData originalColliderMeshData =
                new OriginalColliderMeshData
                {
                    Mesh = new ConstructionMesh(sharedMesh),
                    Transform = transform1,
                    ChunkIndex = colliderChunk.ChunkIndex,
                    AttachmentData = attachmentData,
                    GridPos = colliderChunk.GridPos,
                    Layer = colliderChunk.Layer
                };
            colliderChunk.ColliderData.Add(originalColliderMeshData);
            _dirtyColliderChunks.Add(colliderChunk);

            // Counts rise after the chunk was chosen, which is why the 5000 limit is checked
            // against the total before this mesh.
            colliderChunk.VertCount +=
                originalColliderMeshData.Mesh.VertexCount;
            colliderChunk.TriCount +=
                originalColliderMeshData.Mesh.TriCount;
            // Stored on the attachment so RemoveAttachment can later locate every record it added.
            attachmentData.MeshColliderAttachments.Add(originalColliderMeshData);
        }
        RebuildDirtyMeshes();
    }

    public void InvalidateStructureProperties(AttachmentData dirtyAttachmentData)
    {

    }

    /// <summary>
    /// Turning batch mode off immediately rebuilds everything queued while it was on.
    /// </summary>
    public void SetBatchMode(bool isBatchMode)
    {
        _isBatchMode = isBatchMode;
        if (!isBatchMode)
        {
            RebuildDirtyMeshes();
        }
    }
}
