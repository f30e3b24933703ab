/*
 * Plain data for one collider chunk: mesh pieces, collider, triangle and vertex counts, grid
 * position, index, layer and an initialized flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class OriginalColliderChunk
{
    public bool IsInitialized;

    public List<OriginalColliderMeshData> ColliderData;

    public MeshCollider MeshCollider;

    public uint TriCount;

    public uint VertCount;

    public GridPos3 GridPos;

    public int ChunkIndex;

    public int Layer;
}
