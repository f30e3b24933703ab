/*
 * Computes world-space axis-aligned bounds for box, sphere and mesh colliders. The box and mesh
 * overloads rotate the eight corners of the scaled local box into world space and grow a Bounds
 * around them. The Collider overload picks one of these by concrete type and throws for any other
 * shape. CylinderIntersect stands a vertical cylinder in for its bounding box and tests it against
 * a box.
 */
using System;
using UnityEngine;

public static class ColliderExtensions {

	#region Bounds generation

	/// <summary>
	/// The world center is the transform position plus the rotated local center offset, and size is
	/// scaled per axis by lossyScale. Example: a 2x2x2 box turned 45 degrees about Y gives an X and
	/// Z extent of about 1.414 instead of 1.
	/// </summary>
	public static Bounds GenerateBounds(this BoxCollider collider) {
		var quat = collider.transform.rotation;
		var center = collider.transform.position + quat * collider.center;
		var scale = collider.transform.lossyScale;
		var size = new Vector3(collider.size.x * scale.x, collider.size.y * scale.y, collider.size.z*scale.z);

		var bounds = new Bounds(center, Vector3.zero);
		// These eight calls cover every sign combination of the three half sizes, so no rotated
		// corner is missed.
		bounds.Encapsulate(center + quat * (Vector3.right * size.x/2f + Vector3.up * size.y/2f + Vector3.forward * size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * size.x/2f + Vector3.up * size.y/2f + Vector3.forward * -size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * size.x/2f + Vector3.up * -size.y/2f + Vector3.forward * -size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * -size.x/2f + Vector3.up * -size.y/2f + Vector3.forward * -size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * -size.x/2f + Vector3.up * -size.y/2f + Vector3.forward * size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * -size.x/2f + Vector3.up * size.y/2f + Vector3.forward * size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * size.x/2f + Vector3.up * -size.y/2f + Vector3.forward * size.z/2f));
		bounds.Encapsulate(center + quat * (Vector3.right * -size.x/2f + Vector3.up * size.y/2f + Vector3.forward * -size.z/2f));
		return bounds;
	}

	/// <summary>
	/// A sphere needs no rotation: the cube side is the diameter times the largest axis scale, so
	/// radius 0.5 at scale (1,3,2) gives a 3-unit cube.
	/// </summary>
	public static Bounds GenerateBounds(this SphereCollider collider) {
		var quat = collider.transform.rotation;
		var center = collider.transform.position + quat * collider.center;
		var scale = collider.transform.lossyScale;

		return new Bounds(center,  Vector3.one * collider.radius * 2f * Mathf.Max(scale.x, scale.y, scale.z));
	}

	/// <summary>
	/// Starts from the shared mesh's local bounds; TransformPoint places their center with
	/// position, rotation and scale, and the scaled extents are then rotated as corners like in the
	/// box case.
	/// </summary>
	public static Bounds GenerateBounds(this MeshCollider collider) {
		var localBounds = collider.sharedMesh.bounds;

		var quat = collider.transform.rotation;
		var center = collider.transform.TransformPoint(localBounds.center);
		var scale = collider.transform.lossyScale;
		Vector3 size = new Vector3(localBounds.extents.x * scale.x, localBounds.extents.y * scale.y, localBounds.extents.z*scale.z);

		var bounds = new Bounds(center, Vector3.zero);
		bounds.Encapsulate(center + quat * new Vector3(size.x, size.y, size.z));
		bounds.Encapsulate(center + quat * new Vector3(size.x, -size.y, size.z));
		bounds.Encapsulate(center + quat * new Vector3(size.x, size.y, -size.z));
		bounds.Encapsulate(center + quat * new Vector3(size.x, -size.y, -size.z));
		bounds.Encapsulate(center + quat * new Vector3(-size.x, size.y, size.z));
		bounds.Encapsulate(center + quat * new Vector3(-size.x, -size.y, size.z));
		bounds.Encapsulate(center + quat * new Vector3(-size.x, size.y, -size.z));
		bounds.Encapsulate(center + quat * new Vector3(-size.x, -size.y, -size.z));
		return bounds;
	}

	// Maybe there is a way to get it from collider, but who cares
	public static Bounds GenerateBounds(this Collider collider) {
		var boxCollider = collider as BoxCollider;
		if (boxCollider != null) {
			return boxCollider.GenerateBounds();
		}

		var sphereCollider = collider as SphereCollider;
		if (sphereCollider != null) {
			return sphereCollider.GenerateBounds();
		}

		var meshCollider = collider as MeshCollider;
		if (meshCollider != null)
			return meshCollider.GenerateBounds();


		throw new NotImplementedException();
	}

	#endregion

	/// <summary>
	/// The cylinder becomes a box twice the radius wide and deep and cylHeight tall, centered on
	/// cylPos, so space in the box's corners outside the round side also counts as a hit; the box
	/// is drawn for debugging on every call.
	/// </summary>
	public static bool CylinderIntersect(this Bounds boxBounds, Vector3 cylPos, float cylHeight, float cylRad) {
		var cylBounds = new Bounds(cylPos, new Vector3(cylRad*2, cylHeight, cylRad*2));
		DebugHelper.DrawCube(cylBounds.center, cylBounds.extents, Quaternion.identity, Color.magenta, 5f);
		return boxBounds.Intersects(cylBounds);
	}

}
