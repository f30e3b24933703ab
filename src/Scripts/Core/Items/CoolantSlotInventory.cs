/*
 * Inventory whose only slot restriction limits slot 0 to the coolant slot type.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public class CoolantSlotInventory : Inventory
{
    public CoolantSlotInventory()
    {
        SlotRestrictions =
            new Dictionary<int, ESlotType>
                {
                    {0, ESlotType.CoolantSlot}
                };
    }
}
