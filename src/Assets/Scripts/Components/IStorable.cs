/*
 * Declares the contract for slot-based item containers, with events, slot rules, item moves and
 * sync control. The global using alias lets every file in the compilation name IStorable without
 * importing its namespace.
 */
global using IStorable = Assets.Scripts.Core.IStorable;

using UnityEngine;

namespace Assets.Scripts.Core
{
    public interface IStorable
    {
        event InvalidatedEventHandler Invalidated;
        void Invalidate(bool force = false);

        /// <summary>
        /// Items and Capacity both have setters, so implementers must handle either one being
        /// replaced from outside.
        /// </summary>
        ItemInstance[] Items { get; set; }
        int Capacity { get; set; }
        uLink.NetworkViewID NetworkViewId { get; }
        int GetDefaultCapacity();
        int GetInventoryStartingSlot();

        ItemInstance GetSlot(int slotNumber);
        ESlotType GetSlotType(int slotNumber);
        bool GetStackRestrction(int slotNumber, out int stackRestriction);
        bool CanTakeItem(int slotNumber);
        bool CanPlaceItem(int slotNumber);
        bool CanStoreInSlot(ItemInstance item, int slotNumber);
        bool HasAuthority(uLink.NetworkPlayer player);

        /// <summary>
        /// By default the slot bounds are 0 and int.MaxValue and sendEmptyReplace is false, so
        /// callers pass bounds only to narrow the range.
        /// </summary>
        bool GiveItemServer(ItemInstance newItem, int minSlot = 0, int maxSlot = int.MaxValue, bool sendEmptyReplace = false);
        bool HasItem(int itemId, int stackSize);
        ItemInstance FindItem(int itemId, int stackSize);
        int CountItem(int itemId);

        void MoveItem(IStorable otherStorable, int localTargetSlot, int remoteSourceSlot, bool forceMove = false);
        void AutoMoveItem(IStorable inventory, int slotNumber, int minSlot, int maxSlot);
        void DropSlot(int slotNumber, Vector3 fromPosition, Vector3 direction);
        void SplitSlot(int slotNumber);
        void GiveAllTo(IStorable storable);
        IStorable DropAll();
        IStorable CreateDropCache();

        void SuspendSync();
        void ResumeSync();
        void SetEnabled(bool enabled);
        GameObject GetGameObject();
        EntityStats GetEntityStats();
    }
}
