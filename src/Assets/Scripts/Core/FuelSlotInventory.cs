/*
 * Defines an inventory whose slot 0 is restricted to fuel items and can start with a stack of 10
 * fuel wood, which is placed after the base network setup has run.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public class FuelSlotInventory : Inventory
{
    public bool GiveStartingWood;

    public FuelSlotInventory()
    {
        SlotRestrictions = new Dictionary<int, ESlotType>()
    {
        {0, ESlotType.FuelSlot}
    };

    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
        if (GiveStartingWood)
        {
            Items[0] = new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int)EItemCode.FuelWood), 10);
        }
    }
}
