/*
 * Checks a construction attachment's setup and reports the first problem it finds as a readable
 * error message. The checks run in a fixed order: self-inheritance, attachment points,
 * visualisation mesh and scale, build volumes and their layer mask, placement prefab, and removal
 * point. It returns true with an empty error only when every check passes.
 */
using UnityEngine;

public static class ConstructionAttachmentUtilities
{
	public static bool IsValid(ConstructionAttachmentBase attachment, out string error)
	{
		// The null test comes first, so an attachment with no inherited object passes this check.
		if (attachment.Inheritance.InheritedObject != null && attachment.Inheritance.InheritedObject == attachment)
		{
			error = "ConstructionAttachment inherits itself!";
			return false;
		}
		if (attachment.GetLocalAttachmentPoints().Count == 0)
		{
			error = "No local attachment points defined! You need at least 1.";
			return false;
		}
		ConstructionAttachmentProperties properties = attachment.GetConstructionAttachmentProperties();
		if (properties.PrefabVisualisation.Mesh == null)
		{
			error = "You need to define a visualisation mesh.";
			return false;
		}
		if (properties.PrefabVisualisation.Scale == Vector3.zero)
		{
			error = "The scale on your visualisation is zero.";
			return false;
		}
		if (attachment.GetValidationConfiguration().BuildVolumeConfiguration.NoBuildVolumes.Count == 0)
		{
			error = "No build volumes defined!";
			return false;
		}
		// LayerMask converts to int here; a mask of 0 selects no layers, so no build-volume query
		// could hit anything.
		if (attachment.GetValidationConfiguration().BuildVolumeConfiguration.LayerMask == 0)
		{
			error = "No mask defined for build volumes!";
			return false;
		}
		if (string.IsNullOrEmpty(attachment.ConstructionConfiguration.PlacementProperties.AttachmentPrefab))
		{
			error = "AttachmentPrefab isn't defined in Placement Properties!";
			return false;
		}
		// GetRemovalPoint returns a nullable value, so a missing removal point shows up as no
		// value rather than a default position.
		if (!attachment.GetRemovalPoint().HasValue)
		{
			error = "No removal point defined.";
			return false;
		}

		error = string.Empty;

		return true;
	}
}
