/*
 * Suspension attachment that, on the server, writes its stiffness, damping and travel into every
 * wheel collider of the suspension group mapped to its slot, and writes fixed values back on
 * unequip. Values are set by chaining Stiffness, DampRate and Distance after construction; any
 * left unset stays 0. The client-side proxy hooks do nothing.
 */
using UnityEngine;

public class VehicleAttachmentSuspensionItem : VehicleAttachmentBaseItem<VehicleAttachmentSuspensionItem, VehicleAttachmentItemBaseEquippedState>
{
	private float _stiffNess;
	private float _dampRate;
	private float _distance;
	
	public VehicleAttachmentSuspensionItem(int itemId, string name, string iconName)
		: base(itemId, name, iconName)
	{
		SetDescriptiveCategory("Items/Categories/Suspension");
	}

	protected override void EquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}

	public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
	{

	}

	protected override void UnEquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}

	protected override void EquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		// The mapping's wheel indices index into the motor's wheels through GetWheel.
		SuspensionGroupMapping mapping = state.AttachmentManager.GetSuspensionGroupMapping(slotNumber);
		for (int i = 0; i < mapping.WheelIndexList.Length; i++)
		{
			CustomWheelCollider wheel = state.Motor.GetWheel(mapping.WheelIndexList[i]);
			wheel.SuspensionSpring = _stiffNess;
			wheel.SuspensionDampening = _dampRate;
			wheel.SuspensionDistance = _distance;
		}
	}

	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{

	}

	protected override void UnEquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	    // reset suspension
	    SuspensionGroupMapping mapping = state.AttachmentManager.GetSuspensionGroupMapping(slotNumber);
	    for(int i=0;i<mapping.WheelIndexList.Length;i++)
	    {
	        CustomWheelCollider wheel = state.Motor.GetWheel(mapping.WheelIndexList[i]);
	        // These are fixed values (spring 9000, damping 200, distance 0.01), not the values the
	        // wheel had before equip.
	        wheel.SuspensionSpring = 9000;
	        wheel.SuspensionDampening = 200;
	        wheel.SuspensionDistance = .01f;
	    }
	}

	/// <summary>
	/// Each setter returns this so they chain, e.g. new VehicleAttachmentSuspensionItem(id, name,
	/// icon).Stiffness(12000).DampRate(300).Distance(0.2).
	/// </summary>
	public VehicleAttachmentSuspensionItem Stiffness(float stiffness)
	{
		_stiffNess = stiffness;
		return this;
	}

	public VehicleAttachmentSuspensionItem DampRate(float dampRate)
	{
		_dampRate = dampRate;
		return this;
	}

	public VehicleAttachmentSuspensionItem Distance(float distance)
	{
		_distance = distance;
		return this;
	}


}
