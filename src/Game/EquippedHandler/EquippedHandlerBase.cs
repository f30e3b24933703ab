/*
 * Holds the shared state and helpers for a networked entity's equipment: one held item with its
 * slot, and a gear dictionary keyed by the slot numbers listed in EquiptmentSlots. Subclasses
 * implement the equip, unequip and per-tick calls for the owning side or a proxy. Awake fills the
 * gear dictionary, and OnNetInstantiate resets every field when the entity is
 * network-instantiated. EquipSessionId is stamped onto outgoing equip events. SetEquipOverride
 * records the override flags and then hands off to OnOverrideEquip so subclasses can react.
 */
using System;
using System.Collections.Generic;

public abstract class EquippedHandlerBase : NetworkEntityComponentBase
{
    /// <summary>
    /// Slot numbers that become the keys of _equippedGear; the handlers index _equippedGear by slot
    /// directly, so a gear slot not listed here has no entry to read.
    /// </summary>
    public int[] EquiptmentSlots;
    public object EquippedState;
    public Dictionary<int, object> EquippedGearState;
    
	protected ItemInstance _equippedItem;
    protected Dictionary<int, ItemInstance> _equippedGear;
    protected int _currentSlot;
	
    [NonSerialized]
    public byte EquipSessionId;
    protected bool _equipOverride;
    protected bool _gearOverride;
    
    public bool UsesEquippedItem = true;
    
    public abstract void EquipGear (int slotType, ItemInstance instance);
    public abstract void UnEquipGear (int slotType);
    public abstract void EquipItem (int slotNumber, ItemInstance instance, byte sessionId);
    public abstract void UpdateEquiptment (float timeDelta, ref InputControls controls);
    public abstract void UnEquipItem (int slotNumber);
    
    protected EquippedHandlerBase()
    {
        _equippedGear = new Dictionary<int, ItemInstance>();
        EquippedGearState = new Dictionary<int, object>();
    }
    
    public virtual void Awake()
    {
        CreateGearDictionary(_equippedGear);
    }
    
    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();

        EquipSessionId = 0;
        _currentSlot = 0;
        _equippedItem = null;
        // Each configured slot is reset to empty rather than removed, so later lookups by slot
        // number still find a key.
        for (int index = 0; index < EquiptmentSlots.Length; index++)
        {
            _equippedGear[EquiptmentSlots[index]] = null;
        }

        EquippedState = null;
        _equipOverride = false;
        _gearOverride = false;

        EquippedGearState.Clear();
    }
    
    protected Dictionary<int, ItemInstance> CreateGearDictionary(Dictionary<int, ItemInstance> gear)
    {
        gear.Clear();
        for (int index = 0; index < EquiptmentSlots.Length; index++)
        {
            gear[EquiptmentSlots[index]] = null;
        }
        return gear;
    }

    public ItemInstance GetEquippedItem()
    {
        return _equippedItem;
    }

    public void AddEquipNetworkEvent(NetworkEvent newEvent, bool reliable = true)
    {
        // Overwrites any SessionId already on the event with the current equip session before
        // handing it to the network manager.
        newEvent.SessionId = EquipSessionId;
        networkManager.AddEvent(newEvent, reliable, -1);
    }

    public void SetEquipOverride(bool isOverriden, bool weaponOnly = true)
    {
        _equipOverride = isOverriden;
        // The gear flag changes only when weaponOnly is false, so SetEquipOverride(false, true)
        // leaves a gear override in place, while (true, false) sets both flags.
        if (!weaponOnly)
        {
            _gearOverride = isOverriden;
        }

        OnOverrideEquip(isOverriden, weaponOnly);
    }
    
    protected virtual void OnOverrideEquip(bool value, bool weaponOnly)
    {
        //this function is intended for override, dont do anything here
    }
}
