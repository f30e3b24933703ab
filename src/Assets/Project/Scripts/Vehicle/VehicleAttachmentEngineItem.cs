/*
 * Engine attachment: on server equip it marks the vehicle as having an engine and clears that on
 * unequip, while the proxy and per-frame hooks do nothing.
 */
using UnityEngine;

public class VehicleAttachmentEngineItem : VehicleAttachmentBaseItem<VehicleAttachmentEngineItem, VehicleAttachmentItemBaseEquippedState>
{
	public VehicleAttachmentEngineItem(int itemId, string name, string iconName)
		: base(itemId, name, iconName)
	{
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
		// By this point the base class has already applied the item's effects to the vehicle's
		// stats.
		SetHasEngine(player, true);
	}

	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	protected override void UnEquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		SetHasEngine(player, false);
	}

	/// <summary>
	/// Prefers a controller found by interface and stops there; only without one does it fall back
	/// to a VehicleMotorEdy component, and with neither the call has no effect.
	/// </summary>
	private static void SetHasEngine(EquippedHandlerServer player, bool hasEngine)
	{
		IVehicleController controller = player.GetComponentByInterface<IVehicleController>();
		if (controller != null)
		{
			controller.SetHasEngine(hasEngine);
			return;
		}

		VehicleMotorEdy edy = player.GetComponent<VehicleMotorEdy>();
		if (edy != null)
		{
			edy.SetHasEngine(hasEngine);
		}
	}
}
