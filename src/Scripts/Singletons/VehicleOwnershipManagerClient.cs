/*
 * Caches this client's vehicle claim status. Invalidate asks the server for it, the server's reply
 * stores it and raises OnSyncReceived, and HasClaim returns the last value received; Unclaim asks
 * the server to release the claim.
 */
using System;
using UnityEngine;

public class VehicleOwnershipManagerClient : Singleton<VehicleOwnershipManagerClient>
{
    private bool _hasClaim;

    public Action OnSyncReceived;

    public void Invalidate()
    {
        RPC("RPCRequestClientSyncVehicleOwnership", uLink.RPCMode.Server);
    }

    [uLink.RPC]
    public void RPCSyncClaimedVehicleOwnership(bool isClaimed)
    {
        if (!uLink.Network.isClient)
        {
            Debug.LogError("This should never be called on the server!", this);
            return;
        }

        this._hasClaim = isClaimed;

        if (OnSyncReceived != null)
        {
            OnSyncReceived();
        }
    }

    public bool HasClaim()
    {
        return _hasClaim;
    }

    public void Unclaim()
    {
        RPC("RPCUnclaimVehicleOwnership", uLink.RPCMode.Server);
    }
}
