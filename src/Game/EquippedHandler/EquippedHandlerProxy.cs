/// <summary>
/// Proxy-side counterpart of the owner handler, routing the same equip, unequip and per-tick calls
/// to the item's proxy methods instead; the per-tick update does not pass input controls.
/// </summary>
public class EquippedHandlerProxy : EquippedHandlerBase
{
	public override void EquipGear(int slotNumber,  ItemInstance instance)
	{
        // unequip the gear in this slot.
        UnEquipGear(slotNumber);

        _equippedGear[slotNumber] = instance;
		
        instance.Item.EquipProxy(this, slotNumber, true);
	}
	
    public override void UnEquipGear(int slotNumber)
	{
        if (_equippedGear[slotNumber] != null)
        {
            _equippedGear[slotNumber].Item.UnEquipProxy(this, slotNumber, true);
            _equippedGear[slotNumber] = null;
        }
	}

	public override void EquipItem(int slotNumber, ItemInstance instance, byte sessionId)
	{
        UnEquipItem(slotNumber);
		
        // was getting out of sync and this seem to be good
        EquipSessionId = sessionId;
        
        _equippedItem = instance;
		_currentSlot = slotNumber;
		
        _equippedItem.Item.EquipProxy(this, slotNumber, false);
    }
    
    public override void UpdateEquiptment (float timeDelta, ref InputControls controls)
    {
        if (_equippedItem != null)
        {
            // The controls parameter only matches the base signature and is not forwarded.
            _equippedItem.Item.UpdateEqippedProxy(timeDelta, _equippedItem, this, _currentSlot, false);
        }
    }
	
	public override void UnEquipItem(int slotNumber)
	{
        if (_equippedItem != null)
        {
            _equippedItem.Item.UnEquipProxy(this, slotNumber, false);
            _equippedItem = null;
        }
        // Recorded whether or not an item was held, matching the owner handler.
        _currentSlot = slotNumber;
	}
	
	public int GetEquippedSlotNumber()
	{
		return _currentSlot;
	}
}
