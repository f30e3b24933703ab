/*
 * Two-wheeled vehicle controller that wakes its rigidbody when someone enters the seat and counts
 * as kitted out only once at least two wheel items are fitted.
 */
using UnityEngine;

public class VehicleController2Wheel : VehicleControllerBase
{

	protected override void Awake()
	{
		base.Awake();
		ThisSeat.OnEnter += OnEnter;
	}

	private void OnEnter()
	{
		_rigidbody.WakeUp();
	}

	public override bool IsKittedOut()
	{
		bool canDrive = base.IsKittedOut();
		if(canDrive)
		{
			int wheelCount = 0;
			// Counts wheel items in the slots below GetInventoryStartingSlot, skipping empty ones.
			// Fewer than two makes the vehicle unfit even when the base check passes.
			for(int i = 0; i < _storage.GetInventoryStartingSlot(); i++)
			{
				ItemInstance slot = _storage.GetSlot(i);
				if(slot == null)
				{
					continue;
				}

				VehicleAttachmentWheelItem wheel = slot.Item as VehicleAttachmentWheelItem;
				if(wheel != null)
				{
					wheelCount++;
				}	
			}
			
			if(wheelCount < 2)
			{
				return false;
			}
		}	
		return canDrive;
	}
}
