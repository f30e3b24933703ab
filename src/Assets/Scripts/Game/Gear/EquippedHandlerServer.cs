/*
 * Server-side tracking of which hotbar item and which gear a player has equipped, sent to the
 * network as scheduled events. Input handled in Think and storage changes handled in
 * StorageInvalidated update a pending selection (_pendingSlot, _pendingEquippedItem,
 * _equippedGearPending) and set _dirtyEquip. Notify then compares the pending state with the
 * last-sent copies, queues equip or unequip events through networkManager, and updates those
 * copies so each change is sent once. EquipItem and EquipGear, with their unequip counterparts,
 * apply an item's server-side effects through its EquipServer and UnEquipServer. Notify depends on
 * the gear dictionaries and storage hook that Awake sets up.
 */
using System;
using System.Collections.Generic;
using Rewired;

using Assets.Scripts.Core;

using UnityEngine;

public class EquippedHandlerServer : EquippedHandlerBase
{
    /// <summary>
    /// Bounds for hotbar selection: SelectSlotSafe rejects slots outside them and the mouse wheel
    /// wraps within them, so bounds of 0 and 7 give eight slots.
    /// </summary>
    public int MinEquippableSlot = 0;
    public int MaxEquippableSlot = 7;

    private IStorable _storage;

    /// <summary>
    /// -1 means no slot has been picked yet, and StorageInvalidated returns early while it holds
    /// that value. The _last fields hold what Notify last sent, so any difference from the pending
    /// value means an event is due.
    /// </summary>
    private int _pendingSlot = -1;
    private int _lastPendingSlot = -1;
    private ItemInstance _pendingEquippedItem;
    private ItemInstance _lastPendingEquippedItem;
    /// <summary>
    /// Keyed by gear slot number: the pending map follows storage and the last map follows what was
    /// sent.
    /// </summary>
    private readonly Dictionary<int, ItemInstance> _equippedGearPending;
    private readonly Dictionary<int, ItemInstance> _lastEquippedGearPending; 
    private Transform camTransform;
    private byte _nextSessionId;
    /// <summary>
    /// Set by every change to the pending state; Notify does nothing while it is false.
    /// </summary>
    private bool _dirtyEquip;

    public EquippedHandlerServer()
    {
        _equippedGearPending = new Dictionary<int, ItemInstance>();
        _lastEquippedGearPending = new Dictionary<int, ItemInstance>();
    }

    public override void Awake()
    {
        base.Awake();

        // NotifyGearSlot reads both maps at each EquiptmentSlots entry, so they are filled here
        // before any Notify.
        CreateGearDictionary( _equippedGearPending );
        CreateGearDictionary( _lastEquippedGearPending );

        _storage = this.GetComponentByInterface<IStorable>();
        // Storage changes reach StorageInvalidated, which refreshes the pending state and calls
        // Notify.
        _storage.Invalidated += new InvalidatedEventHandler(StorageInvalidated);
        _currentSlot = 0;
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        var camPosition = this.GetComponentInChildren<CamPosition>();
        _pendingSlot = -1;
        _lastPendingSlot = -1;
        _pendingEquippedItem = null;
        _lastPendingEquippedItem = null;
        if (camPosition)
        {
            camTransform = camPosition.gameObject.transform;
        }
        // After this reset the pending and last-sent values are equal, so this Notify sends no
        // item event; only gear slots whose pending and last entries differ are sent.
        _dirtyEquip = true;
        
        Notify();
    }

    public IStorable GetStorage()
    {
        return _storage;
    }

    /// <summary>
    /// Sends nothing unless something was marked dirty, and clears the flag afterwards so repeated
    /// calls cost nothing.
    /// </summary>
    public void Notify()
    {
        if (_dirtyEquip)
        {
            NotifyEquippedItem();
            for(int i = 0; i < EquiptmentSlots.Length; i++)
            {
                NotifyGearSlot( EquiptmentSlots[i] );
            }
            _dirtyEquip = false;
        }
    }

    public void OnDestroy()
    {
        // Lets the held item run its server-side unequip logic before the handler goes away.
        UnEquipItem(_currentSlot);
    }

    private void NotifyEquippedItem()
    {
        if ( !UsesEquippedItem ) return;
        
        // Compares both item reference and slot with what was last sent, so moving the same item
        // to another slot still counts as a change.
        if (_pendingEquippedItem != _lastPendingEquippedItem || _pendingSlot != _lastPendingSlot)
        {
            if (_pendingEquippedItem != null)
            {
                // The event is scheduled NetEventFutureTickOffset ticks after the current entity
                // time.
                networkManager.AddEvent(new NetworkEventEquipItem()
                    { EquippedItem = _pendingEquippedItem, SlotNumber = _pendingSlot, 
                      ExecutionTime = networkManager.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset, ExecuteLate = true,
                      SessionId = _nextSessionId }, true, 1);

                // Session ids cycle from 0 to 199: after 199 the next one is (199 + 1) % 200 = 0.
                // Only equip events carry one.
                _nextSessionId = (byte)((_nextSessionId + 1) % 200);
            }
            else
            {
                networkManager.AddEvent(new NetworkEventUnequipItem()
                {
                    SlotNumber = _pendingSlot,
                    ExecutionTime = networkManager.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset, ExecuteLate = true
                }, true, 1);
            }

            _lastPendingEquippedItem = _pendingEquippedItem;
            _lastPendingSlot = _pendingSlot;
        }
    }


