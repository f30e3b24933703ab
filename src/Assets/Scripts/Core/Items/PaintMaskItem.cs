/*
 * Paint mask items name a mask that is applied to a character's paintable mesh while the item sits
 * in a gear slot. The owner and server hooks are empty. EquipProxy creates a gear state for the
 * slot, finds the handler's IPaintableMeshManager, stores it on that state and passes it the mask
 * name. UnEquipProxy restores the default mask before destroying the state. The mask name is set
 * after construction through the chained Mask call and is not written to the network stream.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using uLink;

public class PaintMaskItem : BaseItem<PaintMaskItem, PaintItemEquippedState>, INetSerialiable<EItemStateType>, IItem
{
    /// <summary>
    /// Null until Mask is called; EquipProxy passes it to SetMask as it stands.
    /// </summary>
    private string _mask;

    public PaintMaskItem(int itemId, string name, string iconName, string groundPrefabName)
    {
        ItemId = itemId;
        NameKey = name;
        IconName = iconName;
        GroundPrefabName = groundPrefabName;

        GroundPrefabName = "WorldItem";

        SetDescriptiveCategory("Items/Categories/Paint Mask");
        SetDescriptionTag("Items/Descriptions/Generic Paint Mask");


    }

    /// <summary>
    /// Returns this for chaining, e.g. new PaintMaskItem(...).Mask(name).
    /// </summary>
    public PaintMaskItem Mask(string mask)
    {
        _mask = mask;
        return this;
    }

    #region Owner

    public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
    }

    public void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input,
      int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
    }

    #endregion

    #region Proxy

    public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
        // Non-gear slots are ignored on both equip and unequip, so a gear state is only created
        // and destroyed for gear slots.
        if(!gearSlot) return;
        var state = CreateEquippedGearState(player, slotNumber);
        state.MeshManager = player.GetComponentByInterface<IPaintableMeshManager>();
        // Unlike paint, the mask is not tied to the slot number, since SetMask takes only the
        // name.
        state.MeshManager.SetMask(_mask);
    }

    public void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
        if(!gearSlot) return;
        var state = EquippedGearState(player, slotNumber);
        // SetDefaultMask takes no slot, so unequipping any mask item restores the single default
        // mask. It must run before the state holding MeshManager is destroyed.
        state.MeshManager.SetDefaultMask();
        DestroyEquippedGearState(player, slotNumber);
    }

    #endregion

    #region Server

    public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
    {
    }

    public void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input ,int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
    {
    }

    #endregion

    public string GetWorldPrefabName()
    {
      return GroundPrefabName;
    }

    public override bool IsUnique()
    {
      return false;
    }

    /// <summary>
    /// Never stacks, not even with an item of the same id.
    /// </summary>
    public override bool StacksWith(IItem item)
    {
      return false;
    }

    /// <summary>
    /// Writes only for the Identification state, in the order ReadFromStream expects; the mask name
    /// is not included.
    /// </summary>
    public void WriteToStream(BitStream stream, EItemStateType type)
    {
      if(type == EItemStateType.Identification)
      {
        stream.Write(NameKey);
        stream.Write(IconName);
        stream.Write(GroundPrefabName);
      }
    }

    public void ReadFromStream(BitStream stream, EItemStateType type)
    {
      if(type == EItemStateType.Identification)
      {
        NameKey = stream.Read<string>();
        IconName = stream.Read<string>();
        GroundPrefabName = stream.Read<string>();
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

    #region Properties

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
      get { return ItemId; }
      set { ItemId = value; }
    }

    int IItem.MaxStackSize
    {
      get { return MaxStackSize; }
    }

    List<EntityStatResourceTransition> IItem.ResourceTransitions
    {
      get { return ResourceTransitions; }
      set { ResourceTransitions = value; }
    }

    List<EntityStatEventTransition> IItem.EventTransitions
    {
      get { return EventTransitions; }
      set { EventTransitions = value; }
    }

    bool IItem.WillDropOnDeath
    {
      get { return WillDropOnDeath; }
    }

    #endregion
}
