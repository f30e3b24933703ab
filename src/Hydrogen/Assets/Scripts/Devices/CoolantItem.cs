/*
 * Defines coolant as passive data for coolant slots: every equip and update hook is empty. It
 * carries chemical name, formula, unit, coolant speed and temperature, and a list of entity
 * effects, all configured by chained setters. Only world-state serialization writes data: name
 * key, icon and ground prefab. Explicit IItem members forward to the BaseItem implementations.
 */
using System.Collections.Generic;
using System.Text;

using Assets.Scripts.Core;

using uLink;

public class CoolantItem : BaseItem<CoolantItem, object>, IItem, ICoolantItem {
	protected List<IEntityEffect> _entityEffects;
    /// <summary>
    /// Cached effects text, rebuilt by GetEffectsString when invalid or empty.
    /// </summary>
    private LocalizedComplexString _effectsString;
    private EResourceUnit _unit;
    private string _chemicalName;
    private string _molecularFormula;
    /// <summary>
    /// Defaults apply unless SetCoolantSpeed or SetCoolantTemp overrides them.
    /// </summary>
    private float _coolantSpeed = 0.2f;
    private float _coolantTemp = 500;

    /// <summary>
    /// Only the effects list is set up here. Ids, names and slot type keep their defaults.
    /// </summary>
    public CoolantItem() {
		_entityEffects = new List<IEntityEffect>();
    }

    public CoolantItem(int itemId, string nameKey, string iconName) {
		_entityEffects = new List<IEntityEffect>();
        ItemId = itemId;
        NameKey = nameKey;
        IconName = iconName;
        // Shared world prefab used when the item lies on the ground.
        GroundPrefabName = "WorldItem";
        AddTooltipPanel(EToolTipPanel.Coolant);
        SetDescriptionTag("Items/Descriptions/Generic Coolant");
        SetDescriptiveCategory("Items/Categories/Coolant");
        AddSlotType(ESlotType.CoolantSlot);
    }

    /// <summary>
    /// Coolant has no equipped behaviour, so all equip, update and unequip hooks do nothing.
    /// </summary>
    public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false) { }

    public void UpdateEquippedServer(float delta,ItemInstance itemInstance,EquippedHandlerServer handler,ref InputControls input,int slotNumber,bool gearSlot = false) { }

    public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false) { }

    public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false) { }

    public void UpdateEqippedOwner(float delta,ItemInstance itemInstance,EquippedHandlerOwner handler,ref InputControls input,int slotNumber,bool gearSlot = false) { }

    public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false) { }

    public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false) { }

    public void UpdateEqippedProxy(float delta,ItemInstance itemInstance,EquippedHandlerProxy EquippedHandler, int slotNumber, bool gearSlot = false) { }

    public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false) { }

    public CoolantItem AddEffect(IEntityEffect effect) {
        _entityEffects.Add(effect);
        return this;
    }

    /// <summary>
    /// The unit is later reported by GetMeasurementUnit as the enum's name.
    /// </summary>
    public CoolantItem SetFuelUnit(EResourceUnit unit) {
        _unit = unit;
        return this;
    }

    public CoolantItem SetChemicalName(string name) {
        _chemicalName = name;
        return this;
    }

    public CoolantItem SetMolecularFormula(string formula) {
        _molecularFormula = formula;
        return this;
    }

    public CoolantItem SetCoolantSpeed(float coolantSpeed) {
        _coolantSpeed = coolantSpeed;
        return this;
    }

    public CoolantItem SetCoolantTemp(float coolantTemp) {
        _coolantTemp = coolantTemp;
        return this;
    }

    public List<IEntityEffect> GetEffects() {
        return _entityEffects;
    }

    public string GetWorldPrefabName() {
        return GroundPrefabName;
    }

    public override bool IsUnique() {
        return false;
    }

    /// <summary>
    /// Any item with the same ItemId stacks, regardless of other fields.
    /// </summary>
    public override bool StacksWith(IItem item) {
        return item.ItemId == ItemId;
    }

    /// <summary>
    /// Only ItemWorldState writes anything. ReadFromStream must read the same three strings in the
    /// same order: name key, icon, prefab.
    /// </summary>
    public void WriteToStream(BitStream stream, EItemStateType type) {
        if (type == EItemStateType.ItemWorldState) {
            stream.Write(NameKey);
            stream.Write(IconName);
            stream.Write(GroundPrefabName);
        }
    }

    public void ReadFromStream(BitStream stream, EItemStateType type) {
        if (type == EItemStateType.ItemWorldState) {
            NameKey = stream.Read<string>();
            IconName = stream.Read<string>();
            GroundPrefabName = stream.Read<string>();
        }
    }

    public override string GetNameKey() {
        return NameKey;
    }

    public override string GetIconName() {
        return IconName;
    }

    public override EEquipType GetEquipType() {
        return EEquipType.Equipable;
    }

    public override string GetEffectsString() {
        // Lists each effect's description on its own line, so two effects give "A\nB\n". With no
        // effects the result is empty, so the text is rebuilt on every call.
        if (!_effectsString.Valid || string.IsNullOrEmpty(_effectsString.String)) {
            StringBuilder stringBuilder = new StringBuilder();
			for ( int i = 0; i < _entityEffects.Count; i++ ) {
				stringBuilder.AppendFormat("{0}\n", _entityEffects[i].GetDescriptionString());

			}
            _effectsString = new LocalizedComplexString(stringBuilder.ToString());
        }
        return _effectsString.String;
    }

    public string GetChemicalName() {
        return _chemicalName;
    }

    public string GetMolecularFormula() {
        return _molecularFormula;
    }

    public string GetMeasurementUnit() {
        return _unit.ToString();
    }

    public float GetCoolantSpeed() {
        return _coolantSpeed;
    }

    public float GetCoolantTemperature() {
        return _coolantTemp;
    }

    public override string GetClassTag() { return "Tooltips/Coolant Item"; }

    #region Hack IItem Interface To Implement ICoolantItem
#region Non Changed Functions
    /// <summary>
    /// Explicit IItem members route interface calls to the inherited implementations.
    /// </summary>
    bool IItem.IsSlotType(ESlotType type) { return IsSlotType(type); }
    List<EToolTipPanel> IItem.GetToolTipLayout() { return GetToolTipLayout(); }
    float IItem.GetWeight() { return GetWeight(); }
    string IItem.GetDescriptionTag() { return GetDescriptionTag(); }
#endregion

#region Properties
    int IItem.ItemId { get { return ItemId; } set { ItemId = value; } }
    int IItem.MaxStackSize { get { return MaxStackSize; } }
    List<EntityStatResourceTransition> IItem.ResourceTransitions { get { return ResourceTransitions; } set { ResourceTransitions = value; } }
    List<EntityStatEventTransition> IItem.EventTransitions { get { return EventTransitions; } set { EventTransitions = value; } }
    bool IItem.WillDropOnDeath { get { return WillDropOnDeath; } }
#endregion
#endregion
}
