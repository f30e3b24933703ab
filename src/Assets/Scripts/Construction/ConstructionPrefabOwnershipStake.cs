/*
 * Server-side prefab for ownership stakes. It replaces the usual authority check with a single
 * rule: the target cell must not already hold a stake. After a dynamic deploy, it authorizes the
 * placing player on the new stake.
 */
using UnityEngine;

public class ConstructionPrefabOwnershipStake : ConstructionPrefabServer
{
    public override bool HasBuildAuthority()
    {
        // Do not allow the placement of an ownership stake onto an existing stake.
        var cell = ConstructionUtilities.GetOwnershipCell(Mover.GetTargetAttachmentPoint().Position);
        OwnershipStakeServer stake;
        // When the cell has no entry, TryGetValue leaves stake null, which means the land is
        // unclaimed and placement is allowed. Placement properties and existing authorizations are
        // not consulted.
        ConstructionManager.Instance.OwnershipCells.TryGetValue(cell, out stake);
        if (stake == null)
        {
            return true;
        }

        AlertManager.Instance.GenericTextNotificationServer("Alerts/Land Already Claimed", networkView.owner);
        return false;
    }

    protected override void PostDeploy(GameObject deployedObject)
    {
        // DeployWithStructure returns null for non-Active placements, so there may be no stake
        // object to authorize.
        if (deployedObject != null)
        {
            var stake = deployedObject.GetComponent<OwnershipStakeServer>();
            if (stake != null)
            {
                stake.Authorize(GameManager.Instance.GetIdentity(OwnerPlayer.uLinkNetworkView().owner), OwnerPlayer.gameObject);
            }
        }
    }
}
