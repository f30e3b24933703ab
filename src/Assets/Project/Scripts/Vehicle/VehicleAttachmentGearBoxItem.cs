/*
 * Gearbox attachment: on server equip it passes its configured gear count to the vehicle motor and
 * marks the vehicle as having a gearbox. Unequip clears the flag but leaves the gear count as it
 * was set.
 */
using UnityEngine;

public class VehicleAttachmentGearBoxItem : VehicleAttachmentBaseItem<VehicleAttachmentGearBoxItem, VehicleAttachmentItemBaseEquippedState>
{
	/// <summary>
	/// Defaults to 4 gears; GearCount overrides this and returns the item so the call can be
	/// chained.
	/// </summary>
	private int _gearCount = 4;

	public VehicleAttachmentGearBoxItem(int itemId, string name, string iconName)
		: base(itemId, name, iconName)
	{
	}

	public VehicleAttachmentGearBoxItem GearCount(int gearCount)
	{
		_gearCount = gearCount;
		return this;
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
		// The motor comes from the state built by the base class and may be absent; the gearbox
		// flag is still set without it.
		if (state.Motor != null)
		{
			state.Motor.SetGearCount(_gearCount);
		}
		SetHasGearbox(player, true);
	}

	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	protected override void UnEquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		SetHasGearbox(player, false);
	}

	private static void SetHasGearbox(EquippedHandlerServer player, bool hasGearbox)
	{
		// Same lookup as the engine item: the interface controller comes first, and
		// VehicleMotorEdy is used only as a fallback.
		IVehicleController controller = player.GetComponentByInterface<IVehicleController>();
		if (controller != null)
		{
			controller.SetHasGearbox(hasGearbox);
			return;
		}

		VehicleMotorEdy edy = player.GetComponent<VehicleMotorEdy>();
		if (edy != null)
		{
			edy.SetHasGearbox(hasGearbox);
		}
	}
}
