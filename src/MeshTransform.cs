/*
 * Serializable mesh with offset, rotation and scale vectors.
 */
using UnityEngine;

[System.Serializable]
public struct MeshTransform
{
	public Mesh Mesh;

	public Vector3 Offset;

	public Vector3 Rotation;

	public Vector3 Scale;
}
