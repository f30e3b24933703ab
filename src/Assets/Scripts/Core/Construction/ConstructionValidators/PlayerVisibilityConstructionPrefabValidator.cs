/*
 * Rejects placement when something blocks the line from the owning player's camera pivot to any
 * configured point on the construction. On clients it also drives the visibility indicator to the
 * blocked point. Configurations are kept per attachment type and chosen by CurrentFocusedType.
 * SetOwner must have been called so that OwnerTransform is set. Camera pivots are cached per owner
 * in a static dictionary that all instances share.
 */
using Assets.Scripts.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RaycastValidationConfiguration
{
    public List<Vector3> Positions;
    public LayerMask Mask;
}

public class PlayerVisibilityConstructionPrefabValidator : ConstructionPrefabValidatorBase
{
    /// <summary>
    /// Filled by AddAttachment and emptied by Reset. A focused type that was never added makes the
    /// lookup in IsValid throw.
    /// </summary>
    private Dictionary<ushort, RaycastValidationConfiguration> _validationProperties;

    /// <summary>
    /// Static, so each owner's pivot is searched for only once across every validator instance.
    /// </summary>
    private static Dictionary<Transform, CamPivot> _camPivots = new Dictionary<Transform, CamPivot>();

    public void Awake()
    {
        _validationProperties = new Dictionary<ushort, RaycastValidationConfiguration>();
    }

    public override void Reset()
    {
        _validationProperties.Clear();
    }

    public override bool IsValid()
    {
        RaycastValidationConfiguration config = _validationProperties[CurrentFocusedType];
        // Null positions mean no check: the indicator is hidden and placement passes. An empty
        // list skips the loop and also passes.
        if (config.Positions == null)
        {
            Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);
            return true;
        }
        CamPivot pivot;
        if (!_camPivots.TryGetValue(OwnerTransform, out pivot))
        {
            // A pivot that cannot be found is logged and still cached, so later calls for this
            // owner reuse that entry without searching again.
            pivot = OwnerTransform.GetComponentInChildren<CamPivot>();
            
            if (pivot == null)
            {
                Debug.LogError("Failed to get pivot on object " + OwnerTransform.name, OwnerTransform);
            }
            _camPivots.Add(OwnerTransform, pivot);
        }
        Vector3 ownerPosition = pivot.transform.position;
        DebugHelper.DrawCube(ownerPosition, Vector3.one*0.15f, Quaternion.identity, Color.blue, 5.0f);
        LayerMask mask = config.Mask;
        bool flag = uLink.Network.isClient;
        for (int i = 0; i < config.Positions.Count; i++)
        {
            Vector3 localPosition = config.Positions[i];
            Vector3 pos = transform.position + transform.rotation * localPosition;
            // Each ray is capped at 10 units. A point 14 units away gets a ray of length 10 toward
            // it, so obstacles beyond 10 units are never tested.
            Vector3 distance = Vector3.ClampMagnitude(pos - ownerPosition, 10f);
            float mag = distance.magnitude;
            Vector3 dir = distance.normalized;
            RaycastHit hit;
            // No hit within the ray's length means this point is visible from the pivot.
            if (!Physics.Raycast(ownerPosition, dir, out hit, mag, (int)mask))
            {
                continue;
            }
            Debug.DrawLine(ownerPosition, hit.point, Color.red, 1.0f); 
            // Only clients touch the indicator. It is pointed at the first blocked point found,
            // and the check stops there.
            if (flag)
            {
                Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(true);
                Singleton<ConstructionVisibilityIndicator>.Instance.SetTarget(pos);
            }
            return false;
        }
        if (flag)
        {
            Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);
        }
        return true;
    }

    public override void AddAttachment(IConstructionAttachment attachment)
    {
        _validationProperties.Add(attachment.GetLocalAttachmentType(), attachment.GetValidationConfiguration().RaycastValidation);
    }
}
