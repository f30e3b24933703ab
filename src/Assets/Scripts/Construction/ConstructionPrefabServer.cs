using System;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

/// <summary>
/// Server-side placement. It validates the mover's target point, checks claim authority and
/// resources, then deploys a networked dynamic object or a passive structure attachment.
/// </summary>
public class ConstructionPrefabServer : ConstructionPrefab
{
    #region Property Definitions
    protected Vector3 LastPlacementPosition;
    protected int LastOwnerCell;
    #endregion

    #region Helpers
    protected DynamicStructure GetDynamicStructureManager(string prefabName)
    {
        DynamicStructure component;
        if (ConstructionManager.DynamicStructureManagerCache.TryGetValue(prefabName, out component))
        {
           return component;
        }
        component = ((GameObject)Resources.Load(prefabName)).GetComponent<DynamicStructure>();
        ConstructionManager.DynamicStructureManagerCache.Add(prefabName, component);
        return component;
    }
    #endregion

    #region Mono-Behaviour
    void LateDestroy()
    {
        HNetworkManager.Instance.NetDestroy(networkView);
    }

    /// <summary>
    /// Determines if this prefab has authority to build on the land claimed or not claimed by any stakes.
    /// </summary>
    /// <returns></returns>
    public virtual bool HasBuildAuthority()
    {
        // Prefabs that don't require authority may be built anywhere, claimed or not.
        var placementProperties = GetCurrentPlacementProperties();
        if (!placementProperties.RequiresAuthority)
        {
            return true;
        }

        //Find the stake which is this location (so the prefab can validate against these).  This also means that submission assumes the targetted attachment is valid.
        var cell = ConstructionUtilities.GetOwnershipCell(Mover.GetTargetAttachmentPoint().Position);
        OwnershipStakeServer stake;
        ConstructionManager.Instance.OwnershipCells.TryGetValue(cell, out stake);
        // A cell with no stake counts as unclaimed land.
        if (stake == null)
        {
            // Still respect whatever value is set within the prefabs
            return placementProperties.AllowOnUnclaimedLand;
        }

        // Only allow if authorised
        var playerIdentity = GameManager.Instance.GetIdentity(networkView.owner);
        // Authority goes by the identity of this prefab's network owner, which must be on the
        // stake's authorized list.
        if (stake.AuthorizedPlayers.Contains(playerIdentity))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Interface
    /// <summary>
    /// Receives the created object, or null when a passive attachment was made.
    /// </summary>
    protected virtual void PostDeploy(GameObject deployedObject)
    {

    }

    //This is called from Server from a Client RPC.
    public virtual bool Deploy()
    {
        var attachment = CurrentAttachments[CurrentFocusedType];

        // Check the build limit and warn the player
        var structure = ConstructionManager.Instance.GetStructureCellManager(Mover.GetTargetAttachmentPoint().Position);
        // These build-limit checks only send alerts and never stop the deploy. Above 75% of the
        // limit the player is warned; at 100% or more the limit is reported as reached.
        if (structure != null)
        {
            var costType = attachment.GetBuildLimitConfig();
            var type = costType.Type;
            var complexity = structure.GetBuildLimitCost(costType.Type) / ConstructionManager.StructureCostLimits[type];
            if (complexity > 0.75f && complexity < 1f)
            {
                AlertManager.Instance.GenericTextNotificationServer("Alerts/Approaching Build Limit", networkView.owner);
            }
            else if (complexity >= 1f)
            {
                AlertManager.Instance.GenericTextNotificationServer("Alerts/Build Limit Reached", networkView.owner);
            }
        }

        // Invalidate the Mover values so we can attempt to validate and get the latest Attachment Point data.
        Mover.InvalidateServer();
        // Ensure validation cache is dirty.
        ClearValidationCache();

        //Get the target attachment point, and determine if it is valid, and can physically be placed (includes area validation).
        if (!ValidatePosition())
        {
            // An invalid location returns here, before authority or resources are looked at.
            AlertManager.Instance.GenericTextNotificationServer("Alerts/Invalid Placement Location", networkView.owner);
            return false;
        }

        //Check the building's associated claim, or whether public building is valid.
        if (!HasBuildAuthority())
        {
            AlertManager.Instance.GenericTextNotificationServer("Alerts/No Build Permission", networkView.owner);
            return false;
        }

        //If it pass both, it is considered "validated".
        var prefabProperties = GetCurrentPlacementProperties();

        //Deduct resource cost, otherwise ensure we have access to the resources to check ownership.
        var storable = OwnerPlayer.gameObject.GetComponentByInterface<IStorable>();
        
        // Creative mode skips the resource check entirely.
        if (prefabProperties.UseResourceCost && !ConstructionItem.CreativeMode)
        {
            // HasItem must confirm the full ResourceCostCount before FindItem is called with the
            // same item and count.
            if (!storable.HasItem((int)prefabProperties.ResourceCostItem, prefabProperties.ResourceCostCount))
            {
                AlertManager.Instance.GenericTextNotificationServer("Alerts/Insufficient Resources", networkView.owner);
                return false;
            }

            storable.FindItem((int)prefabProperties.ResourceCostItem, prefabProperties.ResourceCostCount);
        }


        // Returns null for passive attachments; HideOwner and PostDeploy still run.
        GameObject instantiatedGo = DeployWithStructure();

        // Find owner RPC
        RPC("HideOwner", uLink.RPCMode.Owner, Mover.GetTargetAttachmentPoint().Position);

        PostDeploy(instantiatedGo);

        return true;
    }
    #endregion

    #region Protected/Private
    /// <summary>
    /// Active prefabs become networked dynamic objects. All others are added as passive attachments
    /// to the structure cell at the target point, which is created if needed.
    /// </summary>
    protected virtual GameObject DeployWithStructure()
    {
        PlacementProperties properties = GetCurrentPlacementProperties();
        var prefabName = properties.AttachmentPrefab;

        if (properties.Active)
        {
            return AttachDynamicObject(prefabName);
        }

        AttachmentPoint targetAttachmentPoint = Mover.GetTargetAttachmentPoint();

        //attach normal attachment
        var cell = Singleton<ConstructionManager>.Instance.GetOrCreateStructureCellManager(targetAttachmentPoint.Position) as StructureManagerServer;
        cell.AttachPassiveObjectServer(CurrentAttachments[CurrentFocusedType].GetIdentifier(), targetAttachmentPoint.Position, targetAttachmentPoint.Rotation, CurrentFocusedType, Mover.GetCurrentLocalAttachmentIndex());

        // The movers park a hidden ghost at Vector3.zero, so a zeroed target is logged as an
        // error.
        if (targetAttachmentPoint.Position == Vector3.zero)
        {
            Debug.LogError("TargetAttachentPoint.Position was zeroed!");
        }

        return null; //No object instantiated.
    }

    GameObject AttachDynamicObject(string prefabName)
    {
        AttachmentPoint targetAttachmentPoint = Mover.GetTargetAttachmentPoint();

        var position = targetAttachmentPoint.Position;
        var rotation = targetAttachmentPoint.Rotation;

        var localPoints = GetCurrentLocalPoints();
        // Shifts the object so its selected local attachment point, not its origin, lands on the
        // target. For example, identity rotations and a local point at (0, 1, 0) put the object at
        // target minus (0, 1, 0).
        if ((localPoints != null) && (localPoints.Count > 0))
        {
            AttachmentPoint point = localPoints[Mover.GetCurrentLocalAttachmentIndex()];
            // Rotation is combined first because the local offset must be turned by the final
            // rotation.
            rotation *= point.Rotation;
            position -= rotation * point.Position;
        }

        var go = HNetworkManager.Instance.NetInstantiate(prefabName, position, rotation, GameManager.GetSceneTime());

        // Objects deployed for a server-owned prefab get no OwnerIdentity.
        if (networkView.owner != uLink.NetworkPlayer.server)
        {
            var dynamicStructure = go.GetComponent<DynamicStructure>();
            if (dynamicStructure != null)
            {
                dynamicStructure.OwnerIdentity = GameManager.Instance.GetIdentity(networkView.owner);
            }
        }
        return go;
    }
    #endregion
}
