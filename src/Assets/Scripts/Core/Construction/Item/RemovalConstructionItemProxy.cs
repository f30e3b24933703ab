/*
 * Client-side proxy for the removal tool. It serves its own attachment point list and placement
 * properties. On network instantiation it deactivates attachment proximity for the owner. It keeps
 * the visibility indicator hidden whenever the focused type changes or the position is validated,
 * and ValidatePosition always passes.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;

public class RemovalConstructionItemProxy : ConstructionPrefabProxy
{
    public List<AttachmentPoint> AttachmentPoint;
    public PlacementProperties RemovalPlacementProperties;

    public override List<AttachmentPoint> GetCurrentLocalPoints()
    {
        return AttachmentPoint;
    }

    protected override void OnNetInstantiate()
    {
        base.OnNetInstantiate();

        if (networkView.isOwner)
        {
            // Only the owning client turns off all attachment proximity.
            Singleton<AttachmentProximityManager>.Instance.DeActivateAll();
        }
    }

    public override void SetAttachmentIdentifier(ConstructionAttachmentIdentifier identifier)
    {
        CurrentIdentifier = identifier;
    }

    public override void SetCurrentFocusedType(ushort type)
    {
        Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);
    }

    protected override bool HasDuplicateRemovalPoint()
    {
        return false;
    }

    public override PlacementProperties GetCurrentPlacementProperties()
    {
        return RemovalPlacementProperties;
    }

    protected override bool ValidatePosition()
    {
        Singleton<ConstructionVisibilityIndicator>.Instance.SetEnabled(false);
        return true;
    }
}
