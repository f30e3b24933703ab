/*
 * On clients, receives the beacon marker list that PlayerSpawnManager.SyncClient sends and hands
 * the stream to BeaconMarkerOverlay. On a server it logs an error and ignores the call.
 */
using uLink;
using UnityEngine;

public class PlayerSpawnManagerClient : Singleton<PlayerSpawnManagerClient>
{
    [uLink.RPC]
    void RPCBeaconMarkerSyncClient(uLink.BitStream stream)
    {
        if (uLink.Network.isServer)
        {
            Debug.LogError("This should never be called on the server!");
            return;
        }

        Singleton<BeaconMarkerOverlay>.Instance.SyncFromStream(stream);
    }
}