    private void NotifyGearSlot(int slotNumber)
    {
        // Compared by reference, so a different instance in the same slot is sent as a new equip.
        if ( _equippedGearPending[ slotNumber ] != _lastEquippedGearPending[ slotNumber ] )
        {
            if ( _equippedGearPending[ slotNumber ] != null )
            {
                networkManager.AddEvent( new NetworkEventEquipGear()
                {
                    EquippedItem = _equippedGearPending[ slotNumber ],
                    SlotNumber = slotNumber,
                    ExecutionTime = -1,
                    ExecuteLate = true
                },
                true,
                slotNumber );
            }
            else
            {
                networkManager.AddEvent( new NetworkEventUnequipGear()
                {
                    SlotNumber = slotNumber,
                    ExecutionTime = -1,
                    ExecuteLate = true
                },
                true,
                slotNumber );
            }

            _lastEquippedGearPending[ slotNumber ] = _equippedGearPending[ slotNumber ];
        }
    }

    /// <summary>
    /// Marks the current pending item and slot as already sent, so the next Notify queues no item
    /// event for them.
    /// </summary>
    public void PreNotify()
    {
        _lastPendingEquippedItem = _pendingEquippedItem;
        _lastPendingSlot = _pendingSlot;
    }

    public int GetEquippedSlotNumber()
    {
        return _currentSlot;
    }

    public override void EquipGear(int slotNumber, ItemInstance instance)
    {
        // Runs the previous occupant's unequip logic before the new item's equip logic; instance
        // must be non-null because its Item is used directly.
        UnEquipGear(slotNumber);
        _equippedGear[slotNumber] = instance;
        instance.Item.EquipServer(this, slotNumber, true);
    }

    public override void UnEquipGear(int slotNumber)
    {
        if (_equippedGear[slotNumber] != null)
        {
            _equippedGear[slotNumber].Item.UnEquipServer(this, slotNumber, true);
            _equippedGear[slotNumber] = null;
        }
    }

    public override void EquipItem(int slotNumber, ItemInstance instance, byte sessionId)
    {
        // The equipped item is read from storage at slotNumber. If that slot is empty, nothing is
        // equipped and _currentSlot keeps the slotNumber set by UnEquipItem.
        UnEquipItem(slotNumber);
        EquipSessionId = sessionId;
        _equippedItem = _storage.GetSlot(slotNumber);
        if (_equippedItem != null)
        {
            _currentSlot = slotNumber;
            _equippedItem.Item.EquipServer(this, slotNumber, false);
        }
    }

    public override void UpdateEquiptment(float timeDelta, ref InputControls controls)
    {
    }

    public override void UnEquipItem(int slotNumber)
    {
        if (_equippedItem != null)
        {
            _equippedItem.Item.UnEquipServer(this, slotNumber, false);
        }
        _dirtyEquip = true;
        _equippedItem = null;
        // The current slot moves to slotNumber even though nothing is held now.
        _currentSlot = slotNumber;
    }

    public void Think(float tickSize, ref InputControls input)
    {
        if ( !UsesEquippedItem )
        {
            Notify();
            return;
        }

        if (!_equipOverride)
        {
            // Hotbar buttons 1 to 8 map to slots 0 to 7, and the lowest pressed button wins
            // because of the break.
            for( int i = 0; i < 8; i++ )
            {
                if( input.GetHotbarButton( i+1 ))
                {
                    SelectSlotSafe( i );
                    break;
                }
            }

            // If both wheel directions arrive in one tick, the increment runs first and the
            // decrement starts from whatever pending slot it left.
            if (input.MouseWheelDown)
            {
                IncrementSlot();
            }
            if (input.MouseWheelUp)
            {
                DecrementSlot();
            }

            if (input.DropItem && _pendingEquippedItem != null)
            {
                // Drops the contents of the pending slot at the player's position, using the
                // forward direction of the camera transform found in NetworkStart.
                _storage.DropSlot(_pendingSlot, transform.position, camTransform.TransformDirection(Vector3.forward));
            }
        }

        if (_equippedItem != null)
        {
            // The per-tick update runs on the item equipped in _currentSlot, which can differ from
            // the pending selection.
            _equippedItem.Item.UpdateEquippedServer(tickSize, _equippedItem, this, ref input, _currentSlot, false);
        }

        Notify();
    }

