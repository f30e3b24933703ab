/*
 * Base for items fitted into a vehicle's gear slots. Item definitions are configured through
 * fluent setters for effects, mesh attachment and damage multiplier, each returning the leaf type.
 * On server equip a per-slot state holding the vehicle's components is built, the effects are
 * applied to its stats, and then the subclass hook runs; proxy equip shows the attachment mesh
 * instead. Unequip runs the subclass hook first, then removes the effects or hides the mesh, then
 * destroys the state. The owner-side calls are empty.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

/// <summary>
/// The self-referencing TLeafClass constraint lets the setters return the concrete type, so a chain
/// like new VehicleAttachmentGearBoxItem(...).AddEffect(e).GearCount(6) compiles because AddEffect
/// returns the gearbox type.
/// </summary>
public abstract class VehicleAttachmentBaseItem<TLeafClass, TEquippedState> : BaseItem<TLeafClass, TEquippedState>, INetSerialiable<EItemStateType>, IItem, IVehicleAttachmentItem
	where TLeafClass : VehicleAttachmentBaseItem<TLeafClass, TEquippedState>, IItem
	where TEquippedState : VehicleAttachmentItemBaseEquippedState, new()
{
	private readonly List<IEntityEffect> _entityEffects = new List<IEntityEffect>();
	private EVehicleAttachment _meshAttachment = EVehicleAttachment.None;
	private float _damageMultiplier = 1f;

	protected VehicleAttachmentBaseItem(int itemId, string nameKey, string iconName)
		: base(itemId, nameKey, iconName)
	{
	}

	public TLeafClass AddEffect(IEntityEffect effect)
	{
		_entityEffects.Add(effect);
		return (TLeafClass)this;
	}

	public TLeafClass MeshAttachment(EVehicleAttachment attachment)
	{
		_meshAttachment = attachment;
		return (TLeafClass)this;
	}

	public TLeafClass DamageMultiplier(float multiplier)
	{
		_damageMultiplier = multiplier;
		return (TLeafClass)this;
	}

	public float GetDamageMultiplier()
	{
		return _damageMultiplier;
	}

	public EntityEffectFluid GetFluidEffect(EEntityFluidEffectType type)
	{
		// Returns the first fluid effect of the requested type, or null; non-fluid effects are
		// skipped.
		for (int i = 0; i < _entityEffects.Count; i++)
		{
			EntityEffectFluid fluid = _entityEffects[i] as EntityEffectFluid;
			if (fluid != null && fluid.GetEffectType() == type)
			{
				return fluid;
			}
		}
		return null;
	}

	protected abstract void EquipServer(EquippedHandlerServer player, TEquippedState state, int slotNumber);
	protected abstract void UnEquipServer(EquippedHandlerServer player, TEquippedState state, int slotNumber);
	protected abstract void EquipProxy(EquippedHandlerProxy player, TEquippedState state, int slotNumber);
	protected abstract void UnEquipProxy(EquippedHandlerProxy player, TEquippedState state, int slotNumber);

	public abstract void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false);
	public abstract void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false);

	private TEquippedState CreateVehicleState(EquippedHandlerBase player, int slotNumber)
	{
		// Builds the per-slot state through the base item and fills in components found on the
		// handler's object; GetComponent yields null for a missing component, so the hooks check
		// these fields before use.
		TEquippedState state = CreateEquippedGearState(player, slotNumber);
		state.EntityManager = player.GetComponent<NetworkEntityManagerBase>();
		state.Motor = player.GetComponentByInterface<IVehicleMotor>();
		state.AttachmentManager = player.GetComponent<VehicleAttachmentManager>();
		state.Stats = player.GetComponent<EntityStats>();
		state.ClientSimple = player.GetComponent<VehicleClientSimple>();
		return state;
	}

	public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
		// Only gear-slot calls are handled; any other call returns before a state is created or
		// fetched.
		if (!gearSlot)
		{
			return;
		}

		TEquippedState state = CreateVehicleState(player, slotNumber);
		// Effects are applied with EHitboxItem.None and 1f, and all are applied before the
		// subclass hook runs.
		if (state.Stats != null)
		{
			for (int i = 0; i < _entityEffects.Count; i++)
			{
				_entityEffects[i].Apply(state.Stats, EHitboxItem.None, 1f);
			}
		}
		EquipServer(player, state, slotNumber);
	}

	public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		// Fetches the slot's existing state; the order mirrors equip in reverse: subclass hook,
		// effect removal, then state destruction.
		TEquippedState state = EquippedGearState(player, slotNumber);
		UnEquipServer(player, state, slotNumber);
		if (state.Stats != null)
		{
			for (int i = 0; i < _entityEffects.Count; i++)
			{
				_entityEffects[i].Remove(state.Stats, EHitboxItem.None);
			}
		}
		DestroyEquippedGearState(player, slotNumber);
	}

	public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		TEquippedState state = CreateVehicleState(player, slotNumber);
		// The mesh is shown only when an attachment manager exists and a mesh attachment was
		// configured; None leaves the visuals unchanged.
		if (state.AttachmentManager != null && _meshAttachment != EVehicleAttachment.None)
		{
			state.AttachmentManager.SetAttachmentVisible(_meshAttachment, true, slotNumber);
		}
		EquipProxy(player, state, slotNumber);
	}

	public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		TEquippedState state = EquippedGearState(player, slotNumber);
		// Hook first, then the mesh is hidden for the same slot number it was shown with, then the
		// state is destroyed.
		UnEquipProxy(player, state, slotNumber);
		if (state.AttachmentManager != null && _meshAttachment != EVehicleAttachment.None)
		{
			state.AttachmentManager.SetAttachmentVisible(_meshAttachment, false, slotNumber);
		}
		DestroyEquippedGearState(player, slotNumber);
	}

	public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
	{
	}

	public void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
	{
	}

	public string GetWorldPrefabName()
	{
		return GroundPrefabName;
	}

	public override bool IsUnique()
	{
		// Vehicle attachments are never unique and never stack, not even with an identical item.
		return false;
	}

	public override bool StacksWith(IItem item)
	{
		return false;
	}

	public override string GetNameKey()
	{
		return NameKey;
	}

	public override string GetIconName()
	{
		return IconName;
	}

	public override EEquipType GetEquipType()
	{
		return EEquipType.Equipable;
	}

	public override string GetEffectsString()
	{
		// One line per effect description, each ending in a newline: two effects give "A\nB\n",
		// and no effects give an empty string.
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < _entityEffects.Count; i++)
		{
			text.AppendFormat("{0}\n", _entityEffects[i].GetDescriptionString());
		}
		return text.ToString();
	}

	public void WriteToStream(BitStream stream, EItemStateType type)
	{
		// Only the Conditional type carries data: name key, icon name and ground prefab name in
		// that order, which ReadFromStream must match; other types write and read nothing.
		if (type == EItemStateType.Conditional)
		{
			stream.Write(NameKey);
			stream.Write(IconName);
			stream.Write(GroundPrefabName);
		}
	}

	public void ReadFromStream(BitStream stream, EItemStateType type)
	{
		if (type == EItemStateType.Conditional)
		{
			NameKey = stream.Read<string>();
			IconName = stream.Read<string>();
			GroundPrefabName = stream.Read<string>();
		}
	}
}
