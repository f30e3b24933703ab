/*
 * Bookkeeping records for networked views and the groups that hold them. NetworkViewData keeps a
 * view's identity, its spawn parameters and the RPC streams to replay for it. NetworkGroupData
 * lists a group's views and the players subscribed to it fully or partially. Reset prepares a view
 * record for reuse by returning its streams to the manager's BitStreamPool.
 */
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class NetworkViewData
{
    public int GroupId;
    public bool ManuallyManaged;
    public bool RequiresInstantSpawn;

    public NetworkView NetworkView;
    public NetworkViewID ViewID;

    public List<BufferedRPCConfig> BufferedRPCs;

    public BufferedRPCConfig CreationRPC;
    public BufferedRPCConfig OwnerCreationRPC;
    public BufferedRPCConfig DestructionRPC;

    public Vector3 InitialPosition;
    public Quaternion InitialRotation;
    public ushort PrefabId;
    public int InitialData;

    public NetworkViewData()
    {
        BufferedRPCs = new List<BufferedRPCConfig>();
    }

    public void Reset()
    {
        GroupId = -1;
        ManuallyManaged = false;

        var manager = Singleton<HNetworkManager>.Instance;

        if (CreationRPC.Stream != null)
        {
            manager.BitStreamPool.Release(CreationRPC.Stream);
            CreationRPC.Stream = null;
        }

        if (DestructionRPC.Stream != null)
        {
            manager.BitStreamPool.Release(DestructionRPC.Stream);
            DestructionRPC.Stream = null;
        }

        // Buffered RPC streams are reference-counted and can be shared: each view drops its own
        // reference, and a stream returns to the pool only when no reference remains.
        for (int i = 0; i < BufferedRPCs.Count; i++)
        {
            var rpc = BufferedRPCs[i];
            rpc.Stream.RemoveReference();
            if (!rpc.Stream.HasReference())
            {
                manager.BitStreamPool.Release(rpc.Stream);
            }
        }

        BufferedRPCs.Clear();
    }
}

public class NetworkGroupData
{
    public int GroupId;
    public List<NetworkPlayer> SubscribedPlayers;
    public List<NetworkPlayer> PartiallySubscribedPlayers;
    public List<NetworkViewData> Views;

    public NetworkGroupData()
    {
        SubscribedPlayers = new List<NetworkPlayer>();
        Views = new List<NetworkViewData>();
        PartiallySubscribedPlayers = new List<NetworkPlayer>();
    }
}
