/*
 * Keeps a one-to-one record on the server of which player has claimed which vehicle, looked up
 * from either side, and mirrors it into each VehicleStatManager's Owner. Claim refuses a vehicle
 * that already has an owner and releases the player's previous vehicle first, so a player holds at
 * most one claim. Clients ask for their status and release their claim through the two RPCs, each
 * resolved to a player from the RPC sender.
 */
using System;
using Assets.Scripts.Utility;
using UnityEngine;

public class VehicleOwnershipManager : Singleton<VehicleOwnershipManager>
{
    private SymmetricDictionary<PlayerIdentity, VehicleStatManager> _ownership;

    public override void Awake()
    {
        base.Awake();
        _ownership = new SymmetricDictionary<PlayerIdentity, VehicleStatManager>();
    }

    public bool Claim(PlayerIdentity identity, VehicleStatManager vehicle)
    {
        if (identity == null || vehicle == null)
        {
            Debug.LogError("Error claiming vehicle!");
            return false;
        }

        // A vehicle already claimed by anyone, including this player, is refused rather than
        // reassigned.
        if (_ownership.Contains(vehicle))
        {
            Debug.LogError("Vehicle was already claimed!");
            return false;
        }

        // Releasing first clears Owner on the player's previous vehicle, so that vehicle no longer
        // names them.
        Unclaim(identity);
        _ownership[identity] = vehicle;
        _ownership[identity].Owner = identity;
        return true;
    }

    public bool Unclaim(PlayerIdentity identity)
    {
        if (!_ownership.Contains(identity))
        {
            return false;
        }
        _ownership[identity].Owner = null;
        _ownership.Remove(identity);

        return true;
    }

    public bool HasClaim(PlayerIdentity identity)
    {
        return _ownership.Contains(identity);
    }

    public string GetClaimant(VehicleStatManager netView)
    {
        // Returns an empty string when the vehicle has no claimant, otherwise the owning player's
        // Name.
        if (!_ownership.Contains(netView))
        {
            return String.Empty;
        }

        return _ownership[netView].Name;
    }

    public Vector3 GetClaimPosition(PlayerIdentity identity)
    {
        if (!_ownership.Contains(identity))
        {
            Debug.LogError(string.Format("Attempted to get a claim position for identity {0} but it did not exist!",identity.Name));
        }

        return _ownership[identity].transform.position;
    }

    [uLink.RPC]
    public void RPCRequestClientSyncVehicleOwnership(uLink.NetworkMessageInfo info)
    {
        if (!uLink.Network.isServer)
        {
            Debug.LogError("This should never be called on the client!", this);
            return;
        }
        var identity = GameManager.Instance.GetIdentity(info.sender);
        if (identity == null)
        {
            return;
        }

        // Replies only to the sender with whether they hold a claim; a sender with no identity
        // gets no reply.
        RPC("RPCSyncClaimedVehicleOwnership", info.sender, Singleton<VehicleOwnershipManager>.Instance.HasClaim(identity));
    }

    [uLink.RPC]
    public void RPCUnclaimVehicleOwnership(uLink.NetworkMessageInfo info)
    {
        if (!uLink.Network.isServer)
        {
            Debug.LogError("This should never be called on the client!", this);
            return;
        }

        PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);

        if (identity == null)
        {
            return;
        }

        Unclaim(identity);
    }
}
