/*
 * One mesh piece with its transform, attachment data, grid position, chunk index and layer.
 */
using UnityEngine;

public class OriginalColliderMeshData
{
    public ConstructionMesh Mesh;

    public Matrix4x4 Transform;

    public int ChunkIndex;

    public AttachmentData AttachmentData;

    public GridPos3 GridPos;

    public int Layer;
}
