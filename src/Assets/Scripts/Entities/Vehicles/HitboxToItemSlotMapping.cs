/*
 * Serializable pair linking a hitbox to an item slot number.
 */
using System;

[Serializable]
public class HitboxToItemSlotMapping
{
    public EHitboxItem Hitbox;
    public int SlotNumber;
}
