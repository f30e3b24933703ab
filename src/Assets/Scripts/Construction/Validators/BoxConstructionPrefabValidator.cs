/*
 * Checks a placement against no-build boxes. AddAttachment registers one BuildVolumeConfiguration
 * per local attachment type. IsValid turns each box of the focused type into world space and tests
 * it with Physics.CheckBox, failing on the first overlap. Reset clears the registered volumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Structs
[Serializable]
public class BuildVolumeConfiguration
{
    /// <summary>
    /// The default cast mask for every box that does not override it.
    /// </summary>
    public LayerMask LayerMask;
    
    public List<ConstructionVolume> NoBuildVolumes;
}

#endregion

public class BoxConstructionPrefabValidator : ConstructionPrefabValidatorBase
{
    #region Start
    private void Awake()
    {
        // Created only when AddAttachment has not already made it.
        if (_constructionVolumes == null)
        {
            _constructionVolumes = new Dictionary<ushort, BuildVolumeConfiguration>();
        }
    }
    #endregion

	#region Fields
    private Dictionary<ushort, BuildVolumeConfiguration> _constructionVolumes;
	#endregion

    #region Constants
    public static int DefaultDynamicLayerMask = (int)LayerMaskManager.ConstructionDynamic;
    public static int DefaultPassiveLayerMask = (int)LayerMaskManager.ConstructionPassive;
    public static int DefaultDecorativePassiveLayerMask = (int)LayerMaskManager.ConstructionDecorativePassive;
    #endregion

    #region Helpers
    public override bool IsValid()
    {
        if (_constructionVolumes == null)
        {
            // With no dictionary, every placement passes.
            return true;
        }
       
        BuildVolumeConfiguration boxColliders;
        // A focused type that was never registered is logged and rejected.
        if (!_constructionVolumes.TryGetValue(CurrentFocusedType, out boxColliders))
        {
            Debug.LogError("Validator didn't contain key " + CurrentFocusedType);
            return false;
        }

        for (int i = 0; i < boxColliders.NoBuildVolumes.Count; i++)
        {
            var current = boxColliders.NoBuildVolumes[i];

            // Each box follows this transform's rotation and position. Bounds.center is rotated
            // into world space, but transform scale is not applied.
            var volRotation = transform.rotation * current.Rotation;
            var volCenter = transform.position + (transform.rotation * current.Bounds.center);
            // Extents are half sizes, which matches what CheckBox expects.
            var volSize = current.Bounds.extents;
            var castMask = boxColliders.LayerMask;

            if (current.OverrideMask)
            {
                castMask = current.Mask;
            }

            // The first overlapping box rejects the placement, and the rest go unchecked.
            if (Physics.CheckBox(volCenter, volSize, volRotation, castMask))
            {
				DebugHelper.DrawCube(volCenter, volSize, volRotation, Color.red, 1f);
                DebugHelper.Dump("Box Validation returned false", 9991, DebugLoggingLevel.High);
                return false;
            }

            DebugHelper.DrawCube(volCenter, volSize, volRotation, Color.green, 1f);
        }

        return true;
    }

    public override void AddAttachment(IConstructionAttachment attachment)
    {
        if (_constructionVolumes == null)
        {
            _constructionVolumes = new Dictionary<ushort, BuildVolumeConfiguration>();
        }

        // Dictionary.Add throws if this attachment type is already registered.
        _constructionVolumes.Add(attachment.GetLocalAttachmentType(),attachment.GetValidationConfiguration().BuildVolumeConfiguration);
    }

    public override void Reset()
    {
        // Needs the dictionary created by Awake or AddAttachment.
        _constructionVolumes.Clear();
    }
    #endregion
}