    /// <summary>
    /// Notifies equipment handler of upstream changes that don't use the Storable invalidation event
    /// </summary>
    public void AggressiveInvalidate()
    {
        // Forces a fresh comparison even when the storage raised no Invalidated event.
        _dirtyEquip = true;
        UpdatePendingGear();
        Notify();
    }

	private void StorageInvalidated(IStorable storable, System.EventArgs e)
	{
        // While no hotbar slot has been picked, this returns before the gear refresh as well.
        if ( UsesEquippedItem && _pendingSlot == -1 )
        {
            return;
        }

        if (!_equipOverride && UsesEquippedItem)
        {
            // Re-reads the pending slot, so an item moved into or out of it changes what is sent.
            var inst = _storage.GetSlot(_pendingSlot);
            if (inst != _pendingEquippedItem)
            {
                _pendingEquippedItem = inst;
                _dirtyEquip = true;
            }
        }

        // While gear is overridden, the pending gear stays as OnOverrideEquip left it.
        if ( !_gearOverride )
        {
            UpdatePendingGear();
        }

        Notify();
	}

    private void UpdatePendingGear()
    {
        for ( int i=0; i<EquiptmentSlots.Length; i++ )
        {
            var inst = _storage.GetSlot( EquiptmentSlots[i] );

            // Reference comparison: only a different instance marks the handler dirty.
            if ( inst != _equippedGearPending[ EquiptmentSlots[i] ] )
            {
                _equippedGearPending[ EquiptmentSlots[i] ] = inst;
                _dirtyEquip = true;
            }
        }
    }

    public void SelectSlotSafe(int slotNumber)
    {
        // Picking the slot that is already pending with an item does nothing.
        if (_pendingEquippedItem != null && _pendingSlot == slotNumber)
        {
            return;
        }

        if (slotNumber < MinEquippableSlot || slotNumber > MaxEquippableSlot)
        {
            return;
        }

        var inst = _storage.GetSlot(slotNumber);

        _dirtyEquip = true;

        // An empty slot is still selected: the pending item becomes null and the slot moves, so
        // Notify sends an unequip for that slot.
        if (inst == null)
        {
            UnequipCurrent();
            _pendingSlot = slotNumber;
            return;
        }

        SelectSlot(slotNumber);
    }

    private void SelectSlot(int slotNumber)
    {
        if (_pendingSlot == slotNumber && _pendingEquippedItem != null)
        {
            return;
        }

        UnequipCurrent();
        
        _pendingEquippedItem = _storage.GetSlot(slotNumber);
        // Stored through a byte cast, so slots from 0 to 255 keep their value.
        _pendingSlot = (byte)slotNumber;
    }

    private void IncrementSlot()
    {
        // Wraps past the top: with bounds 0 and 7, totalDistance is 8, so slot 7 gives 8 - 8 = 0.
        // From the unselected value -1, the byte cast yields 0.
        byte totalDistance = (byte) (MaxEquippableSlot - MinEquippableSlot + 1);
        byte nextSlot = (byte)(_pendingSlot + 1);
        nextSlot = (byte)((nextSlot > MaxEquippableSlot) ? nextSlot - totalDistance : nextSlot);
        SelectSlotSafe(nextSlot);
    }

    private void DecrementSlot()
    {
        int totalDistance = MaxEquippableSlot - MinEquippableSlot + 1;
        // Wraps past the bottom: with bounds 0 and 7, slot 0 gives -1 + 8 = 7, and the unselected
        // value -1 gives -2 + 8 = 6.
        int nextSlot = _pendingSlot - 1;
        nextSlot = (nextSlot < MinEquippableSlot) ? nextSlot + totalDistance : nextSlot;
        SelectSlotSafe(nextSlot);
    }
    
    private void UnequipCurrent()
    {
        // Only the pending item is cleared; changing _pendingSlot is left to the caller.
        _pendingEquippedItem = null;
        _dirtyEquip = true;
    }

    public void AuxSync()
    {
        // Sends the equipped item's AuxData to the owning client, or 0 when nothing is held.
        RPC("AuxUpdateClient", uLink.RPCMode.Owner, _equippedItem == null ? (byte)0 : _equippedItem.AuxData );
    }

    protected override void OnOverrideEquip(bool value, bool weaponOnly)
    {
        // Gear changes only when the override is not weapon-only. Ending the override reloads
        // pending gear from storage, and starting it nulls the pending entries so a later Notify
        // sends unequips.
        if (!weaponOnly)
        {
            if (!value)
            {
                UpdatePendingGear();
            }
            else
            {
                for (int i = 0; i < _equippedGearPending.Count; i++)
                {
                    _equippedGearPending[i] = null;
                }
                _dirtyEquip = true;
            }
        }

        if (!value)
        {
            // Ending the override reselects the current slot, which restores the pending item from
            // storage; starting it clears the pending item.
            SelectSlotSafe(_currentSlot);
        }
        else
        {
            UnequipCurrent();
        }
    }
}
