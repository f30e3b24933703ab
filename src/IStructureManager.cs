/*
 * Server-side structure edits: remove an attachment by anchor position or long cell, returning the
 * item, or attach a passive object.
 */
using UnityEngine;

public interface IStructureManager
{
	ItemInstance RemoveAttachmentServer(Vector3 anchorPosition);

	ItemInstance RemoveAttachmentServer(long cell);

	void AttachPassiveObjectServer(ConstructionAttachmentIdentifier identifier, Vector3 position, Quaternion rotation, ushort type, int localAttachmentIndex);
}
