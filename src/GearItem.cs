/*
 * Defines wearable gear and the per-slot state it keeps while equipped. Every equip and unequip
 * hook returns at once unless gearSlot is true. Each equip creates a GearItemEquippedState for the
 * handler and slot and fills it with components found on the player; the matching unequip fetches
 * that state and destroys it. On owner and proxy, equipping shows the configured mesh attachment
 * and body-part mesh through the animation inputs, and unequipping hides them. On the server,
 * equipping applies every entity effect to the player's stats and unequipping removes them. Gear
 * never stacks, and only its name key, icon and ground prefab are serialized, for the Conditional
 * type.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

/// <summary>
/// Caches the components an equipped gear piece needs at equip time so the matching unequip can
/// reach the same stats and animator. The server path never sets Animator.
/// </summary>
public class GearItemEquippedState
{
	public NetMovementServerPlayerOwned Character { get; set; }

	public EntityStats PlayerStats { get; set; }

	public CharacterAnimationInputs Animator { get; set; }

	public bool AttackTriggered;

	public Transform CamPos;
}

public class GearItem : BaseItem<GearItem, GearItemEquippedState>, INetSerialiable<EItemStateType>, IItem
{
	/// <summary>
	/// Mesh attachment None means no attachment is toggled, and the body-part fields stay null, so
	/// no body-part mesh changes either.
	/// </summary>
	public GearItem()
	{
		_entityEffects = new List<IEntityEffect>();
		_meshAttachment = ECharacterMeshAttachment.None;
	}

	public GearItem(int itemId, string nameKey, string iconName, string groundPrefabName)
	{
		_entityEffects = new List<IEntityEffect>();
		ItemId = itemId;
		NameKey = nameKey;
		IconName = iconName;
		GroundPrefabName = groundPrefabName;
		GroundPrefabName = "WorldItem";
		SetDescriptionTag("Items/Descriptions/Generic Gear");
	}

	public GearItem AddEffect(IEntityEffect effect)
	{
		_entityEffects.Add(effect);
		return this;
	}

	/// <summary>
	/// Body-part visibility changes only when both values are set, because the equip and unequip
	/// hooks check both for null.
	/// </summary>
	public GearItem BodyPartItem(ECharacterMeshBodyPart type, ECharacterMeshBodyPartItem item)
	{
		_bodyPart = type;
		_bodyPartItem = item;
		return this;
	}

	public List<IEntityEffect> GetEffects()
	{
		return _entityEffects;
	}

	public GearItem MeshAttachment(ECharacterMeshAttachment attachment)
	{
		_meshAttachment = attachment;
		return this;
	}

	/// <summary>
	/// Passed to SetBodyPartVisible together with the body part; it stays 0 unless set here.
	/// </summary>
	public GearItem MaterialVariant(int variant)
	{
		_materialIndex = variant;
		return this;
	}

	/// <summary>
	/// Must be paired with UnEquipOwner for the same player and slot, because the state created
	/// here is what the unequip retrieves and destroys. The player must have a CamPosition among
	/// its children, since the lookup result is used without a null check.
	/// </summary>
	public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		var gearItemEquippedState = CreateEquippedGearState(player, slotNumber);
		gearItemEquippedState.Character = player.GetComponent<NetMovementServerPlayerOwned>();
		gearItemEquippedState.Animator = player.GetComponent<CharacterAnimationInputs>();
		gearItemEquippedState.CamPos = player.GetComponentInChildren<CamPosition>().gameObject.transform;
		gearItemEquippedState.PlayerStats = player.GetComponent<EntityStats>();
		// A value of None skips attachment handling entirely.
		if (_meshAttachment != ECharacterMeshAttachment.None)
		{
			gearItemEquippedState.Animator.SetAttachmentVisible(_meshAttachment, true);
		}

		if (_bodyPart != null && _bodyPartItem != null)
		{
			gearItemEquippedState.Animator.SetBodyPartVisible(_bodyPart.Value, _bodyPartItem.Value, true, _materialIndex);
		}
	}

	public void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	/// <summary>
	/// Reads the stored state before destroying it, because the animator needed to hide the meshes
	/// lives in that state.
	/// </summary>
	public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		var gearSlot2 = EquippedGearState(player, slotNumber);
		if (_bodyPart != null && _bodyPartItem != null)
		{
			gearSlot2.Animator.SetBodyPartVisible(_bodyPart.Value, _bodyPartItem.Value, false, _materialIndex);
		}

		if (_meshAttachment != ECharacterMeshAttachment.None)
		{
			gearSlot2.Animator.SetAttachmentVisible(_meshAttachment, false);
		}

		DestroyEquippedGearState(player, slotNumber);
	}

	/// <summary>
	/// Repeats the owner setup for a remote copy of the player so other clients see the same
	/// attachment and body-part meshes.
	/// </summary>
	public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		var gearItemEquippedState = CreateEquippedGearState(player, slotNumber);
		gearItemEquippedState.Character = player.GetComponent<NetMovementServerPlayerOwned>();
		gearItemEquippedState.Animator = player.GetComponent<CharacterAnimationInputs>();
		gearItemEquippedState.CamPos = player.GetComponentInChildren<CamPosition>().gameObject.transform;
		gearItemEquippedState.PlayerStats = player.GetComponent<EntityStats>();
		if (_meshAttachment != ECharacterMeshAttachment.None)
		{
			gearItemEquippedState.Animator.SetAttachmentVisible(_meshAttachment, true);
		}

		if (_bodyPart != null && _bodyPartItem != null)
		{
			gearItemEquippedState.Animator.SetBodyPartVisible(_bodyPart.Value, _bodyPartItem.Value, true, _materialIndex);
		}
	}

	public void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
	{
	}

	/// <summary>
	/// Hides what EquipProxy showed and releases the state stored for this slot.
	/// </summary>
	public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		var gearSlot2 = EquippedGearState(player, slotNumber);
		if (_meshAttachment != ECharacterMeshAttachment.None)
		{
			gearSlot2.Animator.SetAttachmentVisible(_meshAttachment, false);
		}

		DestroyEquippedGearState(player, slotNumber);
		if (_bodyPart != null && _bodyPartItem != null)
		{
			gearSlot2.Animator.SetBodyPartVisible(_bodyPart.Value, _bodyPartItem.Value, false, _materialIndex);
		}
	}

	/// <summary>
	/// The server state gets no Animator, so no visuals change here. Each effect is applied to the
	/// player's stats with hitbox None and a factor of 1. UnEquipServer removes the effects using
	/// the stats stored in this state, so the two calls must come as a pair for the same slot.
	/// </summary>
	public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		var gearItemEquippedState = CreateEquippedGearState(player, slotNumber);
		gearItemEquippedState.Character = player.GetComponent<NetMovementServerPlayerOwned>();
		gearItemEquippedState.CamPos = player.GetComponentInChildren<CamPosition>().gameObject.transform;
		gearItemEquippedState.PlayerStats = player.GetComponent<EntityStats>();
		for (var i = 0; i < _entityEffects.Count; i++)
		{
			_entityEffects[i].Apply(gearItemEquippedState.PlayerStats, EHitboxItem.None, 1f);
		}
	}

	public void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
		if (!gearSlot)
		{
			return;
		}

		// Uses the stats captured at equip time, so the effects come off the same EntityStats
		// object they were applied to.
		var gearSlot2 = EquippedGearState(player, slotNumber);
		for (var i = 0; i < _entityEffects.Count; i++)
		{
			_entityEffects[i].Remove(gearSlot2.PlayerStats, EHitboxItem.None);
		}

		DestroyEquippedGearState(player, slotNumber);
	}

	public string GetWorldPrefabName()
	{
		return GroundPrefabName;
	}

	public override bool IsUnique()
	{
		return false;
	}

	/// <summary>
	/// Gear never stacks, not even with another item that has the same id.
	/// </summary>
	public override bool StacksWith(IItem item)
	{
		return false;
	}

	public void WriteToStream(BitStream stream, EItemStateType type)
	{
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
			NameKey = stream.Read<string>(new object[0]);
			IconName = stream.Read<string>(new object[0]);
			GroundPrefabName = stream.Read<string>(new object[0]);
		}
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

	/// <summary>
	/// Works like the fuel version: rebuilds from the effect descriptions, one per line, whenever
	/// the cache is invalid or empty.
	/// </summary>
	public override string GetEffectsString()
	{
		if (!_effectsString.Valid || string.IsNullOrEmpty(_effectsString.String))
		{
			var text = new System.Text.StringBuilder();
			for (var i = 0; i < _entityEffects.Count; i++)
			{
				text.AppendFormat("{0}\n", _entityEffects[i].GetDescriptionString());
			}

			_effectsString = new LocalizedComplexString(text.ToString());
		}

		return _effectsString.String;
	}

	public override string GetClassTag()
	{
		return "Tooltips/Gear Item";
	}

	bool IItem.IsSlotType(ESlotType type)
	{
		return IsSlotType(type);
	}

	List<EToolTipPanel> IItem.GetToolTipLayout()
	{
		return GetToolTipLayout();
	}

	float IItem.GetWeight()
	{
		return GetWeight();
	}

	string IItem.GetDescriptionTag()
	{
		return GetDescriptionTag();
	}

	int IItem.ItemId
	{
		get => ItemId;
		set => ItemId = value;
	}

	int IItem.MaxStackSize => MaxStackSize;

	List<EntityStatResourceTransition> IItem.ResourceTransitions
	{
		get => ResourceTransitions;
		set => ResourceTransitions = value;
	}

	List<EntityStatEventTransition> IItem.EventTransitions
	{
		get => EventTransitions;
		set => EventTransitions = value;
	}

	bool IItem.WillDropOnDeath => WillDropOnDeath;

	private ECharacterMeshAttachment _meshAttachment;

	/// <summary>
	/// Null means no body-part mesh is toggled. Set it through BodyPartItem together with
	/// _bodyPartItem.
	/// </summary>
	private ECharacterMeshBodyPart? _bodyPart;

	private ECharacterMeshBodyPartItem? _bodyPartItem;

	private int _materialIndex;

	protected List<IEntityEffect> _entityEffects;

	/// <summary>
	/// Caches the output of GetEffectsString.
	/// </summary>
	private LocalizedComplexString _effectsString;
}
