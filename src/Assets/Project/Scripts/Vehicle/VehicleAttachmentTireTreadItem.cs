/*
 * Tire tread attachment whose equip, unequip and update hooks are all empty, so equipping it
 * changes neither the client visuals nor the server wheel colliders; whatever it does comes from
 * VehicleAttachmentBaseItem.
 */
using UnityEngine;

public class VehicleAttachmentTireTreadItem : VehicleAttachmentBaseItem<VehicleAttachmentTireTreadItem, VehicleAttachmentItemBaseEquippedState>
{
	public VehicleAttachmentTireTreadItem(int itemId, string name, string iconName)
		: base(itemId, name, iconName)
	{
	}

	protected override void EquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}

	public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
	{
		// do nothing
	}

	protected override void UnEquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}

	/// <summary>
	/// Unlike the wheel and suspension items, server equip leaves the wheel colliders untouched.
	/// </summary>
	protected override void EquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}

	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
		// do nothing
	}

	protected override void UnEquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
	}
}
