/*
 * Resource items are stackable raw materials that carry a list of entity effects, plus chemical
 * name, formula and unit data for the chemical formula tooltip. After one of the two constructors,
 * which set the same tooltip, description, category and drop-on-death defaults, the item is
 * configured through chained calls (AddEffect, ResourceUnit, ChemicalName, MolecularFormula).
 * Every server, owner and proxy equip, update and unequip hook is empty. GetEffectsString turns
 * the effect list into text on demand and caches it. The network stream carries only the name,
 * icon and world prefab.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Core;
using uLink;


/// <summary>
/// A resource item is an item that represents a directly consumable resource, such as water, wood, steal, etc.
/// Structurally, it will consume no ticks on update, and permits no equip/unequip events
/// </summary>
class ResourceItem : BaseItem<ResourceItem, object>, INetSerialiable<EItemStateType>, IItem, ITooltipChemicalFormulaProvider
{
    /// <summary>
    /// Filled through AddEffect. GetEffects returns this same list, so a caller that changes it
    /// changes the item.
    /// </summary>
    protected List<IEntityEffect> _entityEffects;

    /// <summary>
    /// Cache for GetEffectsString, rebuilt whenever it is not Valid or its text is empty.
    /// </summary>
    private LocalizedComplexString _effectsString;
    private EResourceUnit _unit;
    private string _chemicalName;
    private string _molecularFormula;

    /// <summary>
    /// Leaves ItemId, NameKey and IconName at their defaults; everything else matches the other
    /// constructor.
    /// </summary>
    public ResourceItem()
    {
        _entityEffects = new List<IEntityEffect>();
        GroundPrefabName = "WorldItem";

        AddTooltipPanel(EToolTipPanel.ChemicalFormula);
        SetDescriptionTag("Items/Descriptions/Generic Resource");
        SetDescriptiveCategory("Items/Categories/Resource");

        // Marks resources to be dropped when the carrier dies.
        SetWillDropOnDeath(true);
    }

    public ResourceItem(int itemId, string nameKey, string iconName)
    {
        ItemId = itemId;
        NameKey = nameKey;
        IconName = iconName;
        _entityEffects = new List<IEntityEffect>();
        GroundPrefabName = "WorldItem";

        AddTooltipPanel(EToolTipPanel.ChemicalFormula);
        SetDescriptionTag("Items/Descriptions/Generic Resource");
        SetDescriptiveCategory("Items/Categories/Resource");

        SetWillDropOnDeath(true);
    }

	#region Server

	public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
	}

	public void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
	}

	#endregion

	#region Owner

	public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
    }

    public void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler,
      ref InputControls input, int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
    }

	#endregion

	#region Proxy

	public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
    }

    public void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy EquippedHandler, int slotNumber, bool gearSlot = false)
    {
    }

    public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
    }

	#endregion

	/// <summary>
	/// Effects are appended in call order, which is also the order their lines appear in
	/// GetEffectsString.
	/// </summary>
	public ResourceItem AddEffect(IEntityEffect effect)
    {
        _entityEffects.Add(effect);
        return this;
    }

    public ResourceItem ResourceUnit(EResourceUnit unit)
    {
        _unit = unit;
        return this;
    }

    public ResourceItem ChemicalName(string name)
    {
        _chemicalName = name;
        return this;
    }

    public ResourceItem MolecularFormula(string formula)
    {
        _molecularFormula = formula;
        return this;
    }

    public List<IEntityEffect> GetEffects()
    {
        return _entityEffects;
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
    /// Stacks only with items that have the same ItemId, so two resources sharing an id merge into
    /// one stack.
    /// </summary>
    public override bool StacksWith(IItem item)
    {
        return item.ItemId == ItemId;
    }

     /// <summary>
     /// Only the Identification state writes data, in the order ReadFromStream reads it; effects
     /// and chemical data are not sent.
     /// </summary>
     public void WriteToStream(BitStream stream, EItemStateType type)
    {
      if (type == EItemStateType.Identification)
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

    public override string GetEffectsString()
    {
        // The cache is rebuilt when it is invalid or when its text is empty, so an item with no
        // effects builds an empty string again on every call.
        if (!_effectsString.Valid || string.IsNullOrEmpty(_effectsString.String))
        {
            var builder = new StringBuilder();

            for (var i = 0; i < _entityEffects.Count; i++)
            {
                // Each effect's description is followed by a newline, so two effects "A" and "B"
                // give "A\nB\n".
                builder.AppendFormat("{0}\n", _entityEffects[i].GetDescriptionString());
            }

            _effectsString = new LocalizedComplexString(builder.ToString());
        }

        return _effectsString.String;
    }

    public string GetChemicalName()
    {
        return _chemicalName;
    }

    public string GetMolecularFormula()
    {
        return _molecularFormula;
    }

    public string GetMeasurementUnit()
    {
        // Returns the unit's enum name as text; if ResourceUnit was never called, _unit holds the
        // enum's zero value.
        return _unit.ToString();
    }

    public override string GetClassTag()
    {
        return "Tooltips/Resource Item";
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
