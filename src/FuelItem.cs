/*
 * Describes a stackable fuel item. The constructors fill in fixed tooltip, description, category
 * and drop-on-death settings, and the fluent setters then add entity effects, a unit, a chemical
 * name, a formula, a burn speed and a burn temperature; each setter returns the same instance so
 * the calls can be chained. The equip, update and unequip hooks for server, owner and proxy are
 * all empty, so equipping fuel runs no logic on any side. Only the name key, icon name and ground
 * prefab name are serialized, and only for the Conditional state type. The effects text for
 * tooltips is built on demand and cached.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using uLink;

internal class FuelItem : BaseItem<FuelItem, object>, INetSerialiable<EItemStateType>, IItem, IFuelItem
{
	public FuelItem()
	{
		_entityEffects = new List<IEntityEffect>();
		GroundPrefabName = "WorldItem";
		AddTooltipPanel(EToolTipPanel.FuelMain);
		SetDescriptionTag("Items/Descriptions/Generic Fuel");
		SetDescriptiveCategory("Items/Categories/Fuel");
		SetWillDropOnDeath(true);
	}

	/// <summary>
	/// Sets the same defaults as the parameterless constructor and also marks the item as fitting
	/// the FuelSlot slot type.
	/// </summary>
	public FuelItem(int itemId, string nameKey, string iconName)
	{
		ItemId = itemId;
		NameKey = nameKey;
		IconName = iconName;
		_entityEffects = new List<IEntityEffect>();
		GroundPrefabName = "WorldItem";
		AddTooltipPanel(EToolTipPanel.FuelMain);
		SetDescriptionTag("Items/Descriptions/Generic Fuel");
		SetDescriptiveCategory("Items/Categories/Fuel");
		SetWillDropOnDeath(true);
		AddSlotType(ESlotType.FuelSlot);
	}

	public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
	}

	public void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
	}

	public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
	{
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

	public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
	}

	public void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy EquippedHandler, int slotNumber, bool gearSlot = false)
	{
	}

	public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
	{
	}

	/// <summary>
	/// Effects are appended in call order, which is the order GetEffectsString lists them in. A
	/// cached effects string is rebuilt only when it is invalid or empty, not when an effect is
	/// added.
	/// </summary>
	public FuelItem AddEffect(IEntityEffect effect)
	{
		_entityEffects.Add(effect);
		return this;
	}

	public FuelItem SetFuelUnit(EResourceUnit unit)
	{
		_unit = unit;
		return this;
	}

	public FuelItem SetChemicalName(string name)
	{
		_chemicalName = name;
		return this;
	}

	public FuelItem SetMolecularFormula(string formula)
	{
		_molecularFormula = formula;
		return this;
	}

	public FuelItem SetBurnSpeed(float burnSpeed)
	{
		_burnSpeed = burnSpeed;
		return this;
	}

	public FuelItem SetBurnTemp(float burnTemp)
	{
		_burnTemp = burnTemp;
		return this;
	}

	/// <summary>
	/// Returns the live list rather than a copy, so a caller that changes it changes this item's
	/// effects.
	/// </summary>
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
	/// Stacking depends only on ItemId. For example, two fuel items with id 12 stack even if their
	/// names or burn values differ.
	/// </summary>
	public override bool StacksWith(IItem item)
	{
		return item.ItemId == ItemId;
	}

	/// <summary>
	/// Writes nothing for any state type other than Conditional. The three strings must stay in
	/// this order because ReadFromStream reads them back positionally.
	/// </summary>
	public void WriteToStream(BitStream stream, EItemStateType type)
	{
		if (type == EItemStateType.Conditional)
		{
			stream.Write(NameKey);
			stream.Write(IconName);
			stream.Write(GroundPrefabName);
		}
	}

	/// <summary>
	/// Reads in exactly the order WriteToStream wrote, so NameKey, IconName and GroundPrefabName
	/// must change together on both sides.
	/// </summary>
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
	/// Rebuilds when the cached string is invalid or empty. Each effect description is followed by
	/// a newline, so effects describing as "A" and "B" produce "A\nB\n".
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

	public string GetChemicalName()
	{
		return _chemicalName;
	}

	public string GetMolecularFormula()
	{
		return _molecularFormula;
	}

	/// <summary>
	/// Uses the enum's ToString, so it gives the member name. It falls back to the enum's default
	/// value when SetFuelUnit was never called.
	/// </summary>
	public string GetMeasurementUnit()
	{
		return _unit.ToString();
	}

	public float GetBurnSpeed()
	{
		return _burnSpeed;
	}

	public float GetBurnTemperature()
	{
		return _burnTemp;
	}

	public override string GetClassTag()
	{
		return "Tooltips/Fuel Item";
	}

	/// <summary>
	/// These explicit IItem members only forward to the inherited base-class members.
	/// </summary>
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

	protected List<IEntityEffect> _entityEffects;

	/// <summary>
	/// Caches the output of GetEffectsString between calls.
	/// </summary>
	private LocalizedComplexString _effectsString;

	private EResourceUnit _unit;

	private string _chemicalName;

	private string _molecularFormula;

	/// <summary>
	/// Defaults stay in effect unless SetBurnSpeed or SetBurnTemp is called.
	/// </summary>
	private float _burnSpeed = 0.2f;

	private float _burnTemp = 500f;
}
