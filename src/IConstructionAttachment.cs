/*
 * Construction attachment contract: initialization, local and full attachment point lists,
 * validation and structure properties, identity, build-limit cost and its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IConstructionAttachment
{
	/// <summary>
	/// Nullable, so an implementation can report no removal point.
	/// </summary>
	AttachmentPoint? GetRemovalPoint();

	void Initialize();
	void InitInheritance();
	List<AttachmentPoint> GetLocalAttachmentPoints();
	List<AttachmentPoint> GetAttachmentPoints();
	ConstructionValidationConfiguration GetValidationConfiguration();
	StructureProperties GetConstructionProperties();
	ConstructionAttachmentProperties GetConstructionAttachmentProperties();
	/// <summary>
	/// Raw uint cost, next to the BuildLimitCost configuration from GetBuildLimitConfig.
	/// </summary>
	uint GetBuildLimitCost();
	ConstructionAttachmentIdentifier GetIdentifier();
	GameObject GetGameObject();
	ushort GetLocalAttachmentType();
	BuildLimitCost GetBuildLimitConfig();
}
