/*
 * Stores a mesh with its vertex count and a triangle count taken as submesh 0's index count
 * divided by 3.
 */
using UnityEngine;

public struct ConstructionMesh
{
	public Mesh Mesh;
	public uint VertexCount;
	public uint TriCount;

	public ConstructionMesh(Mesh mesh)
	{
		Mesh = mesh;
		VertexCount = (uint) mesh.vertexCount;
		TriCount = (uint) (mesh.GetTriangles(0).Length/3);
	}
}
