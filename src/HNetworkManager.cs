/*
 * Keeps a registry of networked, pooled objects and decides which clients see each one through
 * numbered interest groups. On the server, NetInstantiate allocates a view ID and prebuilds the
 * creation and destruction RPC payloads. SetObjectGroup compares the old group's viewers with the
 * new group's viewers and sends spawns and destroys for the difference. AddPlayerToGroup sends a
 * group's instant-spawn objects as one BINS batch and queues the rest per player; ProcessDeferred
 * drains that queue every 0.1 seconds. A player stays in a group's partial list until their whole
 * deferred set is empty, and is then moved to the full list of every such group at once. On
 * clients, INS, OINS, BINS and DES build and remove local instances under the same view IDs, while
 * BDES only queues destroys. InitPlayer must run for a player before any group call, because the
 * per-player dictionaries are read by indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uLink;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using NetworkPlayer = uLink.NetworkPlayer;
using Network = uLink.Network;
using BitStream = uLink.BitStream;
using RPCMode = uLink.RPCMode;
using Object = UnityEngine.Object;

 /// <summary>
 /// Singleton component that takes view data, group data and per-player containers from
 /// ClassInstancePool and returns them to it. Each pooled object is cleared right after
 /// GetNewInstance, because a reused instance can still hold entries from its last use.
 /// </summary>
 public class HNetworkManager : Singleton<HNetworkManager>
{
    /// <summary>
    /// Supplies the creation, destruction and batch streams; EndFrame is called at the start of
    /// every Update and in Reset.
    /// </summary>
    public BitStreamPool BitStreamPool;

    /// <summary>
    /// Server list of views owned by a client rather than the server. FinalDestroyPlayerObjects
    /// searches it for a leaving player's objects, and NetDestroy removes entries from it.
    /// </summary>
    private readonly List<NetworkViewData> _ownedViews;
    /// <summary>
    /// Groups keyed by ID, created on first use by GetNetworkGroup and released only in Reset.
    /// </summary>
    private readonly Dictionary<int, NetworkGroupData> _networkGroups;
    /// <summary>
    /// Registry of every known view on both server and client. SetObjectGroup and RemoveAllRPCs
    /// read it by indexer, so a view must be registered before either is called.
    /// </summary>
    private readonly Dictionary<NetworkViewID, NetworkViewData> _viewData;
    /// <summary>
    /// For each player, every group ID they are subscribed to, fully or partially;
    /// RemovePlayerFromGroup removes entries, and BeginDestroyPlayerObjects drains it.
    /// </summary>
    private readonly Dictionary<NetworkPlayer, List<int>> _playerGroupSubscriptions;
    /// <summary>
    /// For each player, the non-instant views queued for that client but not yet sent. A view in
    /// this set has never reached that client, which lets DestroyOnClient and RemovePlayerFromGroup
    /// drop it instead of sending a destroy.
    /// </summary>
    private readonly Dictionary<NetworkPlayer, HashSet<NetworkViewData>> _playerDeferredSpawns; 
    /// <summary>
    /// Client-side subIDs received through BDES and waiting for destruction, either by
    /// ProcessDeferred or by a later spawn message for the same ID.
    /// </summary>
    private readonly HashSet<int> _deferredDestroyBuffer; 
    /// <summary>
    /// For each player, the groups where they are only partially subscribed;
    /// UpgradePlayerSubscription clears it in one step.
    /// </summary>
    private readonly Dictionary<NetworkPlayer, List<int>> _partialSubscriptions; 

    /// <summary>
    /// Last fresh view number handed out. Reset sets it to 10, and AllocateNetworkViewId
    /// pre-increments, so the first fresh ID is 11.
    /// </summary>
    private int _nextViewId;
    public ViewLogger Logger;
    
    public HNetworkManager()
    {
        // The per-player maps start empty here and get entries only through InitPlayer.
        BitStreamPool = new BitStreamPool();
        _networkGroups = new Dictionary<int, NetworkGroupData>();
        _viewData = new Dictionary<NetworkViewID, NetworkViewData>();
        _ownedViews = new List<NetworkViewData>();
        _playerGroupSubscriptions = new Dictionary<NetworkPlayer, List<int>>();
        _tempPlayerList = new List<NetworkPlayer>();
        _recycledViews = new Queue<NetworkViewID>();
        _playerDeferredSpawns = new Dictionary<NetworkPlayer, HashSet<NetworkViewData>>();
        _deferredDestroyBuffer = new HashSet<int>();
        _partialSubscriptions = new Dictionary<NetworkPlayer, List<int>>();
        Logger = new ViewLogger();
    }

    public override void Awake()
    {
        base.Awake(); 
        Reset();
    }

    /// <summary>
    /// Returned and pre-made IDs; AllocateNetworkViewId takes from here before it advances the
    /// counter.
    /// </summary>
    private readonly Queue<NetworkViewID> _recycledViews; 

    /// <summary>
    /// Returns every pooled group, view data, subscription list and deferred set to
    /// ClassInstancePool and clears all maps. It also restarts the deferred-work loop;
    /// StopAllCoroutines comes first, so only one ProcessDeferred loop runs.
    /// </summary>
    public void Reset()
    {
        BitStreamPool.EndFrame();
        _ownedViews.Clear();
        _recycledViews.Clear(); 
        foreach (KeyValuePair<int, NetworkGroupData> group in _networkGroups)
        {
            Singleton<ClassInstancePool>.Instance.ReleaseInstance(group.Value);
        }
        _networkGroups.Clear();
        
        foreach (KeyValuePair<NetworkViewID, NetworkViewData> viewData in _viewData)
        {
            NetworkViewData data = viewData.Value;
            // View data is reset before release, so the next GetNewInstance starts without a stale
            // view or RPC list.
            data.Reset();
            Singleton<ClassInstancePool>.Instance.ReleaseInstance(data);
        }
        _viewData.Clear();
        
        foreach (KeyValuePair<NetworkPlayer, List<int>> group in _playerGroupSubscriptions)
        {
            Singleton<ClassInstancePool>.Instance.ReleaseInstance(group.Value);
        }
        
        _playerGroupSubscriptions.Clear();
        foreach (KeyValuePair<NetworkPlayer, HashSet<NetworkViewData>> deferred in _playerDeferredSpawns)
        {
            // Deferred sets are cleared before release so they drop their references to the
            // released view data.
            deferred.Value.Clear();
            Singleton<ClassInstancePool>.Instance.ReleaseInstance(deferred.Value);
        }
        _playerDeferredSpawns.Clear();
        _deferredDestroyBuffer.Clear();
        _partialSubscriptions.Clear();

        _nextViewId = 10;
        
        StopAllCoroutines();
        StartCoroutine(ProcessDeferred());
    }

    /// <summary>
    /// Server spawn path. Returns null when the prefab name has no config. Otherwise it builds the
    /// server instance, registers it, sends the owner copy, and places the object in a group, which
    /// sends it to that group's players.
    /// </summary>
    public GameObject NetInstantiate(NetworkPlayer owner, string prefabName, Vector3 position, Quaternion rotation, int initialData)
    {
        NetworkInstantiateConfigInternal prefabConfig = Singleton<NetworkObjectPool>.Instance.GetPrefabConfig(prefabName);
        
        if (prefabConfig == null)
        {
            return null;
        }

        // Pooled view data can carry buffered RPCs from a previous object, so the list is cleared
        // first.
        NetworkViewData viewData = Singleton<ClassInstancePool>.Instance.GetNewInstance<NetworkViewData>();
        viewData.BufferedRPCs.Clear();
        viewData.ViewID = AllocateNetworkViewId();
        
        // writeOwner is true only for a client owner, so the OINS payload exists exactly when an
        // owner copy is sent below.
        SetupInstanceRPCs(viewData, prefabConfig.Identifier, position, rotation, initialData, !owner.isServer);

        // -1 means the object is in no group yet. SetObjectGroup therefore skips old-group
        // handling and treats every subscriber of the target group as a new viewer.
        viewData.GroupId = -1;
        viewData.NetworkView = LocalInstantiate(prefabConfig.Server, owner, viewData.ViewID, position, rotation, initialData);
        viewData.RequiresInstantSpawn = prefabConfig.RequiresInstantSpawn;
        
        // Must be registered before SetObjectGroup, which looks the view up by indexer.
        _viewData[viewData.ViewID] = viewData;

        viewData.GroupId = -1;
        // A view the server does not own belongs to a client. That client gets the OINS copy here,
        // and every group spawn and destroy skips it as owner.
        if (!viewData.NetworkView.isMine)
        {
            this.RPCC(viewData.OwnerCreationRPC, owner);
            
            _ownedViews.Add(viewData);
        }

        // Group 2 is the group InitPlayer subscribes every player to, and the group GetObjectGroup
        // falls back to.
        SetObjectGroup(viewData.NetworkView, prefabConfig.AddToDefaultGroup ? 2 : Singleton<NetworkCullManager>.Instance.GetGroupByPosition(position));
        
        // Sent after the group is set, so receivers already see the object in its group.
        viewData.NetworkView.SendMessage("OnNetInstantiate", SendMessageOptions.DontRequireReceiver);
        
        return viewData.NetworkView.gameObject; 
    }

    /// <summary>
    /// Registers an already existing scene view on the server under its own view ID.
    /// ManuallyManaged makes SpawnOnClient, DestroyOnClient and the batch builders skip it, so
    /// group membership is its only effect.
    /// </summary>
    public void SetupManualView(NetworkView view, int group)
    {
        NetworkViewData viewData = Singleton<ClassInstancePool>.Instance.GetNewInstance<NetworkViewData>();
        viewData.BufferedRPCs.Clear();
        view.prefabRoot = view.gameObject;
        var netInstantiateArgs = new NetworkInstantiateArgs(view.transform.position, view.transform.rotation, view.viewID,
            NetworkPlayer.server, default(NetworkGroup), view.gameObject.name, view.gameObject.name, view.gameObject.name,
            null, null, default(NetworkAuthFlags), true, null);
        netInstantiateArgs.SetupNetworkView(view);
        viewData.ViewID = view.viewID;
        viewData.NetworkView = view;
        viewData.ManuallyManaged = true;

        _viewData[view.viewID] = viewData;

        SetObjectGroup(view, group);
    }

    /// <summary>
    /// Client counterpart of SetupManualView; it only maps the given ID to the view and assigns no
    /// group.
    /// </summary>
    public void SetupManualViewClient(NetworkView view, NetworkViewID viewId)
    {
        NetworkViewData viewData = Singleton<ClassInstancePool>.Instance.GetNewInstance<NetworkViewData>();
        viewData.BufferedRPCs.Clear();
        view.prefabRoot = view.gameObject;
        viewData.ViewID = viewId;
        viewData.NetworkView = view;
        viewData.ManuallyManaged = true;

        _viewData[viewId] = viewData;
    }

    /// <summary>
    /// Undoes SetupManualView or SetupManualViewClient; when the ID is unknown, it logs the object
    /// name and changes nothing.
    /// </summary>
    public void RemoveManualView(NetworkViewID view, GameObject fullObject)
    {
        NetworkViewData viewData;
        if (!_viewData.TryGetValue(view, out viewData))
        {
            Debug.Log("Failed to remove manual view " + fullObject.gameObject.name);
            return;
        }

        viewData.NetworkView.SetUnassignedViewID();
        // GetNetworkGroup creates an empty group if none exists under this ID, so the Remove below
        // cannot throw.
        var group = GetNetworkGroup(viewData.GroupId);
        group.Views.Remove(viewData);
        _viewData.Remove(view);
        
        viewData.Reset();
        Singleton<ClassInstancePool>.Instance.ReleaseInstanceExplicit(viewData);
    }

    /// <summary>
    /// Writes the creation payload in the order INS and OINS take their parameters: view ID, prefab
    /// ID, position, rotation, initial data. The destroy payload holds only the view ID, matching
    /// DES. The initial values are also stored on the data, because AddPlayerToGroup writes them
    /// into BINS batches.
    /// </summary>
    public void SetupInstanceRPCs(NetworkViewData data, ushort prefabId, Vector3 position, Quaternion rotation, int initialData, bool writeOwner)
    {
        data.ManuallyManaged = false;
        var streamCreation = this.BitStreamPool.GetStream(true, 3);
        data.InitialPosition = position;
        data.InitialRotation = rotation;
        data.InitialData = initialData;
        data.PrefabId = prefabId;
        streamCreation.Stream.WriteNetworkViewID(data.ViewID);
        streamCreation.Stream.WriteUInt16(prefabId);
        streamCreation.Stream.WriteVector3(position);
        streamCreation.Stream.WriteQuaternion(rotation);
        streamCreation.Stream.WriteInt32(initialData);
        
        data.CreationRPC = new BufferedRPCConfig()
        {
            IsReliable = true,
            RPCName = "INS",
            Stream = streamCreation
        };

        // The OINS config shares the INS stream, so both RPCs carry identical bytes.
        if (writeOwner)
        {
            data.OwnerCreationRPC = new BufferedRPCConfig
            {
                IsReliable = true,
                RPCName = "OINS",
                Stream = streamCreation
            };
        }
        
        var streamDestroy = this.BitStreamPool.GetStream(true, 4);
        streamDestroy.Stream.WriteNetworkViewID(data.ViewID);
        
        data.DestructionRPC = new BufferedRPCConfig()
        {
            IsReliable = true,
            RPCName = "DES",
            Stream = streamDestroy
        }; 
    }

    /// <summary>
    /// Moves a registered view to another group and sends messages only for the difference in
    /// viewers. Returns at once when the group is unchanged.
    /// </summary>
    public void SetObjectGroup(NetworkView view, int groupId)
    {
        NetworkViewData viewData = _viewData[view.viewID];
        if (viewData.GroupId == groupId)
            return;
        
        // Collects every player that currently has the view spawned; entries left over at the end
        // have lost sight of it.
        List<NetworkPlayer> tempKeepAlivePlayers = _tempPlayerList;
        tempKeepAlivePlayers.Clear();
        
        if (viewData.GroupId != -1)
        {
            NetworkGroupData oldGroup = GetNetworkGroup(viewData.GroupId);
            // Full subscribers of the old group always already have the object.
            for (int i = 0; i < oldGroup.SubscribedPlayers.Count; i++)
            {
                tempKeepAlivePlayers.Add(oldGroup.SubscribedPlayers[i]);
            }
            
            for (int i = 0; i < oldGroup.PartiallySubscribedPlayers.Count; i++)
            {
                NetworkPlayer player = oldGroup.PartiallySubscribedPlayers[i];
                
                // RemoveDeferredSpawn can empty the player's deferred set and call
                // UpgradePlayerSubscription, which removes the player from this same list. The
                // count comparison detects that shift and steps i back, so the next player is not
                // skipped.
                var count = oldGroup.PartiallySubscribedPlayers.Count;
                if (!RemoveDeferredSpawn(player, viewData)) // Player is not in defer queue, thus is fully subscribed to instance
                {
                    tempKeepAlivePlayers.Add(player);
                }
                else if (count != oldGroup.PartiallySubscribedPlayers.Count)
                    i--;
            }
            // The view leaves the old group's list whatever happened to its viewers above.
            oldGroup.Views.Remove(viewData);
        }

        NetworkGroupData newGroup = GetNetworkGroup(groupId);
        var subscribedPlayers = newGroup.SubscribedPlayers;

        // Example: old viewers A and B, new group B and C. B is dropped from the keep list with no
        // message, C gets a spawn, and A, left over, gets a destroy in the final loop.
        for (int i = 0; i < subscribedPlayers.Count; i++)
        {
            NetworkPlayer player = subscribedPlayers[i];
            if (!tempKeepAlivePlayers.Contains(player))
            {
                // The owner got its copy through OINS and is never spawned or destroyed through
                // groups.
                if (viewData.NetworkView.owner == player)
                    continue;
                
                SpawnOnClient(viewData, player);
            }
            else
            {
                // Already spawned
                tempKeepAlivePlayers.Remove(player);
            }
        }
        
        // Partial subscribers of the new group also get an immediate spawn rather than a queued
        // one.
        subscribedPlayers = newGroup.PartiallySubscribedPlayers;
        
        for (int i = 0; i < subscribedPlayers.Count; i++)
        {
            NetworkPlayer player = subscribedPlayers[i];
            if (!tempKeepAlivePlayers.Contains(player))
            {
               if (viewData.NetworkView.owner == player)
                    continue;
                
                SpawnOnClient(viewData, player);
            }
            else
            {
                // Already spawned
                tempKeepAlivePlayers.Remove(player);
            }
        }

        // Players still in the list were in the old group but not in the new one.
        for (int i = 0; i < tempKeepAlivePlayers.Count; i++)
        {
            NetworkPlayer oldPlayer = tempKeepAlivePlayers[i];
            
            if (viewData.NetworkView.owner == oldPlayer)
                continue;
            
            DestroyOnClient(viewData, oldPlayer);
        }
        
        // Group data is updated last, after the old group's subscriber lists have been read.
        newGroup.Views.Add(viewData);
        viewData.GroupId = groupId;
    }

    /// <summary>
    /// Client handler for the creation payload built in SetupInstanceRPCs; it builds the Proxy
    /// prefab with the server as owner. Unknown prefab IDs are ignored.
    /// </summary>
    [RPC]
    public void INS(NetworkViewID viewId, ushort prefabId, Vector3 position, Quaternion rotation, int initialData, NetworkMessageInfo info)
    {
        if (Network.isServer)
            return;
        
        NetworkInstantiateConfigInternal prefabInternal = Singleton<NetworkObjectPool>.Instance.GetPrefabConfig(prefabId);
        if (prefabInternal == null)
        {
            return;
        }
        
        InstantiateClient(viewId, prefabInternal.Proxy, NetworkPlayer.server, position, rotation, initialData, info);
    }

    /// <summary>
    /// Same payload as INS, but builds the Owner prefab and makes the local player its owner.
    /// </summary>
    [RPC]
    public void OINS(NetworkViewID viewId, ushort prefabId, Vector3 position, Quaternion rotation,
        int initialData, NetworkMessageInfo info)
    {
        if (Network.isServer)
            return;

        NetworkInstantiateConfigInternal prefabInternal = Singleton<NetworkObjectPool>.Instance.GetPrefabConfig(prefabId);
        if (prefabInternal == null)
        {
            return;
        }
        
        InstantiateClient(viewId, prefabInternal.Owner, Network.player, position, rotation, initialData, info);
    }

    /// <summary>
    /// Shared by INS, OINS and BINS. Registers the new instance under the given ID, replacing any
    /// entry already there after logging it.
    /// </summary>
    private void InstantiateClient(NetworkViewID viewId, PooledNetworkObjectConfig prefabPool, NetworkPlayer owner, Vector3 position,
        Quaternion rotation, int initialData, NetworkMessageInfo info)
    {
        // Could be an object that was buffered into a group while being spawned, and the instance being destroyed before being spawned
        if (_deferredDestroyBuffer.Remove(viewId.subID))
            DES(viewId); // Cleanup view
        
        if (_viewData.ContainsKey(viewId))
            Debug.LogError("Network view already in map, overriding. Old: " + _viewData[viewId].NetworkView.gameObject.name + " new " + prefabPool.Prefab.name);
        
        // Pooled data is cleared; GroupId -1 because clients do not track groups for spawned
        // objects.
        NetworkViewData data = Singleton<ClassInstancePool>.Instance.GetNewInstance<NetworkViewData>();
        data.BufferedRPCs.Clear();
        data.ViewID = viewId;
        data.GroupId = -1;
        data.NetworkView = LocalInstantiate(prefabPool, owner, viewId, position, rotation, initialData);
        _viewData[data.ViewID] = data;
        
        data.NetworkView.SendMessage("OnNetInstantiate", SendMessageOptions.DontRequireReceiver);
    }

    #region Destroy

    /// <summary>
    /// Server only. Sends destroys to every player of the view's group and to a client owner, then
    /// frees the ID, the instance and the pooled data. Unknown views are ignored.
    /// </summary>
    public void NetDestroy(NetworkView view)
    {
        if (Network.isClient)
        {
            Debug.LogError("Must destroy objects from the server");
            return;
        }

        NetworkViewData data;
        if (!_viewData.TryGetValue(view.viewID, out data))
        {
            return;
        }

        // Removes the view from its group before messages go out. DestroyOnClient only drops a
        // still-queued spawn and skips disconnected players.
        var group = GetNetworkGroup(data.GroupId);
        group.Views.Remove(data);
        
        List<NetworkPlayer> players = group.SubscribedPlayers;
        
        for (int i = 0; i < players.Count; i++)
        {
            NetworkPlayer player = players[i];
            if (data.NetworkView.owner == player)
                continue;
            
            this.DestroyOnClient(data, player);
        }
        
        players = group.PartiallySubscribedPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            NetworkPlayer player = players[i];
            if (data.NetworkView.owner == player)
                continue;
            
            this.DestroyOnClient(data, player);
        }

        
        // A client-owned view is never in its owner's group spawns, so the owner is told
        // separately.
        if (!view.isMine)
        {
            this.DestroyOnClient(data, view.owner);
            
            _ownedViews.Remove(data);
        }
        
        _viewData.Remove(view.viewID);
        // ReturnViewId queues the ID behind any IDs already waiting, so it is not handed out again
        // right away.
        ReturnViewId(data.ViewID);
        
        DestroyInternal(view);

        // Reset before release, as in Reset, so the pooled instance carries no view or RPCs.
        data.Reset();
        Singleton<ClassInstancePool>.Instance.ReleaseInstanceExplicit(data);
    }

    /// <summary>
    /// Client handler. Removes the view from the registry, returns the instance to
    /// NetworkObjectPool and releases its data; it logs unknown IDs. ProcessDeferred,
    /// InstantiateClient and DestroyAll also call it directly.
    /// </summary>
    [RPC]
    public void DES(NetworkViewID viewId)
    {
        if (Network.isServer)
            return;
        
        NetworkViewData data;

        if (!_viewData.TryGetValue(viewId, out data))
        {
            Debug.LogError("Got destroy message but no view found " + viewId.subID);
            return;
        }

        _viewData.Remove(viewId);
        DestroyInternal(data.NetworkView);
        Singleton<ClassInstancePool>.Instance.ReleaseInstance(data); 
    }

    private void DestroyInternal(NetworkView view)
    {
        Singleton<NetworkObjectPool>.Instance.DestroyInstance(view);
    }

    #endregion

    #region PlayerManagement

    /// <summary>
    /// Subscribes a connected player to a group, unless they are already a full or partial
    /// subscriber. Instant-spawn objects are sent now in one BINS batch and their buffered RPCs
    /// replayed. All other objects go into the player's deferred set, and the player becomes a
    /// partial subscriber until that set empties.
    /// </summary>
    public void AddPlayerToGroup(NetworkPlayer player, int groupId)
    {
        if (!player.isConnected)
            return;
        
        NetworkGroupData group = GetNetworkGroup(groupId);
        if (group.SubscribedPlayers.Contains(player) || group.PartiallySubscribedPlayers.Contains(player))
            return;
        
        //Send objects and their state this client does not own 
        List<NetworkViewData> views = group.Views;
        BitStreamPooled toSpawn = BitStreamPool.GetFrameLease();
        
        // Counts exactly the views the two writing loops below select: not owned by this player,
        // not manual, and instant-spawn. The header therefore matches the number of records.
        int instantObjectCount = 0;
        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData viewData = views[i];
            if (viewData.NetworkView.owner == player 
                || viewData.ManuallyManaged 
                || !viewData.RequiresInstantSpawn)
                continue;
            instantObjectCount++;
        }
        
        // The count goes out as Int16, so it holds at most 32767 objects.
        toSpawn.Stream.WriteInt16((short)instantObjectCount);
        
        //Server objects
        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData viewData = views[i];
            
            if (!viewData.NetworkView.owner.isServer
                || viewData.ManuallyManaged
                || !viewData.RequiresInstantSpawn)
                continue;
            
            toSpawn.Stream.WriteInt32(viewData.ViewID.subID);
            toSpawn.Stream.WriteUInt16(viewData.PrefabId);
            toSpawn.Stream.WriteVector3(viewData.InitialPosition);
            toSpawn.Stream.WriteQuaternion(viewData.InitialRotation);
            toSpawn.Stream.WriteInt32(viewData.InitialData);
        }
        
        // Client objects
        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData viewData = views[i];
            if (viewData.NetworkView.owner.isServer
                || viewData.ManuallyManaged
                || !viewData.RequiresInstantSpawn)
                continue;
            
            if(viewData.NetworkView.owner == player)
                continue;
            
            toSpawn.Stream.WriteInt32(viewData.ViewID.subID);
            toSpawn.Stream.WriteUInt16(viewData.PrefabId);
            toSpawn.Stream.WriteVector3(viewData.InitialPosition);
            toSpawn.Stream.WriteQuaternion(viewData.InitialRotation);
            toSpawn.Stream.WriteInt32(viewData.InitialData);
        }
           
        // The batch RPC is sent before the buffered RPC replay below.
        networkView.RPC("BINS", player, toSpawn.ArgsBuffer); 

        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData viewData = views[i];
            if(viewData.NetworkView.owner == player 
               || viewData.ManuallyManaged
               || !viewData.RequiresInstantSpawn)
                continue;

            for (int j = 0; j < viewData.BufferedRPCs.Count; j++)
            {
                BufferedRPCConfig config = viewData.BufferedRPCs[j];
                try
                {
                    viewData.NetworkView.RPC(config.RPCName, player, config.Stream.ArgsBuffer);
                }
                catch (ArgumentOutOfRangeException e)
                {
                    Debug.LogError("View in viewData is out of range for some reason, viewId: " + viewData.ViewID.subID + "  -  " + viewData.NetworkView.viewID.subID + " groupid " + viewData.GroupId);
                    Debug.LogError("Was spawning " + viewData.NetworkView.gameObject.name);
                }
            }
        }
        
        // Read by indexer, so InitPlayer must have run for this player.
        HashSet<NetworkViewData> toDelaySpawn = _playerDeferredSpawns[player];
        bool added = false;
        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData data = views[i];
            if(data.NetworkView.owner == player 
               || data.ManuallyManaged
               || data.RequiresInstantSpawn)
                continue;
            
            toDelaySpawn.Add(data);
            added = true;
        }
        
        // Only non-instant objects make a subscription partial; a group with none subscribes the
        // player fully at once.
        if(added)
        {
            _partialSubscriptions[player].Add(groupId);
            group.PartiallySubscribedPlayers.Add(player);
        }
        else
            group.SubscribedPlayers.Add(player);

        _playerGroupSubscriptions[player].Add(groupId);
    }

    /// <summary>
    /// Client handler for AddPlayerToGroup's batch. Every ID from AllocateNetworkViewId carries
    /// NetworkPlayer.server, so each ID is rebuilt from its subID alone. Every record, client-owned
    /// ones included, is spawned as a Proxy; unknown prefab IDs are skipped.
    /// </summary>
    [uLink.RPC]
    public void BINS(BitStream stream, NetworkMessageInfo info)
    {
        if (Network.isServer)
            return;

        short size = stream.ReadInt16();
        
        for (int i = 0; i < size; i++)
        {
            var id = new NetworkViewID(stream.ReadInt32(),NetworkPlayer.server);
            ushort prefabId = stream.ReadUInt16();
            Vector3 pos = stream.ReadVector3();
            Quaternion rot = stream.ReadQuaternion();
            int initialData = stream.ReadInt32();
            
            NetworkInstantiateConfigInternal prefabInternal = Singleton<NetworkObjectPool>.Instance.GetPrefabConfig(prefabId);
            if (prefabInternal == null)
            {
                continue;
            }
            
            InstantiateClient(id, prefabInternal.Proxy, NetworkPlayer.server, pos, rot, initialData, info);
        }
    }
    
    /// <summary>
    /// Unsubscribes a player from a group. Objects the client actually received are listed in one
    /// BDES message. Still-queued spawns are dropped instead of being destroyed. Does nothing if
    /// the player is not in the group.
    /// </summary>
    public void RemovePlayerFromGroup(NetworkPlayer player, int groupId)
    {
        NetworkGroupData group = GetNetworkGroup(groupId);
        if (!group.SubscribedPlayers.Contains(player) && !group.PartiallySubscribedPlayers.Contains(player))
            return;

        List<NetworkViewData> views = group.Views;
        BitStreamPooled toDestroy = BitStreamPool.GetFrameLease();

        int count = 0;
        // Counts views that reached the client: not owned by the player, not manual, and not still
        // queued for them.
        HashSet<NetworkViewData> deferred = _playerDeferredSpawns[player];
        for (int i = 0; i < views.Count; i++)
        {
            NetworkViewData viewData = views[i];
            if (viewData.NetworkView.owner == player)
                continue;
            
            if (viewData.ManuallyManaged)
                continue;
            if (deferred.Contains(viewData))
                continue;
            
            count++;
        }

        
        // A disconnected player gets no message, but the player is still removed from the group
        // lists below.
        if(player.isConnected)
        {
            toDestroy.Stream.WriteInt16((short)count);
            
            for (int i = 0; i < views.Count; i++)
            {
                NetworkViewData viewData = views[i];
                if (viewData.NetworkView.owner == player)
                    continue;
            
                if (viewData.ManuallyManaged)
                    continue;
                
                // Uses the same rule as the count, and also removes the queued entry, so the IDs
                // written match the count. Emptying the set can upgrade the player in every
                // partial group, this one included.
                if (RemoveDeferredSpawn(player, viewData))
                    continue;
               
               toDestroy.Stream.WriteInt32(views[i].ViewID.subID);
            }
            
            networkView.RPC("BDES", player, toDestroy.ArgsBuffer); 
        }
        
        // The player is removed from both lists and all bookkeeping, since
        // UpgradePlayerSubscription may already have moved them from partial to full.
        group.SubscribedPlayers.Remove(player);
        if (group.PartiallySubscribedPlayers.Remove(player))
        {
            _partialSubscriptions[player].Remove(groupId); 
        }
        _partialSubscriptions[player].Remove(groupId);
        _playerGroupSubscriptions[player].Remove(groupId);
    }

    /// <summary>
    /// Client handler; it only queues the subIDs, and ProcessDeferred destroys them one per
    /// 0.1-second step.
    /// </summary>
    [uLink.RPC]
    public void BDES(BitStream stream, NetworkMessageInfo info)
    {
        if (Network.isServer)
            return;

        short count = stream.ReadInt16();
        for (int i = 0; i < count; i++)
        {
            int viewId = stream.ReadInt32();
            _deferredDestroyBuffer.Add(viewId);
        }
    }

    /// <summary>
    /// Sends the creation RPC and then every buffered RPC in registration order. A disconnected
    /// player instead triggers the full player teardown, which removes their entries from the
    /// per-player maps.
    /// </summary>
    private void SpawnOnClient(NetworkViewData data, NetworkPlayer player)
    {
        if (data.ManuallyManaged)
            return;
        
        if (!player.isConnected)
        {
            Debug.Log("Trying to spawn object on disconnected player: " + data.NetworkView.gameObject.name + " " + data.GroupId);

            BeginDestroyPlayerObjects(player);
            FinalDestroyPlayerObjects(player);
            return;
        }
        
        
        // RPCC is given the prebuilt INS config from SetupInstanceRPCs.
        RPCC(data.CreationRPC, player);
       
        for (int i = 0; i < data.BufferedRPCs.Count; i++)
        {
            BufferedRPCConfig config = data.BufferedRPCs[i];
            try
            {
                data.NetworkView.RPC(config.RPCName, player, config.Stream.ArgsBuffer);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Debug.LogError("View in viewData is out of range for some reason, viewId: " + data.ViewID.subID + "  -  " + data.NetworkView.viewID.subID + " groupid " + data.GroupId);
                Debug.LogError("Was spawning " + data.NetworkView.gameObject.name);
            }
        }
    }

    /// <summary>
    /// Skips manual views and disconnected players. A spawn still in the queue is simply dropped,
    /// because the client never got the object; otherwise DES is sent.
    /// </summary>
    private void DestroyOnClient(NetworkViewData data, NetworkPlayer player)
    {
        if (data.ManuallyManaged)
            return;
        
        if (!player.isConnected)
            return;
        
        if (RemoveDeferredSpawn(player, data))
            return;
        
        RPCC(data.DestructionRPC, player);
    }

    /// <summary>
    /// Returns true when the view was still queued for the player. When that empties the queue, the
    /// player is upgraded to full in all their partial groups. Needs the player's InitPlayer entry.
    /// </summary>
    private bool RemoveDeferredSpawn(NetworkPlayer player, NetworkViewData data)
    {
        HashSet<NetworkViewData> spawns = _playerDeferredSpawns[player];
        if (spawns.Remove(data))
        {
            if (spawns.Count == 0) // This was the last deferred spawn, give the player a full subscription
                UpgradePlayerSubscription(player);
            
            return true;
        }
        return false;
    }
    
    #endregion

    #region Helpers
    /// <summary>
    /// Returns the group for an ID, creating and registering an empty pooled one on first use. Any
    /// ID, -1 included, gets a group this way.
    /// </summary>
    private NetworkGroupData GetNetworkGroup(int groupId)
    {
        NetworkGroupData group;
        if (!_networkGroups.TryGetValue(groupId, out group))
        {
            group = Singleton<ClassInstancePool>.Instance.GetNewInstance<NetworkGroupData>();
            group.SubscribedPlayers.Clear();
            group.PartiallySubscribedPlayers.Clear();
            group.Views.Clear();
            group.GroupId = groupId;
            _networkGroups[groupId] = group;
        }

        return group;
    }

    private readonly List<NetworkPlayer> _tempPlayerList; 
    
    /// <summary>
    /// Creates the local instance from the pool. The initial data is also written into the
    /// instantiate args' stream, so the created object receives it there.
    /// </summary>
    NetworkView LocalInstantiate(PooledNetworkObjectConfig config, NetworkPlayer owner, NetworkViewID view, Vector3 position, Quaternion rotation, int initialData)
    {
        string toCreatePrefab = config.Prefab.name;
        var streamCreation = this.BitStreamPool.GetStream(true, 5);
        streamCreation.Stream.WriteInt32(initialData);
        var netInstantiateArgs = new NetworkInstantiateArgs(position, rotation, view, owner, default(NetworkGroup), toCreatePrefab, toCreatePrefab, toCreatePrefab, null, null, default(NetworkAuthFlags), false, streamCreation.Stream);

        return Singleton<NetworkObjectPool>.Instance.CreateInstance(config, netInstantiateArgs);
    }

    #endregion

    private int _lastNetworkTick;
    private readonly List<NetworkEntityManagerBase> _tickedEntities = new List<NetworkEntityManagerBase>();

    /// <summary>
    /// Runs one NetworkUpdate for every tracked entity manager per unit of scene time that has
    /// passed since the last call.
    /// </summary>
    public void Update()
    {
        BitStreamPool.EndFrame();
        // 20 Hz network tick of the entity managers (one NetworkUpdate per scene tick; a clock jump restarts the count)
        int now = GameManager.GetSceneTime();
        // Example: last tick 100 and now 103 gives three rounds. Now 150, or any time earlier than
        // 100, resets the last tick to now-1 and gives one round.
        if (now < _lastNetworkTick || now - _lastNetworkTick > 20)
            _lastNetworkTick = now - 1;
        for (; _lastNetworkTick < now; _lastNetworkTick++)
        {
            // Each round first copies the tracked managers into a list, so the enumeration is
            // finished before any NetworkUpdate runs.
            _tickedEntities.Clear();
            var entities = RefTrackedBehavior<NetworkEntityManagerBase>.GetEnumerator();
            while (entities.MoveNext())
                _tickedEntities.Add(entities.Current.Value);
            for (int i = 0; i < _tickedEntities.Count; i++)
            {
                if (_tickedEntities[i] != null)
                    _tickedEntities[i].NetworkUpdate(0.05);
            }
        }
    }

    /// <summary>
    /// The deferred set covers all groups, so when it empties the player moves from partial to full
    /// in every group recorded for them, and the record is cleared. Each recorded group must exist
    /// in _networkGroups.
    /// </summary>
    private void UpgradePlayerSubscription(NetworkPlayer player)
    {
        var partialGroups = _partialSubscriptions[player];
        
        for (int i = 0; i < partialGroups.Count; i++)
        {
            var groupId = partialGroups[i];
            
            var group = _networkGroups[groupId];
            if (!group.PartiallySubscribedPlayers.Remove(player))
            {
                Debug.LogError("Player wasn't partially subscribed like expected");
                Debug.LogError("Subscription of fully subscribed = " + group.SubscribedPlayers.Contains(player));
            }
            group.SubscribedPlayers.Add(player);
        }
        
        partialGroups.Clear();
    }

    /// <summary>
    /// Server-owned shortcut for the main NetInstantiate.
    /// </summary>
    public GameObject NetInstantiate(string prefabName, Vector3 position, Quaternion rotation, int initialData)
    {
        return NetInstantiate(NetworkPlayer.server, prefabName, position, rotation, initialData);
    }
    #region Admin

    /// <summary>
    /// Asks the server to spawn a prefab 4 units along the focused player's look direction.
    /// </summary>
    public void SpawnPrefabClient(string prefabName)
    {
        WorldItemInteractClient player = GameManager.Instance.FocusedPlayer.GetComponent<WorldItemInteractClient>();
        
        var wantedPosition = player.transform.position + player.LookDirection * 4;
        
        this.RPC("SpawnPrefabServer", RPCMode.Server, prefabName, wantedPosition);

    }
    
    /// <summary>
    /// Spawns only for senders whose session is marked admin; the scene time is passed as initial
    /// data.
    /// </summary>
    [RPC]
    public void SpawnPrefabServer(string prefabName, Vector3 position, NetworkMessageInfo info)
    {
        var player = GameManager.Instance.GetSession(info.sender);
        
        if (!player.IsAdmin)
            return;
        
        GameObject instantiated = HNetworkManager.Instance.NetInstantiate(prefabName, position, Quaternion.identity, GameManager.GetSceneTime());

        if (instantiated == null)
        {
            Debug.LogError("Failed to instantiate prefab " + prefabName);
            return;
        }

        // The position is set again on the Rigidbody when there is one, otherwise on the
        // transform.
        Rigidbody rb = instantiated.GetComponent<Rigidbody>();
        
        if (rb != null)
        {
            rb.position = position;
        }
        else
        {
            instantiated.transform.position = position;
        }
    }

	#endregion

    #region Classes client

    /// <summary>
    /// Returns the view's group and its instant-spawn flag, or null and false when the view is
    /// unknown. The group is created if missing.
    /// </summary>
    public NetworkGroupData GetNetworkGroupData(NetworkView view, out bool isInstantSpawn)
    {
        NetworkViewData viewData;
        if (!_viewData.TryGetValue(view.viewID, out viewData))
        {
            Debug.Log("Error getting group of object " + view.viewID.subID);
            isInstantSpawn = false;
            return null;
        }

        NetworkGroupData group = GetNetworkGroup(viewData.GroupId);
        isInstantSpawn = viewData.RequiresInstantSpawn;
        return group;
    }
    
    /// <summary>
    /// Stores an RPC to replay to every later viewer, through SpawnOnClient and AddPlayerToGroup.
    /// The stream gets an extra reference only when the view is found; RemoveRPCsByName and
    /// RemoveAllRPCs drop it.
    /// </summary>
    public void RegisterBufferedRPC(NetworkView view, string rpcName, bool isReliable, BitStreamPooled stream)
    {
        var rpcConfig = new BufferedRPCConfig
        {
            RPCName = rpcName,
            IsReliable = isReliable,
            Stream = stream
        };
        
        NetworkViewData viewData;
        if (!_viewData.TryGetValue(view.viewID, out viewData))
        {
            Debug.Log("Error getting group of object for buffered RPC");
            return;
        }

        stream.AddReference();
        viewData.BufferedRPCs.Add(rpcConfig);
    }
    #endregion
    
    /// <summary>
    /// Falls back to group 2 and logs an error when the view is unknown.
    /// </summary>
    public int GetObjectGroup(NetworkView view)
    {
        NetworkViewData viewData;
        _viewData.TryGetValue(view.viewID, out viewData);
        
        if (viewData == null) //No object data found, it must be added to the default group. (Late rpc that creates the object)
        {
            Debug.LogError("No view data found");
            return 2;
        }

        return viewData.GroupId;
    }
    //Player management

    public void InitPlayer(NetworkPlayer player)
    {
        // A repeat InitPlayer tears down the old state first. This also removes the
        // _partialSubscriptions entry, so the Add below does not throw on a duplicate key.
        if (_playerGroupSubscriptions.ContainsKey(player))
        {
            Debug.Log("Initialising player but it already exists ");
            BeginDestroyPlayerObjects(player);
            FinalDestroyPlayerObjects(player);
        }

        // All three per-player containers are created before any AddPlayerToGroup call, which
        // reads them by indexer.
        List<int> playerSubscriptions = Singleton<ClassInstancePool>.Instance.GetNewInstance<List<int>>();
        playerSubscriptions.Clear();
        
        _playerGroupSubscriptions[player] = playerSubscriptions;

        HashSet<NetworkViewData> deferredSpawns = Singleton<ClassInstancePool>.Instance.GetNewInstance<HashSet<NetworkViewData>>();
        deferredSpawns.Clear();
        
        _playerDeferredSpawns[player] = deferredSpawns;
        
        List<int> partials = Singleton<ClassInstancePool>.Instance.GetNewInstance<List<int>>();
        partials.Clear();
        _partialSubscriptions.Add(player, partials);
        
        // Every player starts in groups 0 and 2.
        AddPlayerToGroup(player, 0);
        AddPlayerToGroup(player, 2);
    }

    /// <summary>
    /// First half of player teardown: leaves every group, then releases the player's pooled
    /// containers. It does not touch objects the player owns; FinalDestroyPlayerObjects does that.
    /// </summary>
    public void BeginDestroyPlayerObjects(NetworkPlayer player)
    {
        List<int> playerSubscriptions;

        if (!_playerGroupSubscriptions.TryGetValue(player, out playerSubscriptions))
        {
            return;
        }

        // i-- then i++ keeps i at 0. Each RemovePlayerFromGroup removes that group ID from this
        // list, so the loop keeps taking the first entry until the list is empty.
        for (int i = 0; i < playerSubscriptions.Count; i--, i++)
        {
            RemovePlayerFromGroup(player, playerSubscriptions[i]);
        }
        
        playerSubscriptions.Clear();
        _playerDeferredSpawns[player].Clear();
        
        Singleton<ClassInstancePool>.Instance.ReleaseInstance(_playerDeferredSpawns[player]);
        _playerDeferredSpawns.Remove(player); 
        Singleton<ClassInstancePool>.Instance.ReleaseInstance(_partialSubscriptions[player]);
        _partialSubscriptions.Remove(player);
        Singleton<ClassInstancePool>.Instance.ReleaseInstance(playerSubscriptions);
        _playerGroupSubscriptions.Remove(player);
        
    }

    /// <summary>
    /// Second half of teardown: NetDestroy on every view this player owns. NetDestroy removes the
    /// entry from _ownedViews, so i is stepped back to revisit the shifted slot.
    /// </summary>
    public void FinalDestroyPlayerObjects(NetworkPlayer player)
    {
        for (int i = 0; i < _ownedViews.Count; i++)
        {
            if (player == _ownedViews[i].NetworkView.owner)
            {
                NetDestroy(_ownedViews[i].NetworkView);
                i--;
            }
        }
    }

    /// <summary>
    /// Drops every buffered RPC with this name. A stream returns to the pool only when no other
    /// buffered entry still references it. Unknown views are ignored.
    /// </summary>
    public void RemoveRPCsByName(NetworkView view, string rpcName)
    {
        NetworkViewData viewData;
        if (!_viewData.TryGetValue(view.viewID, out viewData))
        {
            return;
        } 
        
        for (int i = 0; i < viewData.BufferedRPCs.Count; i++)
        {
            BufferedRPCConfig config = viewData.BufferedRPCs[i];
            if (config.RPCName == rpcName)
            {
                config.Stream.RemoveReference();
                if (!config.Stream.HasReference())
                    BitStreamPool.Release(config.Stream);
                config.Stream = null;
                viewData.BufferedRPCs.RemoveAt(i);
                // Step back after RemoveAt so the entry that shifted into slot i is checked.
                i--;
            }
        }
    }
    
    /// <summary>
    /// Same release rule as RemoveRPCsByName, for every entry; the view must be registered, since
    /// it is read by indexer.
    /// </summary>
    public void RemoveAllRPCs(NetworkView view)
    {
        NetworkViewData viewData = _viewData[view.viewID];
        for (int i = 0; i < viewData.BufferedRPCs.Count; i++)
        {
            BufferedRPCConfig config = viewData.BufferedRPCs[i];
            config.Stream.RemoveReference();
            if (!config.Stream.HasReference())
                BitStreamPool.Release(config.Stream);
            config.Stream = null;
        }
        
        viewData.BufferedRPCs.Clear();
    }

    public void DestroyAll()
    {
        // A snapshot is taken because NetDestroy and DES remove entries from _viewData during the
        // loops.
        List<NetworkViewData> destroying = _viewData.Values.ToList();
        
        if (Network.isServer)
        {
            for (int i = 0; i < destroying.Count; i++)
            {
                if (destroying[i].ManuallyManaged)
                    continue;
                
                // Clearing the group's full subscribers means NetDestroy sends them no DES;
                // partial subscribers and client owners are still handled inside NetDestroy.
                GetNetworkGroup(destroying[i].GroupId).SubscribedPlayers.Clear();
                NetDestroy(destroying[i].NetworkView);
            }
        }
        else
        {
            for (int i = 0; i < destroying.Count; i++)
            {
                NetworkViewData data = destroying[i];
                // Skips missing or inactive instances and manual views, and destroys the rest
                // locally.
                if (data.NetworkView == null || !data.NetworkView.gameObject.activeInHierarchy || data.ManuallyManaged)
                    continue;
                
                DES(data.ViewID);
            }
        }
    }
    
    /// <summary>
    /// Takes the oldest queued ID if any; otherwise advances the counter, for example 10 to 11.
    /// Every ID is created with NetworkPlayer.server.
    /// </summary>
    public NetworkViewID AllocateNetworkViewId()
    {
        var newViewId = _recycledViews.Count == 0 ? new NetworkViewID(_nextViewId+=1, NetworkPlayer.server) : _recycledViews.Dequeue();
        return newViewId;
    }
    
    /// <summary>
    /// When the queue is empty, 50 fresh IDs are queued first. For example, with the counter at 20,
    /// IDs 21 to 70 are queued before the returned one, so the returned ID is reused only after
    /// those.
    /// </summary>
    public void ReturnViewId(NetworkViewID networkViewID)
    {
        if (_recycledViews.Count == 0)
        {
            for (int i = 0; i < 50; i++)
            {
                var newView = new NetworkViewID(++_nextViewId, NetworkPlayer.server);
                _recycledViews.Enqueue(newView);
            }
        }
        _recycledViews.Enqueue(networkViewID);
    }
    /// <summary>
    /// Returns null for IDs not in the registry.
    /// </summary>
    public NetworkView FindView(NetworkViewID viewId)
    {
        NetworkViewData data;
        if (!_viewData.TryGetValue(viewId, out data))
            return null;
        
        return data.NetworkView;
    }

    /// <summary>
    /// Deferred work loop started by Reset. Every 0.1 seconds it destroys at most one queued client
    /// destroy, then sends at most one queued spawn per player.
    /// </summary>
    public IEnumerator ProcessDeferred()
    {
        var waiter = new WaitForSeconds(0.1f);
        while (true)
        {
           try
           {
               // Client side: destroys one BDES entry per step.
               if (_deferredDestroyBuffer.Count > 0)
               {
                   var enumerator = _deferredDestroyBuffer.GetEnumerator();
                   enumerator.MoveNext();
                   _deferredDestroyBuffer.Remove(enumerator.Current);
                   DES(new NetworkViewID(enumerator.Current, NetworkPlayer.server));
               }
               
               var deferredSpawns = _playerDeferredSpawns.GetEnumerator();
               int spawnCount = 0;
               while (deferredSpawns.MoveNext())
               {
                   NetworkPlayer player = deferredSpawns.Current.Key;
                   HashSet<NetworkViewData> list = deferredSpawns.Current.Value;

                   // Players with nothing queued do not count toward the spawn budget.
                   if (deferredSpawns.Current.Value.Count == 0)
                       continue;
                   
                   var subscriptions = list.GetEnumerator();
                   
                   if (subscriptions.MoveNext() && subscriptions.Current != null)
                   {
                       NetworkViewData toSpawn = subscriptions.Current;

                       if (toSpawn != null)
                       {
                           SpawnOnClient(toSpawn, player);
                           if (!_playerDeferredSpawns.ContainsKey(player))
                               break; // Player data was cleaned up during the spawn attempt
                           
                           spawnCount++;
                           // Removing the sent view from the player's set marks it as spawned,
                           // which DestroyOnClient and RemovePlayerFromGroup rely on; an empty set
                           // upgrades the subscription.
                           list.Remove(toSpawn);
                           if (list.Count == 0)
                           {
                               UpgradePlayerSubscription(player);
                           }
                       }
                   }
                   // The check runs after the increment, so a budget of 2 allows up to 3 spawns in
                   // a step.
                   if (spawnCount > GameManager.Instance.ServerConfig.DeferredSpawnFrameBudget) 
                       break;
               }
           }
           catch (Exception e)
           {
               Debug.Log("Exception in deferred spawn loop: " + e.Message + " " + e.StackTrace);
               // The exception is logged and rethrown, which ends this loop until Reset starts it
               // again.
               throw;
           }
           yield return waiter;
        }
    }
    
    #region Internal

    /// <summary>
    /// True while a BDES destroy for this view's subID is still waiting on the client.
    /// </summary>
    internal bool HasPendingDestroy(NetworkView view)
    {
        return _deferredDestroyBuffer.Contains(view.viewID.subID);
    }
    #endregion
}
