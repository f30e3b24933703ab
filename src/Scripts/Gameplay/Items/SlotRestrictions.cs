/*
 * Serializable slot records: one pairs a slot with an allowed type, the other pairs a slot with a
 * stack limit that defaults to 255.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core;

[Serializable]
public class SlotRestriction
{
    public int SlotNumber;

    public ESlotType SlotType;
}

[Serializable]
public class StackRestriction
{
    public int SlotNumber;

    public int StackSize = byte.MaxValue;
}
