/*
 * Sets the player inventory's equipment layout: slots 8 to 15 are mapped to head, body, leg, feet,
 * arms, hands, backpack and beard/mask types, and no other slot gets an entry.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class PlayerInventory : Inventory
{

    public PlayerInventory()
    {
        SlotRestrictions = new Dictionary<int, ESlotType>
        {
            {8, ESlotType.HeadSlot},
            {9, ESlotType.BodySlot},
            {10, ESlotType.LegSlot},
            {11, ESlotType.FeetSlot},
            {12, ESlotType.ArmsSlot},
            {13, ESlotType.HandsSlot},
            {14, ESlotType.BackpackSlot},
            {15, ESlotType.BeardMaskSlot}
        };
    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
    }
}
