/*
 * Defines the contract that item types implement, and the global alias makes it usable everywhere
 * as plain IItem. Items implement INetSerialiable over EItemStateType. They expose stack, slot,
 * weight, display, rarity and transition data. They also receive equip, per-frame update and
 * unequip calls on three sides: server, owner and proxy.
 */
global using IItem = Assets.Scripts.Core.IItem;

using System.Collections.Generic;

namespace Assets.Scripts.Core
{
    public interface IItem : INetSerialiable<EItemStateType>
    {
        int ItemId { get; set; }
        int MaxStackSize { get; }
        bool WillDropOnDeath { get; }
        List<EntityStatResourceTransition> ResourceTransitions { get; set; }
        List<EntityStatEventTransition> EventTransitions { get; set; }

        bool IsUnique();
        bool StacksWith(IItem item);
        bool IsSlotType(ESlotType slotType);
        List<EToolTipPanel> GetToolTipLayout();
        float GetWeight();
        string GetDescriptionTag();
        string GetDescriptiveCategoryTag();
        string GetNameKey();
        string GetIconName();
        string GetWorldPrefabName();
        string GetEffectsString();
        string GetClassTag();
        EItemRarity GetItemRarity();
        EEquipType GetEquipType();

        /// <summary>
        /// Each Equip, Update and UnEquip call takes a slot number and a gearSlot flag that
        /// defaults to false.
        /// </summary>
        void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false);
        /// <summary>
        /// The server and owner updates take the input controls by ref, while the proxy update
        /// takes none.
        /// </summary>
        void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false);
        void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false);
        void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false);
        void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false);
        void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false);
        void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false);
        void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false);
        void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false);
    }
}
