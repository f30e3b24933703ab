/*
 * Bundles attachment data with a structure manager and a damage multiplier. Equality and hashing
 * use only AttachmentData, so two results for the same attachment compare equal even when their
 * manager or multiplier differ.
 */
using UnityEngine;

public struct ConstructionAttachmentRaycastResult
{
	public readonly AttachmentData AttachmentData;
	public StructureManager StructureManager;
	public float DamageMultiplier;

	public ConstructionAttachmentRaycastResult(AttachmentData data, float multiplier, StructureManager structureManager)
	{
		AttachmentData = data;
		StructureManager = structureManager;
		DamageMultiplier = multiplier;
	}

	public bool Equals(ConstructionAttachmentRaycastResult other)
	{
		return Equals(AttachmentData, other.AttachmentData);
	}

	public override int GetHashCode()
	{
		return AttachmentData != null ? AttachmentData.GetHashCode() : 0;
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj)) return false;
		return obj is ConstructionAttachmentRaycastResult && Equals((ConstructionAttachmentRaycastResult) obj);
	}
}
