/*
 * Maps slot types to the sprite names drawn as an empty slot's background, and names the put, take
 * and lock sprites. Several vehicle slot types share one sprite; for example, every wheel slot
 * maps to the same wheel sprite.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public static class ItemSlotUtilities
{
    public const string PutSprite = "ItemSlotPut";
    public const string TakeSprite = "ItemSlotTake";
    public const string LockSprite = "ItemSlotLockSlot";

    /// <summary>
    /// Slot types not listed here have no default background. All bay and front or back panel slots
    /// share the add-on sprite, and all paint mask slots share the paint design sprite.
    /// </summary>
    private static readonly Dictionary<ESlotType, string> SlotRestrictionSprites = new Dictionary<ESlotType, string>
    {
        {ESlotType.FuelSlot, "FuelSlot"},
        {ESlotType.Gasoline, "GasolineSlot"},
        {ESlotType.CoolantSlot, "CoolantSlot"},
        {ESlotType.AmberSlot, "Gem_Background"},
        {ESlotType.Paint, "CarPaintCol"},
        {ESlotType.BackpackSlot, "BackpackSlot"},
        {ESlotType.HandsSlot, "HandSlot"},
        {ESlotType.HeadSlot, "Slot_Hat"},
        {ESlotType.LegSlot, "PantsSlot"},
        {ESlotType.FeetSlot, "ShoesSlot"},
        {ESlotType.BeardMaskSlot, "HeadSlot"},
        {ESlotType.BodySlot, "ChestSlot"},
        {ESlotType.RoachWheel, "CarWheel"},
        {ESlotType.RoachEngine, "CarEngine"},
        {ESlotType.RoachGearbox, "CarGearbox"},
        {ESlotType.RoachBullBar, "CarBullbar"},
        {ESlotType.RoachFrontBay, "CarAddon"},
        {ESlotType.RoachRearBay, "CarAddon"},
        {ESlotType.RoachRoofBay, "CarAddon"},
        {ESlotType.RoachSidePanel, "CarDoor"},
        {ESlotType.RoachPaintMask, "CarPaintDesign"},
        {ESlotType.QuadWheel, "CarWheel"},
        {ESlotType.QuadEngine, "CarEngine"},
        {ESlotType.QuadGearbox, "CarGearbox"},
        {ESlotType.GoatFrontpanel, "CarAddon"},
        {ESlotType.GoatBackpanel, "CarAddon"},
        {ESlotType.GoatPaintMask, "CarPaintDesign"},
        {ESlotType.KangaWheel, "CarWheel"},
        {ESlotType.KangaEngine, "CarEngine"},
        {ESlotType.KangaGearbox, "CarGearbox"},
        {ESlotType.KangaBackpanel, "CarAddon"},
        {ESlotType.KangaFrontpanel, "CarAddon"},
        {ESlotType.KangaPaintMask, "CarPaintDesign"}
    };

    /// <summary>
    /// Returns the mapped sprite name, or null for a slot type not in the table, so callers must
    /// handle a missing background.
    /// </summary>
    public static string GetDefaultSlotBackground(ESlotType type)
    {
        string str;
        // TryGetValue avoids the KeyNotFoundException that an indexer lookup would throw for
        // unlisted types.
        if (!SlotRestrictionSprites.TryGetValue(type, out str))
            return null;
        return str;
    }
}
