/*
 * Server side of the removal tool. Deploy takes the mover's target point, looks up the structure
 * attachment registered there as a removal point, and checks build authority. It then removes the
 * attachment and gives its item to the player's storage. Placement checks never block this item:
 * ValidatePosition always returns true and HasDuplicateRemovalPoint always returns false.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;

public class RemovalConstructionItem : ConstructionPrefabServer
{
    public List<AttachmentPoint> AttachmentPoint;

    public override List<AttachmentPoint> GetCurrentLocalPoints()
    {
        return AttachmentPoint;
    }

    public override void SetAttachmentIdentifier(ConstructionAttachmentIdentifier identifier)
    {
    }

    protected override bool HasDuplicateRemovalPoint()
    {
        return false;
    }

    public override bool Deploy()
    {
        AttachmentPoint point = Mover.GetTargetAttachmentPoint();

        // The target position becomes a cell key for the manager's removal-point table.
        long source = point.Position.GetCell();
        RotationKeyAttachmentMapping mapping;
        // Fails with an alert to the owner when no removal point is registered at the cell or the
        // cell is locked.
        if (!Singleton<ConstructionManager>.Instance.AttachmentPoints[AttachmentPointTypeManager.Get("RemovalPoint")].TryGetValue(source, out mapping) || Singleton<ConstructionManager>.Instance.IsAttachmentLocked(source))
        {
            Singleton<AlertManager>.Instance.GenericTextNotificationServer("Invalid Removal Point", networkView.owner);
            return false;
        }

        if (mapping == null || mapping.GetCount() == 0)
        {
            return false;
        }

        // When several rotation keys share this cell, GetFirst takes the first one in the order 0,
        // 8, 12, 4, 3, 1.
        StructureAttachmentPoint structurePoint = mapping.GetFirst();
        IStorable playerStorage = OwnerPlayer.gameObject.GetComponentByInterface<IStorable>();

        // Check if the player has ownership for removal.
        if (!HasBuildAuthority())
        {
            Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/No Build Permission", networkView.owner);
            return false;
        }
        // The owning client receives the removal position before the attachment is removed.
        RPC("HideOwner", uLink.RPCMode.Owner, point.Position);

        ItemInstance instance = structurePoint.Structure.RemoveAttachmentServer(point.Position);
        // A removal that yields no item still counts as success, and only the mover is reset.
        if (instance != null)
        {
            Singleton<GlobalItemManager>.Instance.GiveItem(instance.Item, instance.StackSize, playerStorage);
        }

        Mover.Reset();

        return true;
    }

    public override bool HasBuildAuthority()
    {
        AttachmentPoint point = Mover.GetTargetAttachmentPoint();
        
        OwnershipStakeServer stake;
        Singleton<ConstructionManager>.Instance.OwnershipCells.TryGetValue(point.Position.GetOwnershipCell(), out stake);
        
        // A cell with no ownership stake lets anyone remove.
        if (stake == null)
        {
            return true;
        }

        PlayerIdentity identity = Singleton<GameManager>.Instance.GetIdentity(networkView.owner);

        // Otherwise only identities on the stake's authorized list may remove.
        return stake.AuthorizedPlayers.Contains(identity);
    }

    protected override bool ValidatePosition()
    {
        return true;
    }
}
