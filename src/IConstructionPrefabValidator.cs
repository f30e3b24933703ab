/*
 * Validates a construction prefab against an owner, added attachments and a focused attachment
 * type, with reset.
 */
using UnityEngine;

public interface IConstructionPrefabValidator
{
	bool IsValid();
	void SetOwner(Transform ownerPlayer);

	void AddAttachment(IConstructionAttachment attachment);

	void SetFocusedAttachmentType(ushort type);

	void Reset();
}
