/*
 * Server side of an ownership stake. It claims an ownership cell, tracks which players may use it
 * and spawn at it, and consumes one item from its storage's first slot every TimePerResource
 * seconds. SlowUpdate drives its lifecycle: once the slot empties it releases the cell, clears all
 * players, disables storage and counts DestroyTimer down to a network destroy. Player RPCs must
 * pass HasAuthority, and every change ends in InvalidateServer, which rebroadcasts one buffered
 * state sync. Serialize and DeSerialize save the players, the name and the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uLink;
using UnityEngine;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using RPCMode = uLink.RPCMode;
using RefTrackedBehavior = RefTrackedBehavior<OwnershipStakeServer>;

public class OwnershipStakeServer : SlowUpdaterRefTracked<OwnershipStakeServer>, IComponentSerializable, ISpawnPoint
{
    public HashSet<PlayerIdentity> AuthorizedPlayers;

    public HashSet<PlayerIdentity> SpawnPlayers;

    public string TerritoryName;

    public static float TimePerResource
    {
        get
        {
            if (Network.isClient)
            {
                Debug.LogError("Accessing TimePerResource but we are client!");
            }
            // Deauth time is split evenly across ResourceMax items; a StakeDeauthTime of 18000 s
            // gives 3600 s per item.
            return GameManager.Instance.ServerConfig.StakeDeauthTime/ResourceMax;
        }
    }


    public static float DestroyTime
    {
        // This is half the per-item time but never less than 300 s; with 3600 s per item it is
        // 1800 s.
        get { return Math.Max(TimePerResource/2, 300f); }
    }


    public const int ResourceMax = 5;

    public float TimeTilNextResource;

    private IUsable _usableBase;

    private Assets.Scripts.Core.IStorable _storage;

    /// <summary>
    /// Derived by RecalculateDeauthTime and not saved.
    /// </summary>
    public float TimeTilDeauth = 0;

    public float DestroyTimer = 0;

    public bool IsDestroying = false;

    public OwnershipStakeServer()
    {
        AuthorizedPlayers = new HashSet<PlayerIdentity>();
        SpawnPlayers = new HashSet<PlayerIdentity>();
    }

    void Awake()
    {
        _usableBase = gameObject.GetComponentByInterface<IUsable>();
        _storage = gameObject.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
        // Any storage invalidation rebroadcasts the stake's state through InvalidateServer.
        _storage.Invalidated += StorageOnInvalidated;
    }

    public override void Start()
    {
        base.Start();
        // A stake placed inside rock is destroyed at startup in builds; in the editor only the
        // warning is logged.
        if(PhysicsHelpers.IsInRock(transform.position, false))
        {
            Debug.LogWarning(string.Format("ownership stake detected in rock!\ndestroying stake @ {0}", transform.position), this);
			if (!Application.isEditor)
            	Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        
        // The Equals test catches a destroyed Unity object, which compares equal to null even
        // though the reference itself is not null.
        if (_storage != null && !_storage.Equals(null))
        {
            _storage.Invalidated -= StorageOnInvalidated;
        }
        
    }

    //
    // When storage is invalidated, we'll invalidate as well
    //
    void StorageOnInvalidated(Assets.Scripts.Core.IStorable sender, EventArgs eventArgs)
    {
        InvalidateServer();
    }

    //
    // Recalculates how long this ownership stake has until it deauthorizes itself
    //
    void RecalculateDeauthTime()
    {
        // With 3 items, 1200 s left on the current one and 3600 s per item, the result is
        // (3-1)*3600+1200 = 8400 s. An empty slot falls back to DestroyTimer.
        ItemInstance instance = _storage.GetSlot(0);
        if (instance == null)
        {
            TimeTilDeauth = DestroyTimer;
            return;
        }

        TimeTilDeauth = (instance.StackSize-1)*TimePerResource + TimeTilNextResource;
    }

    public override float SlowUpdate(float tickSizes)
    {
        RecalculateDeauthTime();
        ItemInstance instance = _storage.GetSlot(0);

        // An empty slot (null or stack size 0) starts destroying; checking IsDestroying makes the
        // cell removal and the broadcast happen only once.
        if ((instance == null || instance.StackSize <= 0))
        {

            if (!IsDestroying)
            {
                IsDestroying = true;

                // The cell is removed only while this stake is still mapped, and its key is
                // recomputed from the current position.
                if (ConstructionManager.Instance.OwnershipCells.ContainsValue(this))
                {
                    ConstructionManager.Instance.OwnershipCells.Remove(ConstructionUtilities.GetOwnershipCell(transform.position));
                }
                InvalidateServer();
            }
        }

        if (IsDestroying)
        {
            DestroyTimer -= tickSizes;
            // Starting from 0, the stake survives DestroyTime more seconds (1800 s with 3600 s per
            // item); the Min caps a larger restored value, so the wait is at most twice
            // DestroyTime.
            DestroyTimer = Math.Min(DestroyTimer, DestroyTime);
            // Repeating these steps on every tick keeps the stake unusable for the whole wait.
            AuthorizedPlayers.Clear();
            SpawnPlayers.Clear();
            _storage.SetEnabled(false);
            if(DestroyTimer < -DestroyTime)
            {
                Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
                return 5f;
            }
            return 0.1f;
        }

        IsDestroying = false;
        DestroyTimer = 0;

        TimeTilNextResource -= tickSizes;
        // Caps a restored or leftover timer at the current per-item time.
        TimeTilNextResource = Math.Min(TimeTilNextResource, TimePerResource);

        if (TimeTilNextResource <= 0)
        {
            // When the timer runs out, one item is consumed and the full interval restarts; the
            // stake's state and the storage are then both invalidated.
            instance.ReduceStackSize(1);
            TimeTilNextResource = TimePerResource;
            InvalidateServer();
            _storage.Invalidate(false);
        }
        return 0.1f;
    }

    protected override void NetworkStart()
    {
        AuthorizedPlayers.Clear();
        SpawnPlayers.Clear();
        TerritoryName = string.Empty;
        // A fresh stake starts with a full ResourceMax-item window until RecalculateDeauthTime
        // replaces it with the value from the actual stack.
        TimeTilNextResource = TimePerResource;
        TimeTilDeauth = TimePerResource*ResourceMax;
        DestroyTimer = 0;

        // Registering overwrites any stake already mapped to this cell.
        ConstructionManager.Instance.OwnershipCells[ConstructionUtilities.GetOwnershipCell(transform.position)] = this;
        IsDestroying = false;
        _storage.SetEnabled(true);
        _storage.Invalidate(false);
        PlayerSpawnManager.Instance.RegisterSpawnPoint(this);
        RecalculateDeauthTime();
        InvalidateServer();
    }




    [uLink.RPC]
    public void SetSpawnServer(bool add, NetworkMessageInfo info)
    {
        // Requests from players without authority, and any request while destroying, are ignored.
        if (!HasAuthority(info.sender) || IsDestroying)
        {
            return;
        }

        GameObject playerEntity = GameManagerUtilities.GetPlayerEntity(info.sender);

        if (playerEntity != null)
        {
            PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);
            if (add)
            {
                //remove all others
                var enumerator = RefTrackedBehavior.GetEnumerator();
                // A player spawns at only one stake: the identity is first removed from every
                // tracked stake, including this one, and each stake it is removed from
                // rebroadcasts.
                while (enumerator.MoveNext())
                {
                    OwnershipStakeServer stake = enumerator.Current.Value;
                    if (stake.SpawnPlayers.Remove(identity))
                    {
                        stake.InvalidateServer();
                    }
                }

                // Authorize may already add the spawn by priority; the explicit Add makes it
                // unconditional, and the HashSet ignores a duplicate.
                Authorize(identity,playerEntity);
                SpawnPlayers.Add(identity);
            } else
            {
                SpawnPlayers.Remove(identity);
            }
            
            // Only the sender gets its own authorized and spawn flags back.
            RPC("SyncTerritoryStatus", info.sender,
                AuthorizedPlayers.Contains(identity),
                SpawnPlayers.Contains(identity));
        }

        InvalidateServer();
    }

    [uLink.RPC]
    public void AuthorizeServer(NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender) || IsDestroying)
        {
            return;
        }

        GameObject playerEntity = GameManagerUtilities.GetPlayerEntity(info.sender);
        
        if (playerEntity != null)
        {
            PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);
            Authorize(identity,playerEntity);
        }
    }

    [uLink.RPC]
    public void DeauthorizeServer(NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender) || IsDestroying)
        {
            return;
        }

        GameObject playerEntity = GameManagerUtilities.GetPlayerEntity(info.sender);

        if (playerEntity != null)
        {
            PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);
            Deauthorize(identity,playerEntity);
        }
    }


    //
    // deauthorize and remove spawn point if there is one
    //
    public void Deauthorize(PlayerIdentity identity, GameObject ownerEntity)
    {
        if (!AuthorizedPlayers.Contains(identity))
        {
            return;
        }

        AuthorizedPlayers.Remove(identity);
        if (SpawnPlayers.Contains(identity))
        {
            SpawnPlayers.Remove(identity);
        }

        InvalidateServer();

        RPC("SyncTerritoryStatus", identity.ConnectedSession.Player,
            AuthorizedPlayers.Contains(identity),
            SpawnPlayers.Contains(identity));
    }

    //
    // Authorize the user, and set him as a spawn point if there is no other
    //
    public void Authorize(PlayerIdentity identity, GameObject ownerEntity)
    {
        AuthorizedPlayers.Add(identity);
        ISpawnPoint existingSpawnStake = PlayerSpawnManager.Instance.GetSpawnStake(identity);
        // The spawn is set only when the player has no spawn point or the existing one has lower
        // priority than this stake's 2; an equal-priority point, such as another of these stakes,
        // keeps the spawn.
        if(existingSpawnStake == null || existingSpawnStake.GetSpawnPriority() < GetSpawnPriority())
        {
            SpawnPlayers.Add(identity);
        }

        InvalidateServer();

        RPC("SyncTerritoryStatus", identity.ConnectedSession.Player,
            AuthorizedPlayers.Contains(identity),
            SpawnPlayers.Contains(identity));
    }

    //
    // send an update packet to all players
    //
    private void InvalidateServer()
    {
        RecalculateDeauthTime();
        // Each line holds one authorized player, prefixed with "(S) " when that player also spawns
        // here, e.g. "(S) A\nB".
        string authorizedPlayers =
            string.Join("\n", AuthorizedPlayers.Select(x => (SpawnPlayers.Contains(x) ? "(S) " : string.Empty) + (x.Name ?? string.Empty)).ToArray());
        // Dropping the previous buffered sync before sending keeps only the latest state in the
        // buffer, so clients that join later receive one sync.
        RemoveRPCsByName("UpdateStateClient");
        RPC("UpdateStateClient", RPCMode.OthersBuffered, authorizedPlayers, TerritoryName, TimeTilNextResource, TimeTilDeauth, OwnershipStakeServer.TimePerResource);
    }

    //
    // Sends status with syncdata
    //
    [uLink.RPC]
    public void RPCGetTerritoryStatus(NetworkMessageInfo info)
    {
        if (!Network.isServer)
        {
			Debug.LogError("This should not be called from the client!");
        }

        if (HasAuthority(info.sender))
        {
            PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);
            if (identity == null)
            {
                Debug.LogError("Player had no identity!",this);
                return;
            }

            RPC("SyncTerritoryStatus", info.sender, AuthorizedPlayers.Contains(identity), SpawnPlayers.Contains(identity));
            return;
        }

        Debug.LogError("Player attempted to do something they are not allowed: 24");
    }

    //
    // Changes Territory name. Cleans it up
    //
    [uLink.RPC]
    public void ChangeTerritoryNameServer(string newName, NetworkMessageInfo info)
    {

        if (!HasAuthority(info.sender))
        {
            return;
        }

        // The raw name is passed through the chat cleanup before it is stored and broadcast.
        TerritoryName = ChatManagerServer.CleanupGeneral(newName);
        InvalidateServer();
    }

    //
    // save!
    //
    public void Serialize(BitStream stream)
    {


        // Save layout: the player count, then a 64-bit Steam ID and a spawn flag for each player,
        // then the name, the resource timer and the destroy timer; DeSerialize reads them in this
        // order.
        stream.WriteInt32(AuthorizedPlayers.Count);
        foreach (PlayerIdentity identity in AuthorizedPlayers)
        {
            stream.WriteUInt64(identity.SteamId.m_SteamID);
            stream.WriteBoolean(SpawnPlayers.Contains(identity));
        }
        stream.WriteString(TerritoryName);
        stream.WriteSingle(TimeTilNextResource);
        stream.WriteSingle(DestroyTimer);

    }

    //
    // load
    //
    public void DeSerialize(BitStream stream, string legacyClass = "")
    {
        var authorizedCount = stream.ReadInt32();
        for (int i = 0; i < authorizedCount; i++)
        {
            PlayerIdentity identity = GameManager.Instance.GetIdentity(stream.ReadUInt64());
            bool isSpawn = stream.ReadBoolean();

            if (identity != null && !AuthorizedPlayers.Contains(identity))
            {
                AuthorizedPlayers.Add(identity);
            }

            if (isSpawn)
            {
                SpawnPlayers.Add(identity);
            }
        }

        TerritoryName = stream.ReadString();

        // A legacy record ends after the name, so it gets a full resource timer, no destroy time,
        // and ResourceMax Amber items placed in slot 0.
        if (legacyClass == "OwnershipStake")
        {
            TimeTilNextResource = TimePerResource;
            DestroyTimer = 0;
            _storage.GiveItemServer(GlobalItemManager.Instance.ConstructItem(EItemCode.Amber, ResourceMax), 0, int.MaxValue, false);
        } else
        {
            TimeTilNextResource = stream.ReadSingle();
            DestroyTimer = stream.ReadSingle();
        }
        
        InvalidateServer();
        _storage.Invalidate(false);
        
    }

    public override void OnNetDestroy()
    {
        base.OnNetDestroy();
        if(!Network.isServer)
            return;

        // This removal is expected to fail while destroying, because SlowUpdate already removed
        // the cell; a failure at any other time is logged.
        if (!ConstructionManager.Instance.OwnershipCells.Remove(ConstructionUtilities.GetOwnershipCell(transform.position)) && !IsDestroying)
        {
            Debug.LogError("Failed to remove ownership stake from ConstructionManager.OwnershipCells", this);
        }
        
        PlayerSpawnManager.Instance.DeregisterSpawnPoint(this);
    }

    //
    // Checks if the player is authorised to use this device
    //
    private bool HasAuthority(NetworkPlayer player)
    {
        // The owner of the network view has authority unless dead; any other player needs the
        // usable component to allow their interaction.
        GameObject effectedObject = GameManagerUtilities.GetPlayerEntity(player);
        PlayerStatManager manager = effectedObject.GetComponent<PlayerStatManager>();
        if (manager.Dead)
        {
            return false;
        }
        if (networkView.owner == player)
        {
            return true;
        }
        return _usableBase.IsAllowed(manager.InteractServer);
    }

    #region ISpawnPoint Implementation

    /// <summary>
    /// Authorize compares existing spawn points against this priority of 2.
    /// </summary>
    public byte GetSpawnPriority()
    {
        return 2;
    }

    public Vector3 GetSpawnPosition()
    {
        return transform.position + (transform.forward * 0.5f); // half a meter in front of us
    }

    public bool CanSpawnPlayer(PlayerIdentity identity)
    {
        return SpawnPlayers.Contains(identity);
    }

    public void OnPlayerSpawned(PlayerIdentity playerIdentity)
    {
        
    }

    public bool IsVisibleTo(PlayerIdentity identity)
    {
        return AuthorizedPlayers.Contains(identity);
    }

    public string GetSpawnLabel()
    {
        return TerritoryName;
    }

    public float GetMarkerPercentage()
    {
        // Fraction of the configured deauth time that remains; 8400 s of 18000 s gives about 0.47.
        return TimeTilDeauth / GameManager.Instance.ServerConfig.StakeDeauthTime;
    }

    public string GetMarkerIconName()
    {
        return string.Empty;
    }

    #endregion

}
