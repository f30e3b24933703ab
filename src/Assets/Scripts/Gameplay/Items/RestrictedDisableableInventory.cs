/*
 * Adds an on/off switch to a restricted inventory: while Enabled is false, no slot accepts
 * storing, taking or placing items, whatever the base rules allow; SetEnabled only changes the
 * flag.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;
using Random = UnityEngine.Random;

public class RestrictedDisableableInventory : RestrictedInventory
{
    public bool Enabled = true;
    public override bool CanStoreInSlot(ItemInstance item, int slotNumber)
    {
        return Enabled && base.CanStoreInSlot(item, slotNumber);
    }

    public override bool CanTakeItem(int slotNumber)
    {
        return Enabled && base.CanTakeItem(slotNumber);
    }

    public override bool CanPlaceItem(int slotNumber)
    {
        return Enabled && base.CanPlaceItem(slotNumber);
    }

    public override void SetEnabled(bool enabled)
    {
        Enabled = enabled;
    }
}
