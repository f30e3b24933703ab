/*
 * Handles equipment on the owning side. Equipping first unequips whatever occupies the target,
 * stores the new instance, then calls the item's EquipOwner with a flag that is true for gear and
 * false for the held item. UpdateEquiptment forwards each tick, with the input controls, to the
 * held item, and the RPC copies an aux byte onto that item on clients.
 */
using uLink;

public class EquippedHandlerOwner : EquippedHandlerBase
{
    public override void EquipGear(int slotNumber, ItemInstance instance)
	{
        // Clears the slot first so the previous gear gets its UnEquipOwner call before it is
        // replaced; the slot must already be a key in _equippedGear.
        UnEquipGear(slotNumber);

        _equippedGear[slotNumber] = instance;
        
        instance.Item.EquipOwner(this, slotNumber, true);
	}
	
    public override void UnEquipGear(int slotNumber)
	{
        if (_equippedGear[slotNumber] != null)
		{
            _equippedGear[slotNumber].Item.UnEquipOwner(this, slotNumber, true);
            _equippedGear[slotNumber] = null;			
        }
	}

	public override void EquipItem(int slotNumber, ItemInstance instance, byte sessionid)
	{
		UnEquipItem(slotNumber);
		_equippedItem = instance;
		_currentSlot = slotNumber;

		_equippedItem.Item.EquipOwner(this, slotNumber, false);
		// The session id is set after EquipOwner runs, so during that call EquipSessionId still
		// holds the previous session.
		EquipSessionId = sessionid;
	}
	
	public override void UpdateEquiptment(float timeDelta, ref InputControls controls)
	{
		if(_equippedItem != null)
		{
			_equippedItem.Item.UpdateEqippedOwner(timeDelta, _equippedItem, this, ref controls, _currentSlot, false);
		}
	}
	
	public override void UnEquipItem(int slotNumber)
	{
		if (_equippedItem != null)
		{
			_equippedItem.Item.UnEquipOwner(this, slotNumber, false);
		}
			
		_equippedItem = null;
		// The slot is recorded even when nothing was held, so GetEquippedSlotNumber reports the
		// last slot touched.
		_currentSlot = slotNumber;
	}
	
	public int GetEquippedSlotNumber()
	{
		return _currentSlot;
	}

    [RPC]
    void AuxUpdateClient(byte data)
    {
        // don't need to do this on the server.
        if (Network.isServer)
        {
            return;
        }

        // set the aux value.
        if (_equippedItem != null)
        {
            _equippedItem.AuxData = data;
        }
    }
}
