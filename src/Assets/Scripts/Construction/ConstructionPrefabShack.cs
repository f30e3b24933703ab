/*
 * Server-side prefab that limits each owner to one shack. Validation fails, with an alert to the
 * owner's session when one is connected, if ShackDynamicServer already reports a shack for the
 * owner. After deployment, it records the placing player's identity as the owner of the new
 * ShackDynamicServer.
 */
using uLink;
using UnityEngine;

public class ConstructionPrefabShack : ConstructionPrefabServer
{
    protected override bool ValidatePosition()
    {
        // Checked before the base position validation, so an existing shack rejects placement
        // whatever the location.
        if (ShackDynamicServer.GetPlayerShack(OwnerPlayerIdentity) != null)
        {
            if (OwnerPlayerIdentity.ConnectedSession != null)
            {
                AlertManager.Instance.GenericTextNotificationServer("Alerts/ShackAlreadyOwned", OwnerPlayerIdentity.ConnectedSession.Player);
            }
            else
            {
                Debug.LogWarning("ConstructionPrefabShack PlayerIdentity.ConnectedSession was null somehow?");
            }
            return false;
        }

        return base.ValidatePosition();
    }

    protected override void PostDeploy(GameObject deployedObject)
    {
        if (deployedObject == null)
        {
            return;
        }

        // Assumes the deployed object carries a ShackDynamicServer.
        var dynamic = deployedObject.GetComponent<ShackDynamicServer>();
        dynamic.Owner = GameManager.Instance.GetIdentity(OwnerPlayer.uLinkNetworkView().owner);
    }
}
