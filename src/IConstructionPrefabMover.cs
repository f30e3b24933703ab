/*
 * Places a construction ghost at attachment points, optionally with a spring, updates it from eye
 * position and direction, and tracks a local attachment index.
 */
using UnityEngine;

public interface IConstructionPrefabMover
{
	void MoveToAttachmentPoint(Vector3 position, Quaternion rotation, bool useSpring);

	void UpdateGhostData(Vector3 eyePosition, Vector3 direction);

	void IncrementLocalAttachmentPoint();

	AttachmentPoint GetTargetAttachmentPoint();

	/// <summary>
	/// The local index can be read, incremented, and set through SetAttachmentIndex.
	/// </summary>
	int GetCurrentLocalAttachmentIndex();

	int GetAttachmentIndex();

	void SetAttachmentIndex(int localAttachmentIndex);

	void Reset();

	void InvalidateServer();
}
