/*
 * Contract for getting attachment data from a mesh collider triangle index.
 */
using UnityEngine;

public interface IStructureCollider
{
    AttachmentData GetAttachmentDataFromTri(MeshCollider meshCollider, int triIndex);
}
