/*
 * Paint items carry a color that is applied to a character's paintable mesh while the item sits in
 * a gear slot. The owner and server equip hooks are empty, so the visible effect comes from the
 * proxy hooks. EquipProxy creates a per-slot gear state, looks up the IPaintableMeshManager on the
 * handler and sets that slot's paint color. UnEquipProxy resets the slot to its default color and
 * discards the state. The color is set after construction through the chained Color call and is
 * also exposed through GetColor. It is not part of the network stream, which carries only the
 * name, icon and world prefab.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class PaintItem : BaseItem<PaintItem, PaintItemEquippedState>, INetSerialiable<EItemStateType>, IItem, ITooltipColorProvider
{
    /// <summary>
    /// Stays at default(Color), all components zero, until Color is called; EquipProxy and GetColor
    /// read it.
    /// </summary>
    private Color _color;

    public PaintItem(int itemId, string name, string iconName, string groundPrefabName)
    {
        ItemId = itemId;
        NameKey = name;
        IconName = iconName;
        GroundPrefabName = groundPrefabName;

        GroundPrefabName = "WorldItem";

        // Registers the Color tooltip panel; GetColor below is what ITooltipColorProvider exposes.
        AddTooltipPanel(EToolTipPanel.Color);
        SetDescriptiveCategory("Items/Categories/Paint");

        AddSlotType(ESlotType.Paint);
    }

    /// <summary>
    /// Returns this so the color can be chained onto construction, e.g. new
    /// PaintItem(...).Color(c).
    /// </summary>
    public PaintItem Color(Color color)
    {
        _color = color;
        return this;
    }

    #region Owner

    /// <summary>
    /// Owner-side equip, update and unequip do nothing for paint.
    /// </summary>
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
        // Paint only takes effect from a gear slot. In any other slot, equip and unequip both
        // return before touching state, so create and destroy stay paired.
        if(!gearSlot) return;
        var state = CreateEquippedGearState(player, slotNumber);
        // The mesh manager is kept on the gear state so that UnEquipProxy can reset the same
        // component without looking it up again.
        state.MeshManager = player.GetComponentByInterface<IPaintableMeshManager>();
        state.MeshManager.SetPaintColorSlot(_color, slotNumber);
    }

    public void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
        if(!gearSlot) return;
        var state = EquippedGearState(player, slotNumber);
        // The reset has to run before DestroyEquippedGearState, because the state is what holds
        // the mesh manager reference.
        state.MeshManager.SetPaintColorSlotDefault(slotNumber);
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
    /// Every paint item keeps its own stack, even against another copy of the same paint.
    /// </summary>
    public override bool StacksWith(IItem item)
    {
      return false;
    }

    /// <summary>
    /// Only the Identification state writes data, and other state types write nothing. The three
    /// strings go out in the order ReadFromStream reads them, and the color is not sent.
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

    /// <summary>
    /// Returns the chained color, or the zero default if Color was never called.
    /// </summary>
    public Color GetColor()
    {
      return _color;
    }
}
