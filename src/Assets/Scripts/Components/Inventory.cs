/*
 * Keeps up to 500 item slots on a networked entity and replicates their contents from the server
 * to clients as one serialized stream. Server-side changes write to Items and then call
 * Invalidate, which drops empty stacks, raises Invalidated, and either net-destroys the entity or
 * pushes the full stream to the owner or to current interactors. Clients ask for changes through
 * RPCs (move, auto-move, drop, split, drop-all), and the server checks HasAuthority before running
 * the same methods. SuspendSync and ResumeSync wrap batch changes so only one sync goes out at the
 * end. Placement follows ReadOnlySlots, WriteOnlySlots, SlotRestrictions and the optional
 * StackRestrictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using uLink;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using RPC = uLink.RPC;
using RPCMode = uLink.RPCMode;

/// <summary>
/// Used to store items and give them to players when they interact with this entity.
/// </summary>
public class Inventory : SlowUpdater, IComponentSerializable, IStorable
{
    /// <summary>
    /// Fixed length of the Items array. Capacity is the logical size used by most loops, but
    /// ClearItems walks all 500 entries, and stream indices are written straight into this array.
    /// </summary>
    public const int MAX_ITEMS = 500;

    /// <summary>
    /// Copied into Capacity by both Awake and NetworkStart.
    /// </summary>
    public int DefaultCapacity = 50;
    public ELootConfig StartingItemLootConfig = ELootConfig.None;
    /// <summary>
    /// On the server, each code here becomes one stack at the item's MaxStackSize, given before
    /// StartingItemLootConfig is rolled.
    /// </summary>
    public EItemCode[] StartingLoot = {};
    /// <summary>
    /// Slots listed here are refused by both CanPlaceItem and CanTakeItem.
    /// </summary>
    public int[] ReadOnlySlots;
    /// <summary>
    /// Slots listed here accept items through CanPlaceItem but are refused by CanTakeItem, so items
    /// can go in but not come out.
    /// </summary>
    public int[] WriteOnlySlots;
    /// <summary>
    /// Returned by GetInventoryStartingSlot. The attribute lets Unity load values that were
    /// serialized under the name _startingFreeSlots.
    /// </summary>
    [FormerlySerializedAs("_startingFreeSlots")]
    public int StartingFreeSlots;
    /// <summary>
    /// When true, a server-side Invalidate that finds no slot with a positive stack net-destroys
    /// this entity instead of syncing.
    /// </summary>
    public bool DestroyOnEmpty = false;
    /// <summary>
    /// When true, a server-owned inventory still pushes its contents to players who are interacting
    /// with it (see SyncItems and OnStartTouch).
    /// </summary>
    public bool ProxiesRequireSync = false;

    /// <summary>
    /// Local-space offset, rotated by the transform, that marks where CreateDropCache spawns and
    /// where the gizmo is drawn.
    /// </summary>
    public Vector3 DropOffset;

    /// <summary>
    /// Optional per-slot stack cap keyed by slot index; null means no caps come from this
    /// dictionary.
    /// </summary>
    protected Dictionary<int, int> StackRestrictions;

    private EntityStats _stats;
    
    /// <summary>
    /// Snapshot written by SaveSpawnItems in the WriteItemsToStream format. Awake and NetworkStart
    /// null it only after GiveStartingLoot has run, so a snapshot set before they run is restored
    /// once.
    /// </summary>
    private byte[] _spawnItemsBuffer;
    /// <summary>
    /// Players that OnStartTouch has already synced; cleared on Awake and NetworkStart.
    /// </summary>
    private readonly HashSet<WorldItemInteractServer> _cleanUsers = new HashSet<WorldItemInteractServer>();
    /// <summary>
    /// Cached in NetworkStart and read by SlowUpdate to decide whether item effects tick.
    /// </summary>
    private bool _isServer;
    /// <summary>
    /// Optional device on the same object. It supplies touch events, the list of interacting users
    /// for SyncItems, and the permission check in HasAuthority.
    /// </summary>
    private BaseUsableDevice _usableBase;

    public Inventory()
    {
        // Allocating here means Items and SlotRestrictions already exist before Awake calls
        // ClearItems.
        Items = new ItemInstance[MAX_ITEMS];
        SlotRestrictions = new Dictionary<int, ESlotType>();
    }

    /// <summary>
    /// Raised by Invalidate with this as sender and null args, after empty stacks are removed and
    /// before any network sync.
    /// </summary>
    public event InvalidatedEventHandler Invalidated;

    public virtual void Awake()
    {
        _stats = GetComponent<EntityStats>();
        Capacity = DefaultCapacity;
        // Slots are emptied before GiveStartingLoot so the starting items land in an empty
        // inventory.
        ClearItems();
        GiveStartingLoot();
        SyncSuspended = false;


        _cleanUsers.Clear();
        _spawnItemsBuffer = null;
        
        _usableBase = GetComponent<BaseUsableDevice>();
        if (_usableBase != null)
        {
            // Hooked only when a BaseUsableDevice exists; NetworkStart does not hook it again.
            _usableBase.OnStartTouch += OnStartTouch;
        }
    }

    /// <summary>
    /// Repeats the Awake reset once networking is up and caches whether this side is the server.
    /// </summary>
    public override void NetworkStart()
    {
        Capacity = DefaultCapacity;
        ClearItems();
        GiveStartingLoot();
        SyncSuspended = false;


        _cleanUsers.Clear();
        _spawnItemsBuffer = null;

        _isServer = Network.isServer;
    }

    public void SuspendSync()
    {
        // While set, Invalidate returns unless forced, and SyncItems returns early, so writes to
        // Items produce no event or network push.
        SyncSuspended = true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void ResumeSync()
    {
        SyncSuspended = false;
        // One Invalidate after a batch gives a single prune, a single event and a single sync.
        Invalidate();
    }

    [RPC]
    public void SaveSpawnItems(NetworkMessageInfo info)
    {
        // Only an admin session may overwrite the spawn snapshot.
        if (!Singleton<GameManager>.Instance.GetSession(info.sender).IsAdmin)
        {
            return;
        }

        var stream = new BitStream(false);
        WriteItemsToStream(stream);
        // Keeps the stream's backing array; GiveStartingLoot later reads it back with
        // ReadItemsFromStream.
        _spawnItemsBuffer = stream._data;
    }

    /// <summary>
    /// Walks the whole 500-entry array. Each occupied slot is offered to storable; if storable
    /// refuses it, the item is spawned in the world near storable. The source slot is cleared in
    /// both cases.
    /// </summary>
    public void GiveAllTo(IStorable storable)
    {
        for (var i = 0; i < Items.Length; i++)
        {
            var item = GetSlot(i);

            if (item == null)
            {
                continue;
            }

            if (!storable.GiveItemServer(item))
            {
                GlobalItemManager.SpawnWorldItem(item, storable);
            }

            Items[i] = null;
        }
    }

    /// <summary>
    /// Runs only when ProxiesRequireSync is set: the touching player gets a full contents stream
    /// and is recorded in _cleanUsers.
    /// </summary>
    private void OnStartTouch(WorldItemInteractServer player)
    {
        if (!ProxiesRequireSync)
        {
            return;
        }
        SyncPlayer(player.Owner);
        _cleanUsers.Add(player);
    }

    public void OnDrawGizmosSelected()
    {
        if (DropOffset != Vector3.zero)
        {
            Gizmos.DrawWireCube(transform.position + transform.rotation * DropOffset, Vector3.one * 0.25f);    
        }
    }

    /// <summary>
    /// Runs only on the server, where GiveItemServer is allowed. A saved snapshot, when present,
    /// replaces all other starting items. Otherwise StartingLoot stacks are given first, then the
    /// config roll is given with canFillReadonly true, so rolled items may also land in read-only
    /// slots.
    /// </summary>
    public void GiveStartingLoot()
    {
        if(!Network.isServer)
        {
            return;
        }

        if(_spawnItemsBuffer != null)
        {
            var stream = new BitStream(_spawnItemsBuffer, false);
            ReadItemsFromStream(stream);
            Invalidate();
            return;
        }

        foreach(EItemCode lootCode in StartingLoot)
        {
            var item = Singleton<GlobalItemManager>.Instance.GetItem((int) lootCode);
            GiveItemServer(new ItemInstance(item, item.MaxStackSize));
        }

        var lootItems = LootCalculator.Instance.RollConfig(StartingItemLootConfig);
        foreach(var lootItem in lootItems)
        {
            GiveItemServer(lootItem, 0, int.MaxValue, true);
        }
    }

    /// <summary>
    /// Logical slot count. It is set from DefaultCapacity, from an incoming stream, or by
    /// ChangeCapacity, and it may be less than MAX_ITEMS.
    /// </summary>
    public int Capacity { get; set; }
    public ItemInstance[] Items { get; set; }
    public bool SyncSuspended { get; private set; }

    public bool IsReadOnly(int slotNumber)
    {
        foreach (var t in ReadOnlySlots)
        {
            if (t == slotNumber)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsWriteOnly(int slotNumber)
    {
        foreach (var t in WriteOnlySlots)
        {
            if (t == slotNumber)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false for an index at or above Capacity (and logs it), or for a read-only or
    /// write-only slot. Example: with slot 3 in WriteOnlySlots, CanTakeItem(3) is false while
    /// CanPlaceItem(3) is true.
    /// </summary>
    public virtual bool CanTakeItem(int slotNumber)
    {
        if (slotNumber >= Capacity)
        {
            Debug.LogError(string.Format("Attempted to check if we could take item at {0} but capacity is {1}!", slotNumber, Capacity), this);
            return false;
        }

        foreach (var t in ReadOnlySlots)
        {
            if (t == slotNumber)
            {
                return false;
            }
        }

        foreach (var t in WriteOnlySlots)
        {
            if (t == slotNumber)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only read-only slots and indices at or above Capacity are refused, so write-only slots
    /// accept items.
    /// </summary>
    public virtual bool CanPlaceItem(int slotNumber)
    {
        if (slotNumber >= Capacity)
        {
            Debug.LogError(string.Format("Attempted to check if we could place item at {0} but capacity is {1}!", slotNumber, Capacity), this);
            return false;
        }

        foreach (var t in ReadOnlySlots)
        {
            if (t == slotNumber)
            {
                return false;
            }
        }

        return true;
    }

    public bool GetStackRestrction(int slotNumber, out int stackRestriction)
    {
        // Reports 255 with false when no cap is set for the slot, and the stored cap with true
        // when it is.
        stackRestriction = byte.MaxValue;

        if (StackRestrictions == null)
        {
            return false;
        }

        if (!StackRestrictions.TryGetValue(slotNumber, out stackRestriction))
        {
            // A missed TryGetValue sets the out value to 0, so 255 is restored here.
            stackRestriction = byte.MaxValue;
            return false;
        }

        return true;
    }

    /// <summary>
    /// This is called when you want to clear out the inventory
    /// and need to give back all the objects to the pools.
    /// Currently only the client does anything here because server doesn't
    /// need to manually return objects to pool.
    /// Client returns to pool to avoid memory leaks because Proxies
    /// clear out their inventory whenever they are out of view.
    /// </summary>
    private void ClearItems()
    {
        // Scans all MAX_ITEMS entries, not only Capacity, so slots left past a reduced capacity
        // are also emptied. Only clients hand instances back to the pool before nulling them.
        for (var i = 0; i < MAX_ITEMS; i++)
        {
            if (Items[i] == null)
            {
                continue;
            }

            if (Network.isClient)
            {
                Singleton<ClassInstancePool>.Instance.ReleaseInstanceExplicit(Items[i]);
            }

            Items[i] = null;
        }
    }

    /// <summary>
    /// Recomputed by each Invalidate that is not suspended; while false, SlowUpdate returns 0
    /// without touching slots.
    /// </summary>
    private bool _hasItem;

    //Server only.
    public override float SlowUpdate(float tickSizes)
    {
        // Returns a busyness score of 0.005 per occupied slot plus each item's ApplyEffectTick
        // cost. Example: three items whose effects cost nothing give 0.015. On a client it stops
        // further slow updates.
        if (!_hasItem)
        {
            return 0;
        }

        var busyness = 0f;

        if (_isServer)
        {
           //apply effects to items in the inventory every tick
            for (var j = 0; j <= Capacity; j++)
            {
                var itemInstance = GetSlot(j);

                if (itemInstance == null)
                {
                    continue;
                }

                busyness += 0.005f;
                busyness += itemInstance.ApplyEffectTick(this, tickSizes);
            }
        }
        else
        {
            StopSlowUpdate();
        }

        return busyness;
    }

    private void SyncOwner()
    {
        if (SyncSuspended)
        {
            return;
        }

        if (networkView.isMine)
        {
            return;
        }
    }

    protected void SyncItems()
    {
        // Runs on the server only and throws elsewhere. A player-owned view sends the full stream
        // to its owner. A server-owned view sends nothing unless ProxiesRequireSync is set, and
        // then sends to each current interactor.
        if (SyncSuspended)
        {
            return;
        }

        if (!Network.isServer)
        {
            throw new Exception("Can't sync items from client to server");
        }

        var isMine = networkView.isMine;
        if (!ProxiesRequireSync && isMine)
        {
            return;
        }

        if(!isMine)
        {
            SyncPlayer(networkView.owner);
        }
        else
        {
            foreach(var user in _usableBase.GetCurrentlyInteracting())
            {
                if(user != null)
                {
                    SyncPlayer(user.Owner);    
                }
            }
        }
    }

    protected void SyncPlayer(NetworkPlayer player)
    {
        // The stream is leased from a per-frame pool and holds the whole contents, which go to one
        // player as RPCSyncItems.
        BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
        WriteItemsToStream(stream.Stream);
        RPCS("RPCSyncItems", player, true, stream);
    }

    public void WriteItemsToStream(BitStream stream)
    {
        // Stream layout: UInt16 capacity, Int32 record count, then one Int16 slot index and one
        // serialized item per occupied slot. Example: capacity 50 with items in slots 0 and 7
        // writes 50, 2, then 0+item and 7+item.
        stream.WriteUInt16((ushort) Capacity);

        // The count must equal the number of records written below, because the reader loops
        // exactly that many times; both use GetSlot over 0..Capacity-1.
        stream.Write(GetItemCount());
        for(int i = 0; i < Capacity; i++)
        {
            var item = GetSlot(i);
            if(item == null)
            {
                continue;
            }

            stream.WriteInt16((short)i);
            ItemSerializer.WriteItemInstance(stream, item);
        }
    }

    /// <summary>
    /// Counts slots below Capacity holding a positive stack, using the same test as the record loop
    /// in WriteItemsToStream.
    /// </summary>
    private int GetItemCount()
    {
        var count = 0;

        for(int i = 0; i < Capacity; i++)
        {
            if(GetSlot(i) == null)
            {
                continue;
            }

            count ++;
        }

        return count;
    }

    [RPC]
    public void RPCSyncItems(BitStream stream, NetworkMessageInfo info)
    {
        // The server is the source of contents, so it ignores incoming syncs. A client replaces
        // its slots and invalidates to raise Invalidated.
        if (Network.isServer)
            return;
        ReadItemsFromStream(stream);
        Invalidate();
    }

    public void ReadItemsFromStream(BitStream stream)
    {
        // Fields must be read in WriteItemsToStream order: capacity, count, then the index/item
        // pairs.
        Capacity = stream.ReadUInt16();

        int numItems = stream.ReadInt32();

        // Clears every slot, releasing instances to the pool on clients, so slots missing from the
        // stream end up empty.
        ClearItems();

        for(int i = 0; i < numItems; i++)
        {
            short index = stream.ReadInt16();
            // The index is taken from the stream as written and used directly as the array
            // position.
            Items[index] = ItemSerializer.ReadItemInstance(stream);
        }
        
        // Items that landed in a slot whose type they do not match are removed and given again.
        CheckSlotValidity();
    }

    /// <summary>
    /// Sent by MoveItem and AutoMoveItem so the server can find the storage on the other side of a
    /// move.
    /// </summary>
    public NetworkViewID NetworkViewId { get { return networkView.viewID; } }

    public bool GiveItemServer(ItemInstance newItem, int minSlot = 0, int maxSlot = int.MaxValue, bool canFillReadonly = false)
    {
        // Throws on clients. A null item or definition counts as handled and returns true. First,
        // a non-unique item tops up compatible stacks in [minSlot, maxSlot] and returns true once
        // fully absorbed. The rest goes to the first empty slot the rules allow. If no slot takes
        // it, the owner is told storage is full and false is returned.
        if (!Network.isServer)
        {
            throw new Exception("Can't give items from client to server");
        }
        
        if(newItem == null)
        {
            Debug.Log("Item Null");
            return true;
        }

        if(newItem.Item == null)
        {
            Debug.Log("Item Def Null");
            return true;
        }

        //If it's unique then we shouldn't stack it
        if(!newItem.Item.IsUnique())
        {
            //find nonfull stack
            for(int i = 0; i < Capacity; i++)
            {
                var item = GetSlot(i);
                if(item == null)
                {
                    continue;
                }

                if(i < minSlot || i > maxSlot)
                {
                    continue;
                }

                if(item.StacksWith(newItem))
                {
                    // With no dictionary there is no cap from here. With a dictionary but no entry
                    // for the slot, the cap is 255; otherwise it is the stored value.
                    int stackSizeRestriction = int.MaxValue;
                    if (StackRestrictions != null && !StackRestrictions.TryGetValue(i, out stackSizeRestriction))
                        stackSizeRestriction = byte.MaxValue;
                    var beforeStack = newItem.StackSize;

                    newItem = item.AddToStack(newItem, stackSizeRestriction);

                    // AddToStack returns null when everything fit, otherwise the remainder.
                    // Example: 20 incoming with 15 left over means 5 were stacked.
                    var numStacked = newItem == null ? beforeStack : beforeStack - newItem.StackSize;

                    // Alerts go only to a player owner, never when the server owns the view.
                    if (networkView.owner != NetworkPlayer.server && numStacked != 0)
                    {
                        Singleton<AlertManager>.Instance.ItemReceivedServer(item.Item, numStacked, networkView.owner);
                    }

                    if(newItem == null)
                    {
                        Invalidate();
                        return true;
                    }
                }
            }
        }

        // The upper bound is clamped to Capacity-1, so the default maxSlot of int.MaxValue means
        // the last slot.
        for (int i = minSlot; i <= Math.Min(Capacity - 1, maxSlot); i++)
        {
            ESlotType type;
            bool hasSlotType = SlotRestrictions.TryGetValue(i, out type);
            // A slot with a type restriction accepts only items of that type; unrestricted slots
            // accept any item.
            bool canStoreInSlot = hasSlotType && newItem.Item.IsSlotType(type);

            if(hasSlotType && !canStoreInSlot)
            {
                continue;
            }

            if(!CanPlaceItem(i) && !canFillReadonly)
            {
                continue;
            }

            int stackSizeRestricition = byte.MaxValue;
            if (StackRestrictions != null && !StackRestrictions.TryGetValue(i, out stackSizeRestricition))
                stackSizeRestricition = byte.MaxValue;

            // An empty restricted slot is filled only when minSlot is not 0 or the view belongs to
            // this side. With the default minSlot of 0 on a player-owned inventory, even matching
            // restricted slots are skipped.
            if(minSlot != 0 || !SlotRestrictions.ContainsKey(i) || networkView.isMine)
            {
                if(Items[i] == null)
                {
                    if (networkView.owner != NetworkPlayer.server)
                    {
                        Singleton<AlertManager>.Instance.ItemReceivedServer(newItem.Item, newItem.StackSize, networkView.owner);
                    }

                    // When the incoming stack is larger than the slot cap, newItem is reduced by
                    // the cap and a fresh stack of cap size is given back to this inventory
                    // through GlobalItemManager. False is returned and the remainder stays with
                    // the caller. Example: 300 into a cap of 255 leaves 45 in newItem.
                    if (newItem.StackSize > stackSizeRestricition)
                    {
                        newItem.ReduceStackSize(stackSizeRestricition);
                        Singleton<GlobalItemManager>.Instance.GiveItem(newItem.Item, stackSizeRestricition, this);
                        Invalidate();
                        return false;
                    }

                    Items[i] = newItem;

                    //dirty
                    Invalidate();

                    return true;
                }
            }
        }

        Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Storage Full", networkView.owner);

        return false;
    }

    public void Invalidate(bool force = false)
    {
        // force skips the suspension check. Otherwise a suspended inventory defers everything to
        // ResumeSync.
        if(SyncSuspended && !force)
        {
            return;
        }

        //Clean out any empty item instances
        _hasItem = false;
        // Only slots below Capacity are pruned of zero or negative stacks and counted for
        // _hasItem.
        for(int i = 0; i < Capacity; i++)
        {
	        var item = Items[i];
            if(item != null && item.StackSize <= 0)
            {
                Items[i] = null;
			} else if (item != null)
			{
				_hasItem = true;
			}
        }

        if(Invalidated != null)
        {
            Invalidated(this, null);
        }

        // Only the server destroys or syncs; on clients Invalidate only prunes and raises the
        // event.
        if (Network.isServer)
        {
            if (!_hasItem && DestroyOnEmpty)
            {
                Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
            }
            else
            {
                SyncItems();
            }
        }
    }

    public virtual bool CanStoreInSlot(ItemInstance item, int slotNumber)
    {
        // A null item fits anywhere, which lets an empty target slot be swapped into a restricted
        // source slot. Otherwise a restricted slot needs a matching type.
        if (item == null)
        {
            return true;
        }


        ESlotType type;
        if(SlotRestrictions.TryGetValue(slotNumber, out type))
        {
            return item.Item.IsSlotType(type);
        }

        return true;
    }

    public ItemInstance GetSlot(int slotNumber)
    {
        // Bounds are checked against the array length, not Capacity. A stack of zero or less reads
        // as empty but is left in place.
        if (slotNumber < 0 || slotNumber >= Items.Length)
        {
            return null;
        }

        var ret = Items[slotNumber];
        return ret == null ? null : ret.StackSize <= 0 ? null : ret;
    }

    public void DropSlot(int slotNumber, Vector3 fromPosition, Vector3 direction)
    {
        // Clients only forward the request. The server drops the item only when CanTakeItem allows
        // it, spawning it 1 unit up and half the direction ahead, thrown with (direction + 0.2 up)
        // * 8. Example: from the origin facing (1,0,0), it spawns at (0.5,1,0) with velocity
        // (8,1.6,0).
        if(Network.isClient)
        {
            // Slot numbers travel as ushort, which holds every index below MAX_ITEMS.
            this.RPC("RPCDropSlot", RPCMode.Server, (ushort) slotNumber, fromPosition, direction);
        }
        else
        {
            if(!CanTakeItem(slotNumber))
            {
                return;
            }

            var owner = gameObject.GetComponentByInterface<ITrackedObject>();
            GlobalItemManager.SpawnWorldItem(Items[slotNumber], fromPosition + new Vector3(0f, 1f, 0f) + (direction / 2), (direction + new Vector3(0f, 0.2f, 0f)) * 8, owner);

            Items[slotNumber] = null;
        }

        Invalidate();
    }

    [RPC]
    public void RPCDropSlot(BitStream stream, NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed. 18");
            return;
        }
        ushort slotNumber = stream.ReadUInt16();
        // C# evaluates arguments left to right, so fromPosition is read before direction, matching
        // the send order.
        DropSlot(slotNumber, stream.ReadVector3(), stream.ReadVector3());
    }

    [RPC]
    public void RPCSplitSlot(BitStream stream, NetworkMessageInfo info)
    {
        if(!HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed. 14");
            return;
        }
        ushort slotNumber = stream.ReadUInt16();
        SplitSlot(slotNumber);
    }

    public void SplitSlot(int slotNumber)
    {
        // Needs a stack of at least 2 and a free slot near the source; otherwise nothing happens.
        // On a client the split is applied locally and then sent to the server, which runs it
        // again through RPCSplitSlot.
        int freeSlot = 0;
        ItemInstance origionalStack = GetSlot(slotNumber);

        if(origionalStack == null)
            return;
        if(origionalStack.StackSize <= 1)
            return;

        freeSlot = FindFreeSlot(slotNumber);

        if(freeSlot == -1)
        {
            return;
        }

        Items[freeSlot] = origionalStack.SplitStack();

        Invalidate();

        if(Network.isClient)
        {
            this.RPC("RPCSplitSlot", RPCMode.Server, (ushort) slotNumber);
        }
    }

    private int FindFreeSlot(int nearSlot = 0)
    {
        // Searches outward from nearSlot: at each distance it checks the right neighbour, then the
        // left. Only empty, unrestricted, placeable slots qualify, and nearSlot itself never does.
        // Example: nearSlot 5, slot 6 taken and slot 4 free returns 4. When both directions run
        // out of range, -1 is returned.
        var distance = 1;
        var left = false;

        for(; nearSlot + distance < Capacity || nearSlot - distance >= 0; distance ++)
        {
            // Find free slot to the right of the near slot
            if(nearSlot + distance < Capacity  && Items[nearSlot + distance] == null && !SlotRestrictions.ContainsKey(nearSlot + distance) && CanPlaceItem(nearSlot + distance))
            {
                // left is set true when the right-hand slot matched, and the return expression
                // below reads it that way.
                left = true;
                break;
            }

            // Find free slot to the left of the near slot
            if(nearSlot - distance >= 0 && Items[nearSlot - distance] == null && !SlotRestrictions.ContainsKey(nearSlot - distance) && CanPlaceItem(nearSlot - distance))
            {
                left = false;
                break;
            }
        }

        bool bothBad = nearSlot + distance >= Capacity && nearSlot - distance < 0;
        return bothBad ? -1 : left ? nearSlot + distance : nearSlot - distance;
    }

    public bool HasAuthority(NetworkPlayer player)
    {
        // A dead player is always refused. The view owner is allowed. Anyone else needs the usable
        // device to allow their interact component.
        GameObject obj = GameManagerUtilities.GetPlayerEntity(player);
        var stats = obj.GetComponent<PlayerStatManager>();
        if(stats.Dead)
        {
            return false;
        }

        if(networkView.owner == player)
        {
            return true;
        }

        if(_usableBase == null)
        {
            Debug.LogError("User trying to get permissions on storage without usable");
            return false;
        }

        return _usableBase.IsAllowed(stats.InteractServer);
    }

    public int GetInventoryStartingSlot()
    {
        return StartingFreeSlots;
    }
    
    public Int2 AutomoveRestriction { get; set; }

    public int GetDefaultCapacity()
    {
        return DefaultCapacity;
    }

    [RPC]
    public void RPCMoveItem(BitStream stream, NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed. 15");
            return;
        }

        // Fields are read in the order MoveItem writes them: view id, local target slot, then the
        // slot in the other storage.
        var otherViewId = stream.ReadNetworkViewID();
        var localTargetSlot = stream.ReadInt32();
        var remoteTargetSlot = stream.ReadInt32();

        var otherView = NetworkView.Find(otherViewId);
        if (otherView == null)
        {
            UnityEngine.Debug.Log("Client trying to move item in unknown storage: " + otherViewId);
            return;
        }

        var otherStorable = otherView.gameObject.GetComponentByInterface<IStorable>();
        if (otherStorable == null)
        {
            UnityEngine.Debug.Log("Client trying to move item gameobject that has no storage: " + otherViewId);
            return;
        }

        // Authority is needed over both storages, because the move takes from one and writes into
        // the other.
        if (!HasAuthority(info.sender) || !otherStorable.HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed");
            return;
        }

        MoveItem(otherStorable, localTargetSlot, remoteTargetSlot);
    }

    public void MoveItem(IStorable otherStorable, int localTargetSlot, int remoteSourceSlot, bool forceMove = false)
    {
        // Moves the item in otherStorable's remoteSourceSlot into this inventory's
        // localTargetSlot, by stacking or swapping. Moving a slot onto itself in the same storage
        // does nothing. forceMove skips only the target's CanPlaceItem check. Clients change
        // nothing locally and only send the request.
        if (ReferenceEquals(otherStorable, this) && localTargetSlot == remoteSourceSlot)
        {
            return;
        }

        if (Network.isServer)
        {
            int numBefore = 0;

            // Reads the raw array, so a zero-size leftover still counts as an item here.
            ItemInstance sourceItem = otherStorable.Items[remoteSourceSlot];
            if (sourceItem == null)
            {
                return;
            }
            numBefore += sourceItem.StackSize;

            if ((!CanPlaceItem(localTargetSlot) && !forceMove) || !otherStorable.CanTakeItem(remoteSourceSlot))
            {
                return;
            }

            ItemInstance targetItem = Items[localTargetSlot];
            if (targetItem != null)
            {
                numBefore += targetItem.StackSize;
            }

            // IsValidSlot returns true when the target's type restriction rejects the item, so a
            // true result cancels the move.
            if (IsValidSlot(localTargetSlot, sourceItem.Item))
            {
                return;
            }

            // A missing dictionary or missing entry both leave int.MaxValue, which sends a
            // non-stacking move to the plain swap branch.
            int stackSizeRestriction = int.MaxValue;
            if (StackRestrictions != null && !StackRestrictions.TryGetValue(localTargetSlot, out stackSizeRestriction))
                stackSizeRestriction = int.MaxValue;

            if (!sourceItem.Item.IsUnique() && targetItem != null && !targetItem.Item.IsUnique() && sourceItem.StacksWith(targetItem))
            {
                //stack them
                sourceItem = targetItem.AddToStack(sourceItem, stackSizeRestriction);

                if (sourceItem == null)
                {

                    // A null remainder means the whole source stack merged into the target, so the
                    // source slot is emptied.
                    otherStorable.Items[remoteSourceSlot] = null;
                }
            }
            else
            {
                //just swap them
                if(!otherStorable.CanStoreInSlot(Items[localTargetSlot], remoteSourceSlot))
                {
                    return;
                }

                if (stackSizeRestriction == int.MaxValue)
                {
                    // An occupied target moves into the other storage, so it must be takeable.
                    // Example: swapping into a write-only slot that already holds an item is
                    // refused.
                    if (targetItem != null && !CanTakeItem(localTargetSlot))
                    {
                        return;
                    }


                    Items[localTargetSlot] = sourceItem;
                    otherStorable.Items[remoteSourceSlot] = targetItem;
                }
                else
                {
                    // A capped target accepts only into an empty slot. A zero-size stack of the
                    // same item is built and filled up to the cap, and what does not fit stays in
                    // the source slot.
                    if (targetItem != null)
                    {
                        return;
                    }

                    // Split targetItem. This will accumulate the new items
                    targetItem = Singleton<GlobalItemManager>.Instance.ConstructItem((EItemCode)sourceItem.Item.ItemId, 0);
                    // If we didn't create the item, log an error but continue as if nothing happened.    
                    if (targetItem == null)
                    {
                        Debug.LogError("Failed to construct item instance!");
                    }
                    else
                    {
                        sourceItem = targetItem.AddToStack(sourceItem, stackSizeRestriction);

                        if (targetItem != null && targetItem.StackSize > 0)
                        {
                            Items[localTargetSlot] = targetItem;
                        }
                        else
                        {
                            Items[localTargetSlot] = null;
                        }

                        if (sourceItem != null && sourceItem.StackSize > 0)
                        {
                            otherStorable.Items[remoteSourceSlot] = sourceItem;
                        }
                        else
                        {
                            otherStorable.Items[remoteSourceSlot] = null;
                        }
                    }
                }
            }
            // Both storages sync, but a move within one storage invalidates only once.
            if (!ReferenceEquals(otherStorable, this))
            {
                otherStorable.Invalidate();
            }

            Invalidate();

            // Counts check: the stack sizes left after the move must add up to numBefore,
            // otherwise an error is logged. Example: 10 stacked onto 5 leaves a null source and a
            // target of 15, which matches.
            if (sourceItem != null && targetItem != null)
            {
                if (sourceItem.StackSize + targetItem.StackSize != numBefore)
                {
                    Debug.LogError("Items were created in MoveItem!", this);
                }
            }
            else if (sourceItem != null)
            {
                if (sourceItem.StackSize != numBefore)
                {
                    Debug.LogError("Items were created in MoveItem!", this);
                }
            }
            else if (targetItem != null)
            {
                if (targetItem.StackSize != numBefore)
                {
                    Debug.LogError("Items were created in MoveItem!", this);
                }
            }

        }

        if (!Network.isServer)
        {
            // Written in the order RPCMoveItem reads it: view id, local slot, remote slot.
            BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
            stream.Stream.Write(otherStorable.NetworkViewId);
            stream.Stream.Write(localTargetSlot);
            stream.Stream.Write(remoteSourceSlot);
            RPCS("RPCMoveItem", RPCMode.Server, true, stream);
        }
    }

    public void AutoMoveItem(IStorable inventory, int slotNumber, int minSlot, int maxSlot)
    {
        // Always only a request; RPCAutoMoveItem reads the four values in this order and does the
        // move on the server.
        BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
        stream.Stream.Write(inventory.NetworkViewId);
        stream.Stream.Write(slotNumber);
        stream.Stream.Write(minSlot);
        stream.Stream.Write(maxSlot);
        RPCS("RPCAutoMoveItem", RPCMode.Server, true, stream);
    }

    public ItemInstance FindItem(int itemId, int stackSize)
    {
        // Takes up to stackSize of itemId from slots in order and gathers it into one new
        // instance, or returns null if none is found. Example: asking for 30 with stacks of 10 and
        // 25 takes 10 then 20, leaving 5 and returning 30. Passing a negative amount to
        // ReduceStackSize grows the gathered stack, and Invalidate prunes the emptied slots.
        int sizeToFindLeft = stackSize;
        ItemInstance foundItems = null;
        for (int i = 0; i < Capacity; i++)
        {
            ItemInstance itemToCheck = GetSlot(i);
            if (itemToCheck != null && itemToCheck.Item.ItemId == itemId)
            {
                int numReduced = itemToCheck.ReduceStackSize(sizeToFindLeft);
                sizeToFindLeft -= numReduced;
                if (foundItems == null)
                {
                    foundItems = new ItemInstance(itemToCheck.Item, numReduced);
                }
                else
                {
                    foundItems.ReduceStackSize(-numReduced);
                }
            }
            if (sizeToFindLeft <= 0)
                break;
        }
        Invalidate();
        return foundItems;
    }

    public int CountItem(int itemId)
    {
        int total = 0;
        for (int i = 0; i < Capacity; i++)
        {
            var slot = GetSlot(i);
            if (slot != null && slot.Item.ItemId == itemId)
            {
                total += slot.StackSize;
            }
        }
        return total;
    }

    public bool HasItem(int itemId, int stackSize)
    {
        // Subtracts each matching stack and returns true as soon as the need is covered. Asking
        // for 0 or less still needs at least one matching stack.
        int amountStored = stackSize;
        for (int i = 0; i < Capacity; i++)
        {
            var slot = GetSlot(i);
            if (slot != null && slot.Item.ItemId == itemId)
            {
                amountStored -= slot.StackSize;
                if (amountStored <= 0)
                    return true;
            }
        }
        return false;
    }

    public EntityStats GetEntityStats()
    {
        return _stats;
    }

    [RPC]
    public void RPCAutoMoveItem(BitStream stream, NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed. 15");
            return;
        }

        var otherViewId = stream.ReadNetworkViewID();
        var slotNumber = stream.ReadInt32();
        var minSlot = stream.ReadInt32();
        var maxSlot = stream.ReadInt32();

        //attempt to find our other view
        //need to keep a copy on serverside
        var otherView = Singleton<HNetworkManager>.Instance.FindView(otherViewId);
        if (otherView == null)
        {
            UnityEngine.Debug.Log("Client trying to move item in unknown storage: " + otherViewId);
            return;
        }

        var otherStorable = otherView.gameObject.GetComponentByInterface<IStorable>();
        if (otherStorable == null)
        {
            UnityEngine.Debug.Log("Client trying to move item gameobject that has no storage: " + otherViewId);
            return;
        }

        if (!HasAuthority(info.sender) || !otherStorable.HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed");
            return;
        }

        //Reject for quick moves
        if (!otherStorable.CanTakeItem(slotNumber))
        {
            return;
        }

        var itemInstance = otherStorable.GetSlot(slotNumber);
        if(itemInstance == null)
        {
            return;
        }
        // This is the same reference GetSlot returned, kept so it can be returned if the give
        // fails.
        var origionalSlot = otherStorable.Items[slotNumber];
        // The source slot is emptied before giving, so a move within one inventory cannot stack
        // the item onto itself.
        otherStorable.Items[slotNumber] = null;
        if (!GiveItemServer(itemInstance, minSlot, maxSlot))
        {
            // If the target refuses, the item goes back to its source storage, and if that also
            // refuses it is spawned in the world.
            if(!otherStorable.GiveItemServer(origionalSlot))
            {
                GlobalItemManager.SpawnWorldItem(origionalSlot, this);
            }
        }
        Invalidate();
        otherStorable.Invalidate();
    }

    private bool IsValidSlot(int localTargetSlot, IItem remoteItem)
    {
        if(SlotRestrictions.ContainsKey(localTargetSlot) && !remoteItem.IsSlotType(SlotRestrictions[localTargetSlot]))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps slot index to the item type that slot requires; slots without an entry take any item.
    /// </summary>
    public Dictionary<int, ESlotType> SlotRestrictions { get; set; }

    //second slot can be -1 if you wana make all slots grabbable
    public IStorable DropSlots(int startSlot, int endSlot = -1)
    {
        // Moves qualifying slots into a newly spawned cache. Slots from startSlot to endSlot
        // always qualify; slots below startSlot qualify only if the item drops on death or the
        // loot mode is Everything. Returns null without spawning when none qualify. Example:
        // capacity 40, startSlot 10, endSlot -1 drops slots 10..39 plus drop-on-death items in
        // 0..9.
        if (!Network.isServer)
        {
            Debug.LogError("Don't call on client");
        }

        if(endSlot >= Capacity)
        {
            Debug.LogError("Attempting to drop more slots than there are in the inventory!");
            endSlot = Capacity - 1;
        }

        if (endSlot < 0)
        {
            endSlot = Capacity - 1;
        }

        // Uses the same rule as the transfer loop, so the cache gets exactly one slot per item
        // moved.
        int numToDrop = GetDropCount(startSlot, endSlot);

        if (numToDrop == 0)
        {
            return null;
        }

        SuspendSync();

        IStorable items = CreateDropCache();
        items.Capacity = numToDrop;
        for (int i = 0; i <= endSlot; i++)
        {
            ItemInstance item = GetSlot(i);

            if (item == null)
            {
                continue;
            }

            if(item.Item.WillDropOnDeath || i >= startSlot || Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode == EServerPlayerLootMode.Everything)
            {
                items.GiveItemServer(Items[i]);
                Items[i] = null;
            }
        }

        ResumeSync();

        return items;
    }

    //<drop up to numSlots random slots <= startSlot>
    public void DropSlotsWithRandomDrops(int startSlot, int endSlot, int randomDropCount)
    {
        // After DropSlots, up to randomDropCount random occupied slots below startSlot go into the
        // same cache, or into a new one if DropSlots made none, and the cache's Capacity grows by
        // that number. Example: a count of 2 with slots 1, 4 and 6 occupied moves two of them.
        IStorable loot = DropSlots(startSlot, endSlot);
        if (randomDropCount == 0)
            return;

        List<int> validSlotsForRandom = new List<int>();
        // Slots DropSlots already emptied read as null here and are skipped.
        for (int i = 0; i < startSlot; i++)
        {
            ItemInstance item = GetSlot(i);

            if (item != null)
            {
                validSlotsForRandom.Add(i);
            }
        }

        if (validSlotsForRandom.Count == 0)
        {
            return;
        }

        validSlotsForRandom = validSlotsForRandom.Randomize().ToList();

        List<int> randomSlots = new List<int>();

        for (int i = 0; i < randomDropCount && i < validSlotsForRandom.Count; i++)
        {
            randomSlots.Add(validSlotsForRandom[i]);
        }

        SuspendSync();

        if (loot == null)
        {
            loot = CreateDropCache();
            loot.Capacity = randomSlots.Count;
        }
        else
        {
            loot.Capacity += randomSlots.Count;
        }

        for (int i = 0; i < randomSlots.Count; i++)
        {
            int slotNumber = randomSlots[i];

            ItemInstance item = GetSlot(slotNumber);

            if (item != null)
            {
                loot.GiveItemServer(Items[slotNumber]);
                Items[slotNumber] = null;
            }
        }

        ResumeSync();
    }

    private int GetDropCount(int startSlot, int endSlot)
    {
        EServerPlayerLootMode lootMode = Singleton<GameManager>.Instance.ServerConfig.PlayerLootMode;

        int numToDrop = 0;
        for (int i = 0; i <= endSlot; i++)
        {
            ItemInstance item = GetSlot(i);

            if (item == null)
            {
                continue;
            }

            if(item.Item.WillDropOnDeath || i >= startSlot || lootMode == EServerPlayerLootMode.Everything)
            {
                numToDrop++;
            }
        }

        return numToDrop;
    }

    public IStorable CreateDropCache()
    {
        // The cache spawns at the rotated DropOffset, and its rigidbody is placed there with zero
        // velocity before its Inventory is returned.
        var lootCache = Singleton<HNetworkManager>.Instance.NetInstantiate("WorldItemCache", transform.position + (transform.rotation * DropOffset), Quaternion.identity, GameManager.GetSceneTime());
        var componentById = lootCache.GetComponent<Rigidbody>();
        componentById.position = transform.position + (transform.rotation * DropOffset);
        componentById.velocity = Vector3.zero;

        return lootCache.GetComponent<Inventory>();
    }

    public virtual void SetEnabled(bool enabled)
    {
        
    }

    public ESlotType GetSlotType(int slotNumber)
    {
        ESlotType type;
        // Unrestricted slots report ESlotType.None.
        if (!SlotRestrictions.TryGetValue(slotNumber, out type))
        {
            return ESlotType.None;
        }

        return type;
    }

    public void DestroyAll()
    {
        // ResumeSync syncs once at the end; with DestroyOnEmpty on the server, the empty result
        // destroys the entity.
        SuspendSync();
        for (int i = 0; i < Capacity; i++)
        {
            Items[i] = null;
        }
        ResumeSync();
    }

    public IStorable DropAll()
    {
        //Send off for RPC
        if (Network.isClient)
        {
            this.RPC("RPCDropAll", RPCMode.Server);
            return null;
        }

        // Read-only and write-only slots never drop; if nothing else is occupied, no cache is
        // spawned.
        bool hasItem = false;
        for (int slot = 0; slot < Capacity; slot++)
        {
            var item = GetSlot(slot);
            if (item != null && !IsReadOnly(slot) && !IsWriteOnly(slot))
            {
                hasItem = true;
                break;
            }
        }

        if (!hasItem)
        {
            return null;
        }

        SuspendSync();

        var loot = CreateDropCache();
        // The cache starts at full size so every item fits, then is cut to the number of items
        // moved. Example: 3 items from a 50-slot inventory leave a cache with Capacity 3.
        loot.Capacity = Capacity;
        int capacityTemp = 0;
        for (int slot = 0; slot < Capacity; slot++)
        {
            var item = GetSlot(slot);
            if (item != null && !IsReadOnly(slot) && !IsWriteOnly(slot))
            {
                capacityTemp++;
                loot.GiveItemServer(Items[slot]);
                Items[slot] = null;
            }
        }
        loot.Capacity = capacityTemp;

        ResumeSync();

        return loot;
    }

    [RPC]
    public void RPCDropAll(BitStream stream, NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            UnityEngine.Debug.Log("Client trying to do something its not allowed. 135");
            return;
        }

        DropAll();
    }

    public void ChangeCapacity(int newCapacity)
    {
        // Slots from newCapacity up to the old Capacity are refilled into the smaller range
        // through GiveItemServer, which already sees the new Capacity. Anything that does not fit
        // is spawned in the world. Growing the capacity moves nothing.
        SuspendSync();

        var items = Items;

        int oldCapacity = Capacity;
        Capacity = newCapacity;

        for (int i = newCapacity; i < oldCapacity; i++)
        {
            if (items[i] == null)
            {
                continue;
            }


            if (!GiveItemServer(items[i]))
            {
                GlobalItemManager.SpawnWorldItem(items[i], this);
            }

            items[i] = null;
        }

        // A buffered RPC is also delivered to players who connect later, so they receive the new
        // capacity.
        this.RPC("ChangeStoreCapacity", RPCMode.OthersBuffered, newCapacity);
        ResumeSync();
    }

    [RPC]
    public virtual void ChangeStoreCapacity(int newCapacity)
    {
        // The server already set Capacity in ChangeCapacity; clients copy it and invalidate.
        if (Network.isServer)
        {
            return;
        }

        Capacity = newCapacity;
        Invalidate();
    }

    /// <summary>
    /// Saves in the same format used for network sync.
    /// </summary>
    public void Serialize(BitStream stream)
    {
        WriteItemsToStream(stream);
    }

    public void DeSerialize(BitStream stream, string legacyClass = "")
    {
        // legacyClass is not read. ReadItemsFromStream already checks slot validity, and the check
        // runs again here before Invalidate.
        ReadItemsFromStream(stream);
        CheckSlotValidity();
        Invalidate();
    }

    //In the case of something like invector switching us to another
    //suit of armor, we will have items thrown into the wrong slot types.
    //in this case we will just try to give ourselves our items again.
    //the valid slot will be changed by then and we should end up
    //back in our origional state. This is called whenever we change
    //our inventory state
    private void CheckSlotValidity()
    {
        // For each restricted slot whose item has the wrong type, the slot is cleared and the same
        // item and amount are given back to this inventory through GlobalItemManager. Only Items
        // changes, so looping over the dictionary stays valid.
        foreach(var slot in SlotRestrictions)
        {
            var item = Items[slot.Key];
            if(item != null && !item.Item.IsSlotType(slot.Value))
            {
                Debug.Log("Item in wrong slot type giving again " + slot.Key);
                Items[slot.Key] = null;
                Singleton<GlobalItemManager>.Instance.GiveItem(item.Item, item.StackSize, this);
            }
        }
    }
}
