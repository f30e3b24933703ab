/*
 * Wheel attachment that ties its slot to one wheel through
 * VehicleAttachmentManager.GetWheelIndexMap. On clients, equipping hides that slot's drum brake
 * mesh and sets the visual wheel radius. On the server, it sets the collider radius and enables
 * the collider. Unequipping shows the drum brake again and disables the collider.
 */
using UnityEngine;

public class VehicleAttachmentWheelItem : VehicleAttachmentBaseItem<VehicleAttachmentWheelItem, VehicleAttachmentItemBaseEquippedState>
{
	/// <summary>
	/// The radius stays 0.40 unless Radius is chained after construction.
	/// </summary>
	private float _radius = .40f;

	public VehicleAttachmentWheelItem(int itemId, string name, string iconName)
		: base(itemId, name, iconName)
	{
		SetDescriptiveCategory("Items/Categories/Wheel");
	}

	protected override void EquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		// Disable DrumBrake
		state.AttachmentManager.SetAttachmentVisible(EVehicleAttachment.DrumBrake, false, slotNumber);

		int wheelMap = state.AttachmentManager.GetWheelIndexMap(slotNumber);
		// ClientWheelData.SetRadius clamps this to the wheel's MaxRadius, and unequipping does not
		// change it back.
		state.ClientSimple.SetWheelRadius(wheelMap, _radius);
	}

	public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
	{
		// do nothing
	}

	protected override void UnEquipProxy(EquippedHandlerProxy player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		// Enable DrumBrake
		state.AttachmentManager.SetAttachmentVisible(EVehicleAttachment.DrumBrake, true, slotNumber);
	}

	protected override void EquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		int wheelIndex = state.AttachmentManager.GetWheelIndexMap(slotNumber);
		CustomWheelCollider collider = state.Motor.GetWheel(wheelIndex);
		// The collider is 0.05 larger than the visual wheel, so the default 0.40 gives 0.45.
		collider.Radius = _radius + 0.05f;
		collider.SetEnabled(true);
	}

	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
		// do nothing
	}

	protected override void UnEquipServer(EquippedHandlerServer player, VehicleAttachmentItemBaseEquippedState state, int slotNumber)
	{
		int wheelIndex = state.AttachmentManager.GetWheelIndexMap(slotNumber);
		state.Motor.GetWheel(wheelIndex).SetEnabled(false);
	}


	public VehicleAttachmentWheelItem Radius(float radius)
	{
		_radius = radius;
		return this;
	}
}
