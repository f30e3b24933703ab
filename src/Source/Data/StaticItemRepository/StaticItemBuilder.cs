/*
 * Produces the game's fixed item catalogue as a lazily built sequence. BuildStaticItems is a C#
 * iterator: each block creates one item with new, configures it through setter calls, and yields
 * it before the next block runs. Nothing is built until a caller enumerates the result, and each
 * new enumeration builds fresh objects. The items are gear, food, construction kits, resources,
 * fuels, weapons, tools, vehicle parts and paints, and each gets effects, slot types, mesh or
 * body-part attachments, rarity and text keys. Items refer to each other only by number: the
 * ResultItemId of a resource transition names the first constructor argument of another item built
 * here, which links raw steak to cooked steak to ash and ore to shaped metal.
 */
using UnityEngine;
using Assets.Scripts.Core;
using System.Collections.Generic;

/// <summary>
/// Holds no fields and has one static member, so callers use it as
/// StaticItemBuilder.BuildStaticItems() and never need an instance.
/// </summary>
public class StaticItemBuilder
{
    /// <summary>
    /// Because of the yield returns, calling this only creates an enumerator; the body runs step by
    /// step as MoveNext is called, stopping after each yield. Any exception from a constructor or
    /// setter therefore appears during enumeration, not at the call. Enumerating twice runs every
    /// new again and gives distinct item objects. A consumer that stops early leaves the remaining
    /// items unbuilt. The yield order below is the order consumers see.
    /// </summary>
    public static IEnumerable<IItem> BuildStaticItems()
    {
        // Id 90 is passed as a bare display name rather than an "Items/..." key like the other
        // backpacks. Its 30000 values are far above anything else in the file; for comparison, the
        // regular backpacks give StorageCapacity 10 or 15.
        GearItem debugBackpack = new GearItem(90, "Debug Backpack", "Backpack", "wood");
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 300f, 0f));
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Intimidation, EEntityEffectFluidModifierType.Continuous, 30000f, 0f));
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.Continuous, 30000f, 0f));
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 30000f, 0f));
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.Continuous, 30000f, 0f));
        // This is the one Toxin effect on gear with a large negative continuous value. The mouldy
        // Owrong further down uses Toxin -10 with AddValueWithMods instead.
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.Continuous, -30000f, 0f));
        // Uses the ImpactMultiplier modifier on Damage with -1. The same modifier appears later
        // with fractional values such as -0.5 on the chem suit and -1 on the snare's Pace effect.
        debugBackpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.ImpactMultiplier, -1f, 0f));
        // All four backpacks register BackpackSlot. It is the slot type, not the class, that sets
        // them apart from the torso, leg and head GearItems further down.
        debugBackpack.AddSlotType(ESlotType.BackpackSlot);
        debugBackpack.SetDescriptiveCategory("Items/Categories/Backpack");
        // Every setter for an item runs before its yield, so the consumer receives a fully
        // configured object. A call moved below a yield would run only when the consumer asks for
        // the next item, after it may already have used this one.
        yield return debugBackpack;

        // Unlike the debug backpack, this one has a MeshAttachment and a description tag. Its
        // StorageCapacity of 10 is the lowest of the four backpacks.
        GearItem primus_Backpack = new GearItem(88, "Items/Backpack", "Backpack", "wood");
        primus_Backpack.MeshAttachment(ECharacterMeshAttachment.Backpack);
        primus_Backpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        primus_Backpack.AddSlotType(ESlotType.BackpackSlot);
        primus_Backpack.SetDescriptionTag("Items/Descriptions/Backpack");
        primus_Backpack.SetDescriptiveCategory("Items/Categories/Backpack");
        yield return primus_Backpack;

        // Sets Rare rarity plus two continuous effects: 15 storage and 15 cold protection.
        GearItem secundus_Backpack = new GearItem(276, "Items/Bor Backpack", "Backpack_BorNormal", "wood");
        secundus_Backpack.MeshAttachment(ECharacterMeshAttachment.BorBackpack);
        secundus_Backpack.SetRarity(EItemRarity.Rare);
        secundus_Backpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        secundus_Backpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        secundus_Backpack.AddSlotType(ESlotType.BackpackSlot);
        secundus_Backpack.SetDescriptionTag("Items/Descriptions/Backpack");
        secundus_Backpack.SetDescriptiveCategory("Items/Categories/Backpack");
        yield return secundus_Backpack;

        // Same numbers, slot and text keys as the backpack above. Only the id, name key, icon and
        // mesh attachment differ, and SetRarity is called before MeshAttachment here rather than
        // after.
        GearItem Tertius_Backpack = new GearItem(277, "Items/Irradiated Bor Backpack", "Backpack_BorRad", "wood");
        Tertius_Backpack.SetRarity(EItemRarity.Rare);
        Tertius_Backpack.MeshAttachment(ECharacterMeshAttachment.BorRadBackpack);
        Tertius_Backpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        Tertius_Backpack.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        Tertius_Backpack.AddSlotType(ESlotType.BackpackSlot);
        Tertius_Backpack.SetDescriptionTag("Items/Descriptions/Backpack");
        Tertius_Backpack.SetDescriptiveCategory("Items/Categories/Backpack");
        yield return Tertius_Backpack;

        // A) Build
        ConstructionItem storageLocker = new ConstructionItem(2, "Machines/Storage Locker", "StorageLocker");
        // 255 is the largest stack size used anywhere in this method and is shared by most
        // stackable kits and resources.
        storageLocker.StackSize(255);
        // Uses the object-initializer form with only PrefabKey set. Most construction kits here
        // follow this pattern, with a key ending in "Dynamic".
        storageLocker.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "StorageCrateDynamic" });
        storageLocker.SetDescriptionTag("Items/Descriptions/Storage Locker");
        yield return storageLocker;

        // B) Build
        ConstructionItem shackkit = new ConstructionItem(317, "Machines/Shack", "Shack");
        // Stack size 1 keeps each shack kit in its own slot, unlike the 255 of the locker above.
        shackkit.StackSize(1);
        shackkit.SetDescriptionTag("Items/Descriptions/Shack");
        // The only identifier built with the positional constructor. The later arguments are empty
        // strings and 0, and its first argument follows the same "...Dynamic" pattern as the
        // PrefabKey values elsewhere.
        shackkit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier("ShackDynamic", string.Empty, string.Empty, string.Empty, 0));
        yield return shackkit;

        // C) Build
        ConstructionItem Fireplace = new ConstructionItem(316, "Machines/Fireplace", "Fireplace");
        Fireplace.StackSize(1);
        // The only identifier that also sets MaterialKey. This kit has no SetDescriptionTag call.
        Fireplace.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "Fireplace", MaterialKey = "Stone" });
        yield return Fireplace;

        // D) Build
        ConstructionItem wallTorchKit = new ConstructionItem(315, "Items/Torch", "WallLamp");
        // Stack size 5, shared with the fire pit, blast furnace, campfire and trap kits.
        wallTorchKit.StackSize(5);
        // PlacementMode "Ground" is set only here and on the sign kit. Every other identifier
        // leaves PlacementMode unset.
        wallTorchKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "TorchDynamic", PlacementMode = "Ground" });
        yield return wallTorchKit;

        // E) Build
        ConstructionItem woodenChestKit = new ConstructionItem(272, "Machines/Storage Chest", "Storage_WoodenChest");
        // Same setup as the storage locker: stack 255, one PrefabKey and a description tag, but
        // with its own id, icon and prefab.
        woodenChestKit.StackSize(255);
        woodenChestKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "StorageChestDynamic" });
        woodenChestKit.SetDescriptionTag("Items/Descriptions/Storage Chest");
        yield return woodenChestKit;

        // F) Build
        ConstructionItem workbenchKit = new ConstructionItem(3, "Machines/Workbench", "Workbench");
        // Stack 255 applies even though the kit also has a heat transition. That transition uses
        // the same threshold, duration and target as the rancid steak's.
        workbenchKit.StackSize(255);
        workbenchKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "WorkbenchDynamic" });
        // A construction kit with a resource transition. With InternalTemperature at MinValue 100
        // held for 30, it becomes item 51, the Ash resource built further down. The Description
        // text reads RequiredDuration as seconds.
        workbenchKit.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 30f,
            ResultItemId = 51,
            Description = "Turns to ash in 30 seconds when heated to 100 degrees"
        });
        workbenchKit.SetDescriptionTag("Items/Descriptions/Workbench");
        yield return workbenchKit;

        // G) Build
        ConstructionItem fabricatorKit = new ConstructionItem(309, "Machines/Fabricator", "CNCMachine");
        // Stack 1 like the shack. This kit has no description tag.
        fabricatorKit.StackSize(1);
        fabricatorKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "FabricatorDynamic" });
        yield return fabricatorKit;

        // H) Build
        ConsumableItem rawSteak = new ConsumableItem(4, "Items/Raw Steak", "Steak");
        // Nutrition uses AddValueWithMods, as on every food here, while gear uses Continuous. Raw
        // steak gives 5, against 20 for cooked.
        rawSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 5f, 0f));
        rawSteak.SetDescriptiveCategory("Items/Categories/Meat");
        rawSteak.MeshAttachment(ECharacterMeshAttachment.RawSteak);
        // AddResourceTransition returns a ConsumableItem, kept in rawSteak1. The later
        // transitions, the description tag and the yield all go through rawSteak1, so add further
        // setup to rawSteak1 to keep the pattern. The first transition cooks the steak: at
        // InternalTemperature 100 for 20 it becomes item 5, the cooked steak.
        ConsumableItem rawSteak1 = rawSteak.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 20f,
            ResultItemId = 5,
            Description = "Cook under medium heat for 20s"
        });
        // Spoiling rule: MinValue -10 held for 1200 gives item 6, the rancid steak; 1200 seconds
        // is the 20 minutes in the text. FallOff is set only on the six spoil and freeze
        // transitions in this method (two each on raw steak, cooked steak and Owrong).
        rawSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = -10f,
            RequiredDuration = 1200f,
            ResultItemId = 6,
            FallOff = 0.01f,
            Description = "Goes off in 20 mins at room temperature"
        });
        // Freezing rule. It sets MaxValue, not MinValue, with the same -10 boundary used by the
        // spoil rule above, so the two rules meet at -10. After 120 it becomes item 150, the
        // frozen raw steak. TransitionStack false is passed explicitly here, as on every freeze,
        // thaw and irradiate rule.
        rawSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MaxValue = -10f,
            RequiredDuration = 120f,
            ResultItemId = 150,
            FallOff = 0.01f,
            Description = "Freezes in 120s when refrigerated below -10°",
            TransitionStack = false,
        });
        // Every steak and Owrong food item uses the same Generic Food description tag.
        rawSteak1.SetDescriptionTag("Items/Descriptions/Generic Food");
        // Yields rawSteak1, the value returned by AddResourceTransition, rather than the rawSteak
        // local.
        yield return rawSteak1;
        // I) Build
        ConsumableItem cookedSteak = new ConsumableItem(5, "Items/Cooked Steak", "Steak_Cooked");
        cookedSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 20f, 0f));
        // Cooked steak adds Health 3 on top of Nutrition 20. Compare the rancid steak's Health
        // -20.
        cookedSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.AddValueWithMods, 3f, 0f));
        cookedSteak.SetDescriptiveCategory("Items/Categories/Meat");
        cookedSteak.MeshAttachment(ECharacterMeshAttachment.CookedSteak);
        // Overcooking rule. At MinValue 100 for 50 it becomes ash (51). Holding raw steak at 100
        // therefore passes through two steps: 4 becomes 5 after 20 by the raw steak's rule, then 5
        // becomes 51 after a further 50 by this rule.
        ConsumableItem cookedSteak1 = cookedSteak.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 50f,
            ResultItemId = 51,
            Description = "Burns in 50s when over cooked"
        });
        // Spoils into the same rancid item 6 as raw steak, with half the duration: 600, the 10
        // minutes in the text, against raw steak's 1200.
        cookedSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = -10f,
            RequiredDuration = 600f,
            ResultItemId = 6,
            FallOff = 0.01f,
            Description = "Goes off in 10 mins at room temperature"
        });
        // Freezes below the same -10 boundary, but RequiredDuration is 30, against raw steak's
        // 120. ResultItemId 151 is the frozen cooked steak built next.
        cookedSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MaxValue = -10f,
            RequiredDuration = 30f,
            ResultItemId = 151,
            FallOff = 0.01f,
            Description = "Freezes in 120s when refrigerated below -10°",
            TransitionStack = false,
        });
        // Rarity is set on cooked steak, frozen cooked, frozen raw and Owrong, but not on raw or
        // rancid steak.
        cookedSteak1.SetRarity(EItemRarity.Rare);
        cookedSteak1.SetDescriptionTag("Items/Descriptions/Generic Food");
        yield return cookedSteak1;

        // J) Build
        ConsumableItem frozenCookedSteak = new ConsumableItem(151, "Items/Frozen Cooked Steak", "SteakFrozenCooked");
        frozenCookedSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 5f, 0f));
        // Eating it adds the Cold binary effect. The AppliedEntityBinaryEffect carries a name, a
        // text key and a description key, holds one Continuous InternalTemperature -1 effect, and
        // AutoExpire(20) limits its lifetime. Each setter in the chain returns the object the next
        // call uses, and the final result is passed to EntityEffectAddBinaryEffect.
        frozenCookedSteak.AddEffect(new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Cold, new AppliedEntityBinaryEffect("StatBarsFreezing", "EntityStats/BinaryEffects/Cooling").SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/Cooling").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.InternalTemperature, EEntityEffectFluidModifierType.Continuous, -1f, 0f)).AutoExpire(20f)));
        frozenCookedSteak.SetDescriptiveCategory("Items/Categories/Meat");
        frozenCookedSteak.MeshAttachment(ECharacterMeshAttachment.CookedSteak);
        // Thaws at MinValue -3 after 240 (4 minutes per the text) back to item 5, the cooked steak
        // it froze from.
        ConsumableItem frozenCookedSteak1 = frozenCookedSteak.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = -3f,
            RequiredDuration = 240f,
            ResultItemId = 5,
            Description = "Thaws in 4 mins when at room temperature",
            TransitionStack = false,
        });
        // A faster second thaw route: at 100 for 15 it also returns to 5. SetRarity,
        // SetDescriptionTag and StackSize are chained on this call's return value and the chain's
        // result is not stored; the yield below uses frozenCookedSteak1.
        frozenCookedSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 15f,
            ResultItemId = 5,
            Description = "Thaws in 15s when heated",
            TransitionStack = false,
        }).SetRarity(EItemRarity.Rare).SetDescriptionTag("Items/Descriptions/Generic Food").StackSize(255);

        // Frozen items get stack 255 in that chain; their unfrozen sources have no StackSize call.
        yield return frozenCookedSteak1;

        // K) Build
        ConsumableItem frozenRawSteak = new ConsumableItem(150, "Items/Frozen Raw Steak", "SteakFrozen");
        frozenRawSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 10f, 0f));
        // Same Cold binary effect setup as the frozen cooked steak, but the inner effect targets
        // ExternalTemperature with -5, where the frozen cooked steak's targets InternalTemperature
        // with -1.
        frozenRawSteak.AddEffect(new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Cold, new AppliedEntityBinaryEffect("StatBarsFreezing", "EntityStats/BinaryEffects/Cooling").SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/Cooling").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -5f, 0f)).AutoExpire(20f)));
        frozenRawSteak.SetDescriptiveCategory("Items/Categories/Meat");
        frozenRawSteak.MeshAttachment(ECharacterMeshAttachment.RawSteak);
        // Thaws at MinValue 3 (the frozen cooked steak uses -3) after 240 back to item 4, closing
        // the loop 4 to 150 to 4.
        ConsumableItem frozenRawSteak1 = frozenRawSteak.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 3f,
            RequiredDuration = 240f,
            ResultItemId = 4,
            Description = "Thaws in 4 mins when at room temperature",
            TransitionStack = false,
        });
        // Heat thaw: 100 for 15 gives raw steak 4 again, not cooked steak. The chained setters
        // mirror the frozen cooked steak's, with the same discarded chain result.
        frozenRawSteak1.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 15f,
            ResultItemId = 4,
            Description = "Thaws in 15s when heated",
            TransitionStack = false,
        }).SetRarity(EItemRarity.Rare).SetDescriptionTag("Items/Descriptions/Generic Food").StackSize(255);

        // Yields frozenRawSteak1 from the first AddResourceTransition, just as the frozen cooked
        // steak block does.
        yield return frozenRawSteak1;

        // L) Build
        ConsumableItem rancidSteak = new ConsumableItem(6, "Items/Rancid Steak", "Steak_Rancid");
        // StackSize returns an object on which AddResourceTransition is chained. That result is
        // discarded and the later calls and the yield use the rancidSteak local. The transition
        // turns it into ash (51) at 100 for 30.
        rancidSteak.StackSize(255).AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100f,
            RequiredDuration = 30f,
            ResultItemId = 51,
            Description = "Turns to ash in 30 seconds when heated to 100 degrees"
        });
        rancidSteak.SetDescriptiveCategory("Items/Categories/Meat");
        rancidSteak.MeshAttachment(ECharacterMeshAttachment.RancidSteak);
        rancidSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 10f, 0f));
        // The negative Health value offsets the positive Nutrition 10, so eating rancid steak has
        // a cost that fresh steak does not.
        rancidSteak.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        rancidSteak.SetDescriptionTag("Items/Descriptions/Generic Food");
        yield return rancidSteak;

        // P) Build
        ResourceItem ruby = new ResourceItem(12, "Items/Ruby", "Gem_Red");
        ruby.StackSize(1);
        ruby.SetRarity(EItemRarity.Legendary);
        ruby.SetDescriptiveCategory("Items/Categories/Gem");
        yield return ruby;

        // Rough and cut diamond share the Gem category with ruby and amber. Diamond dust below
        // does not set a category.
        ResourceItem roughDiamond = new ResourceItem(322, "Items/Rough Diamond", "Diamond_Rough");
        roughDiamond.StackSize(1);
        roughDiamond.SetRarity(EItemRarity.Rare);
        roughDiamond.SetDescriptiveCategory("Items/Categories/Gem");
        yield return roughDiamond;

        ResourceItem shapedDiamond = new ResourceItem(323, "Items/Cut Diamond", "Diamond_Shaped");
        shapedDiamond.StackSize(1);
        shapedDiamond.SetRarity(EItemRarity.Legendary);
        shapedDiamond.SetDescriptiveCategory("Items/Categories/Gem");
        yield return shapedDiamond;

        // The only diamond item with stack 255. Both it and the saw are Uncommon.
        ResourceItem diamondDust = new ResourceItem(324, "Items/Diamond Dust", "Diamond_Dust");
        diamondDust.StackSize(255);
        diamondDust.SetRarity(EItemRarity.Uncommon);
        yield return diamondDust;

        // Diamond saw has no StackSize call, so it keeps whatever ResourceItem uses when StackSize
        // is never called.
        ResourceItem diamondSaw = new ResourceItem(325, "Items/Diamond Saw", "Diamond_Saw");
        diamondSaw.SetRarity(EItemRarity.Uncommon);
        yield return diamondSaw;

        // Stack 255 and Uncommon like diamond dust. It has no category or description tag.
        ResourceItem tokarAcid = new ResourceItem(326, "Items/Tokar Acid", "Icon-Sets-2_73");
        tokarAcid.StackSize(255);
        tokarAcid.SetRarity(EItemRarity.Uncommon);
        yield return tokarAcid;

        // R) Build
        ResourceItem amber = new ResourceItem(87, "Items/Amber", "Gem_Orange");
        amber.StackSize(255);
        amber.SetRarity(EItemRarity.Uncommon);
        amber.SetDescriptiveCategory("Items/Categories/Gem");
        amber.AddSlotType(ESlotType.AmberSlot);
        yield return amber;

        // S) Build
        GunItem boltactionrifle = new GunItem(7, "Items/Bolt Action Rifle", "Gun_Boltaction");
        boltactionrifle.MeshAttachment(ECharacterMeshAttachment.Boltaction);
        boltactionrifle.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -50f, 0f));
        boltactionrifle.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -55f, 0f));
        // Each gun sets two muzzle offsets, one through SetMuzzleFlashOffset and one through
        // SetMuzzleFpsFlashOffset. The third component is the largest in every pair, from 0.1680
        // on the pistol to 0.908 here.
        boltactionrifle.SetMuzzleFlashOffset(-0.0959f, 0.0181f, 0.908f);
        boltactionrifle.SetMuzzleFpsFlashOffset(0f, 0f, 0.8465f);
        // 900 is the ShotPower of every gun in this method. Spears use 40 and bows between 30 and
        // 120.
        boltactionrifle.ShotPower(900f);
        boltactionrifle.RefireTime(1.5f);
        boltactionrifle.ReloadTime(3.2f);
        boltactionrifle.AnimationWeaponType(3);
        boltactionrifle.SetDescriptiveCategory("Items/Categories/Bolt Action");
        boltactionrifle.SetRarity(EItemRarity.Uncommon);
        yield return boltactionrifle;

        // The only AutomaticGunItem. The semi-auto variant below is a plain GunItem with the same
        // icon, damage, clip and offsets.
        AutomaticGunItem mondiniumLMG = new AutomaticGunItem(98, "Items/Assault Rifle Auto", "M4A2Rifle");
        mondiniumLMG.MeshAttachment(ECharacterMeshAttachment.AssaultRifle);
        mondiniumLMG.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        mondiniumLMG.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        mondiniumLMG.ShotPower(900f);
        // RefireTime 0.05, against 0.01 on the semi-auto. This one has no KickbackAmount call.
        mondiniumLMG.RefireTime(0.05f);
        mondiniumLMG.ClipSize(30);
        mondiniumLMG.SetMuzzleFlashOffset(-0.0689f, 0.0000f, 0.6106f);
        mondiniumLMG.SetMuzzleFpsFlashOffset(0.0007f, -0.0276f, 0.5909f);
        mondiniumLMG.AnimationWeaponType(8);
        mondiniumLMG.SetFireSoundGroup(ESoundGroupType.AssaultRifleFire);
        mondiniumLMG.SetDescriptiveCategory("Items/Categories/Assault Rifle");
        // SetAmmoType takes an EItemCode, not a numeric id. The AR Bullet resource itself is built
        // further down with id 278.
        mondiniumLMG.SetAmmoType(EItemCode.ARBullet);
        mondiniumLMG.SetRarity(EItemRarity.Rare);
        yield return mondiniumLMG;

        // Id 225. Compared with the automatic rifle, it adds KickbackAmount(0.8f) and sets
        // RefireTime 0.01.
        GunItem mondiniumLMG_semiauto = new GunItem(225, "Items/Assault Rifle Semi", "M4A2Rifle");
        mondiniumLMG_semiauto.MeshAttachment(ECharacterMeshAttachment.AssaultRifleSemi);
        mondiniumLMG_semiauto.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        mondiniumLMG_semiauto.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        mondiniumLMG_semiauto.ShotPower(900f);
        mondiniumLMG_semiauto.KickbackAmount(0.8f);
        mondiniumLMG_semiauto.RefireTime(0.01f);
        mondiniumLMG_semiauto.ClipSize(30);
        mondiniumLMG_semiauto.SetMuzzleFlashOffset(-0.0689f, 0.0000f, 0.6106f);
        mondiniumLMG_semiauto.SetMuzzleFpsFlashOffset(0.0007f, -0.0276f, 0.5909f);
        mondiniumLMG_semiauto.AnimationWeaponType(8);
        mondiniumLMG_semiauto.SetFireSoundGroup(ESoundGroupType.AssaultRifleFire);
        mondiniumLMG_semiauto.SetAmmoType(EItemCode.ARBullet);
        mondiniumLMG_semiauto.SetDescriptiveCategory("Items/Categories/Assault Rifle");
        mondiniumLMG_semiauto.SetRarity(EItemRarity.Rare);
        yield return mondiniumLMG_semiauto;

        // T) Build
        GunItem previousversionrifle = new GunItem(279, "Items/Pistol", "Gun_Pistol");
        previousversionrifle.MeshAttachment(ECharacterMeshAttachment.Pistol);
        previousversionrifle.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -17f, 0f));
        previousversionrifle.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -17f, 0f));
        previousversionrifle.ShotPower(900f);
        previousversionrifle.KickbackAmount(0.8f);
        previousversionrifle.RefireTime(0.002f);
        previousversionrifle.ReloadTime(1.2f);
        previousversionrifle.ClipSize(12);
        previousversionrifle.SetMuzzleFlashOffset(-0.1135f, -0.0075f, 0.2000f);
        previousversionrifle.SetMuzzleFpsFlashOffset(-0.0087f, 0.0170f, 0.1680f);
        previousversionrifle.AnimationWeaponType(4);
        previousversionrifle.SetFireSoundGroup(ESoundGroupType.PistolFire);
        previousversionrifle.SetDescriptiveCategory("Items/Categories/Pistol");
        previousversionrifle.SetAmmoType(EItemCode.PistolBullet);
        previousversionrifle.SetRarity(EItemRarity.Rare);
        yield return previousversionrifle;

        // T) Build
        GunItem flareGun = new GunItem(311, "Items/Flare Gun", "Gun_Pistol");
        flareGun.MeshAttachment(ECharacterMeshAttachment.Pistol);
        flareGun.ShotPower(900f);
        flareGun.KickbackAmount(0.8f);
        flareGun.RefireTime(0.002f);
        flareGun.ReloadTime(1.2f);
        flareGun.ClipSize(12);
        flareGun.SetMuzzleFlashOffset(-0.1135f, -0.0075f, 0.2000f);
        flareGun.SetMuzzleFpsFlashOffset(-0.0087f, 0.0170f, 0.1680f);
        flareGun.AnimationWeaponType(4);
        flareGun.SetFireSoundGroup(ESoundGroupType.PistolFire);
        flareGun.SetAmmoType(EItemCode.PistolBullet);
        flareGun.SetRarity(EItemRarity.Rare);
        yield return flareGun;

        // U) Build
        ShotgunItem shotgunIron = new ShotgunItem(125, "Items/Shotgun", "Shotgun");
        shotgunIron.MeshAttachment(ECharacterMeshAttachment.Shotgun);
        shotgunIron.ProjectilePrefab("PelletProjectile");
        shotgunIron.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        shotgunIron.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        shotgunIron.ShotPower(900f);
        // Clip 6 with RefireTime 1. It has no ReloadTime call, like the bolt action rifle.
        shotgunIron.ClipSize(6);
        shotgunIron.RefireTime(1f);
        shotgunIron.SetMuzzleFlashOffset(-0.0822f, 0.0037f, 0.5541f);
        shotgunIron.SetMuzzleFpsFlashOffset(-0.0860f, 0.0040f, 0.5690f);
        shotgunIron.SetFireSoundGroup(ESoundGroupType.ShotgunFire);
        shotgunIron.AnimationWeaponType(10);
        shotgunIron.SetDescriptiveCategory("Items/Categories/Shotgun");
        shotgunIron.SetAmmoType(EItemCode.ShotgunShell);
        shotgunIron.SetRarity(EItemRarity.Rare);
        yield return shotgunIron;

        // T) Build
        GunItem rocketLauncher = new GunItem(313, "Items/Rocket Launcher", "Shotgun");
        rocketLauncher.MeshAttachment(ECharacterMeshAttachment.Shotgun);
        rocketLauncher.ProjectilePrefab("RocketProjectile");
        rocketLauncher.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        rocketLauncher.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        rocketLauncher.ShotPower(900f);
        rocketLauncher.ClipSize(6);
        rocketLauncher.RefireTime(1f);
        rocketLauncher.SetMuzzleFlashOffset(-0.0822f, 0.0037f, 0.5541f);
        rocketLauncher.SetMuzzleFpsFlashOffset(-0.0860f, 0.0040f, 0.5690f);
        rocketLauncher.SetFireSoundGroup(ESoundGroupType.ShotgunFire);
        rocketLauncher.AnimationWeaponType(10);
        rocketLauncher.SetDescriptiveCategory("Items/Categories/Shotgun");
        rocketLauncher.SetAmmoType(EItemCode.ShotgunShell);
        rocketLauncher.SetRarity(EItemRarity.Rare);
        yield return rocketLauncher;

        // U) Build
        SpearItem stoneSpear = new SpearItem(128, "Items/Basic Spear", "Spear");
        stoneSpear.MeshAttachment(ECharacterMeshAttachment.Spear);
        // Damage -80 is larger in size than the PlayerToCreatureDamage -50 here. The three chained
        // spears below use equal values for both.
        stoneSpear.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -80f, 0f));
        stoneSpear.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -50f, 0f));
        stoneSpear.ShotPower(40f);
        stoneSpear.SetFireSoundGroup(ESoundGroupType.BowFire);
        stoneSpear.AnimationWeaponType(11);
        stoneSpear.WorldItemPrefab("WorldItemSpear");
        stoneSpear.SetDescriptiveCategory("Items/Categories/Spear");
        stoneSpear.SetRarity(EItemRarity.Common);
        yield return stoneSpear;
        // Each setter returns the object the next call is made on, and the last call's result is
        // yielded directly. The compiler therefore requires that result to be usable as IItem.
        // Damage climbs from -80 on the basic spear to -100 here.
        yield return new SpearItem(228, "Items/Sharp Spear", "SpearBrown").MeshAttachment(ECharacterMeshAttachment.SpearGreen).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -100f, 0f)).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -100f, 0f)).ShotPower(40f).SetFireSoundGroup(ESoundGroupType.BowFire).AnimationWeaponType(11).WorldItemPrefab("WorldItemSpearGreen").SetDescriptiveCategory("Items/Categories/Spear").SetRarity(EItemRarity.Common);
        // Ice spear: -150 on both damage effects, matching the molten spear below, with its own
        // mesh and world prefab.
        yield return new SpearItem(226, "Items/Ice Spear", "SpearDark").MeshAttachment(ECharacterMeshAttachment.SpearCold).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -150f, 0f)).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -150f, 0f)).ShotPower(40f).SetFireSoundGroup(ESoundGroupType.BowFire).AnimationWeaponType(11).WorldItemPrefab("WorldItemSpearIce").SetDescriptiveCategory("Items/Categories/Spear").SetRarity(EItemRarity.Common);
        // Molten spear, the last of the four spears, all of which share AnimationWeaponType 11 and
        // Common rarity.
        yield return new SpearItem(227, "Items/Molten Spear", "SpearCrystal").MeshAttachment(ECharacterMeshAttachment.SpearMolten).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -150f, 0f)).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -150f, 0f)).ShotPower(40f).SetFireSoundGroup(ESoundGroupType.BowFire).AnimationWeaponType(11).WorldItemPrefab("WorldItemSpearMolten").SetDescriptiveCategory("Items/Categories/Spear").SetRarity(EItemRarity.Common);

        // C) Build
        GearItem generictoptshirt = new GearItem(95, "Dirty Doubleshirt", "TShirtLong_Grey", "wood");
        generictoptshirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.GenericTorso);
        generictoptshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        // CreatureDamageArmor 4 on both long shirts is the highest armor value among the cloth
        // items; plain T-shirts give 1 or 2.
        generictoptshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 4f, 0f));
        generictoptshirt.AddSlotType(ESlotType.BodySlot);
        yield return generictoptshirt;

        // D) Build
        GearItem greentoptshirt = new GearItem(105, "Dirtyer Doubleshirt", "TShirtLong_Brown", "wood");
        greentoptshirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.LongShirt);
        greentoptshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        greentoptshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 4f, 0f));
        greentoptshirt.AddSlotType(ESlotType.BodySlot);
        yield return greentoptshirt;

        // E) Build
        GearItem brownshirt = new GearItem(141, "Shitty TShirt", "TShirt_Brown", "wood");
        brownshirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        brownshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        brownshirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        brownshirt.AddSlotType(ESlotType.BodySlot);
        yield return brownshirt;

        // F) Build
        GearItem brownShirt = new GearItem(107, "Brown TShirt", "TShirt_Brown", "wood");
        brownShirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        brownShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        brownShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        brownShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        brownShirt.AddSlotType(ESlotType.BodySlot);
        yield return brownShirt;

        // G) Build
        GearItem greyShirt = new GearItem(109, "Gray TShirt", "TShirt_Grey", "wood");
        greyShirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        greyShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        greyShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        greyShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        // The TShirt-mesh items call MaterialVariant with 1 (grey), 2 (green), 3 (white) and 4
        // (Poo), while the two brown T-shirts make no call. Only the number passed differs between
        // them.
        greyShirt.MaterialVariant(1);
        greyShirt.AddSlotType(ESlotType.BodySlot);
        yield return greyShirt;

        // I) Build
        GearItem greenShirt = new GearItem(110, "Green TShirt", "TShirt_Green", "wood");
        greenShirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        // Green and white T-shirts give no ColdProtection, only 15 SunProtection and 2 armor.
        greenShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        greenShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        greenShirt.MaterialVariant(2);
        greenShirt.AddSlotType(ESlotType.BodySlot);
        yield return greenShirt;

        // J) Build
        GearItem whiteShirt = new GearItem(111, "White TShirt", "TShirt_Grey", "wood");
        whiteShirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        whiteShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        whiteShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        whiteShirt.MaterialVariant(3);
        whiteShirt.AddSlotType(ESlotType.BodySlot);
        yield return whiteShirt;

        // K) Build
        GearItem shitShirt = new GearItem(112, "Poo TShirt", "TShirt_Brown", "wood");
        shitShirt.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.TShirt);
        shitShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        shitShirt.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        shitShirt.MaterialVariant(4);
        shitShirt.AddSlotType(ESlotType.BodySlot);
        yield return shitShirt;

        // L) Build
        GearItem basicPants = new GearItem(140, "Basic Pants", "Jeans_Blue", "wood");
        basicPants.BodyPartItem(ECharacterMeshBodyPart.LongLegs, ECharacterMeshBodyPartItem.GenericPants);
        basicPants.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        basicPants.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        basicPants.AddSlotType(ESlotType.LegSlot);
        yield return basicPants;

        // M) Build
        GearItem warmpants = new GearItem(94, "Warm Jeans", "Jeans_Blue", "wood");
        warmpants.BodyPartItem(ECharacterMeshBodyPart.LongLegs, ECharacterMeshBodyPartItem.GenericPants);
        warmpants.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        warmpants.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        warmpants.AddSlotType(ESlotType.LegSlot);
        yield return warmpants;

        // N) Build
        GearItem basicBoots = new GearItem(96, "Basic Boots", "Boots_Military", "wood");
        basicBoots.BodyPartItem(ECharacterMeshBodyPart.LowFeet, ECharacterMeshBodyPartItem.GenericBoots);
        basicBoots.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        basicBoots.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        basicBoots.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.Continuous, 0.2f, 0f));
        basicBoots.AddSlotType(ESlotType.FeetSlot);
        yield return basicBoots;

        // O) Build
        GearItem greySneakers = new GearItem(104, "Grey Sneakers", "SneakersGrey", "wood");
        greySneakers.BodyPartItem(ECharacterMeshBodyPart.LowFeet, ECharacterMeshBodyPartItem.Sneakers);
        // MaterialVariant(0) is passed explicitly here, and the brown sneakers pass 1. Both share
        // the Sneakers mesh item and the same three effects.
        greySneakers.MaterialVariant(0);
        greySneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        greySneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        greySneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.Continuous, 0.4f, 0f));
        greySneakers.AddSlotType(ESlotType.FeetSlot);
        yield return greySneakers;

        // P) Build
        GearItem brownSneakers = new GearItem(119, "Brown Sneakers", "SneakersBrown", "wood");
        brownSneakers.BodyPartItem(ECharacterMeshBodyPart.LowFeet, ECharacterMeshBodyPartItem.Sneakers);
        brownSneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 2f, 0f));
        brownSneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        brownSneakers.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.Continuous, 0.4f, 0f));
        brownSneakers.MaterialVariant(1);
        brownSneakers.AddSlotType(ESlotType.FeetSlot);
        yield return brownSneakers;

        // Q) Build
        GearItem greyBeanie = new GearItem(102, "Grey Beanie", "Beanie_Grey", "wood");
        greyBeanie.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.Beanie);
        greyBeanie.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        greyBeanie.AddSlotType(ESlotType.HeadSlot);
        yield return greyBeanie;

        // R) Build
        GearItem blueBeanie = new GearItem(116, "Blue Beanie", "Beanie_Blue", "wood");
        blueBeanie.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.Beanie);
        blueBeanie.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        blueBeanie.MaterialVariant(1);
        blueBeanie.AddSlotType(ESlotType.HeadSlot);
        yield return blueBeanie;

        // R1) Build
        GearItem orangeBeanie = new GearItem(117, "Orange Beanie", "Beanie_Brown", "wood");
        orangeBeanie.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.Beanie);
        orangeBeanie.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        orangeBeanie.MaterialVariant(2);
        orangeBeanie.AddSlotType(ESlotType.HeadSlot);
        yield return orangeBeanie;


        // R1) Build
        GearItem ushankahat = new GearItem(281, "Ushanka", "Hat_Ushanka", "wood");
        ushankahat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.WinterHat);
        ushankahat.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        ushankahat.MaterialVariant(2);
        ushankahat.AddSlotType(ESlotType.HeadSlot);
        yield return ushankahat;

        // The head slot takes hair items too; this one gives 3 SunProtection.
        GearItem Emo_Hair = new GearItem(103, "EmoHair", "EmoHair", "wood");
        Emo_Hair.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.EmoHair);
        Emo_Hair.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        Emo_Hair.AddSlotType(ESlotType.HeadSlot);
        yield return Emo_Hair;

        // Ids 113 and 114 pass "HairColor2" and "HairColor3" as names, use the DefaultHead mesh
        // item with variants 1 and 2, and add no effects.
        GearItem soldierHat = new GearItem(113, "HairColor2", "Hat_Military", "wood");
        soldierHat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.DefaultHead);
        soldierHat.MaterialVariant(1);
        soldierHat.AddSlotType(ESlotType.HeadSlot);
        yield return soldierHat;

        GearItem soldierhad2Hat = new GearItem(114, "HairColor3", "Hat_Military", "wood");
        soldierhad2Hat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.DefaultHead);
        soldierhad2Hat.MaterialVariant(2);
        soldierhad2Hat.AddSlotType(ESlotType.HeadSlot);
        yield return soldierhad2Hat;






        // R) Build
        GearItem checkshigimask = new GearItem(282, "Items/Jalvavo Mask", "Mask_RegJalvavo", "wood");
        checkshigimask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.JalvavoMask);
        checkshigimask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        checkshigimask.MaterialVariant(0);
        checkshigimask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return checkshigimask;

        // R) Build
        GearItem blueshigimask = new GearItem(283, "Items/Arctic Jalvavo Mask", "Mask_SnowJalvavo", "wood");
        blueshigimask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.JalvavoMask);
        blueshigimask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        blueshigimask.MaterialVariant(1);
        blueshigimask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return blueshigimask;

        // R) Build
        GearItem browncloth = new GearItem(284, "Items/Wolf Jalvavo Mask", "Mask_WolfJalvavo", "wood");
        browncloth.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.JalvavoMask);
        browncloth.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        browncloth.MaterialVariant(2);
        browncloth.AddSlotType(ESlotType.BeardMaskSlot);
        yield return browncloth;

        // R) Build
        GearItem forrestmask = new GearItem(285, "Items/Forest Jalvavo Mask", "Mask_ForrestJalvavoReg", "wood");
        forrestmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.ForrestJalvavoMask);
        forrestmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        forrestmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return forrestmask;

        // S) Build
        GearItem template_mask = new GearItem(286, "Items/Bor Mask", "Mask_BorReg", "wood");
        template_mask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.BorMask);
        template_mask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        template_mask.MaterialVariant(0);
        template_mask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return template_mask;

        // T) Build
        GearItem radiatedmask = new GearItem(287, "Items/Irradiated Bor Mask", "Mask_BorRadiation", "wood");
        radiatedmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.BorMask);
        radiatedmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        radiatedmask.MaterialVariant(1);
        radiatedmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return radiatedmask;

        // S) Build
        GearItem tokarmask = new GearItem(288, "Items/Tokar Mask", "Face_TokarReg", "wood");
        tokarmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.TokarMask);
        tokarmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        tokarmask.MaterialVariant(0);
        tokarmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return tokarmask;

        // T) Build
        GearItem albinotokarmask = new GearItem(289, "Items/Albino Tokar Mask", "Face_TokarReg", "wood");
        albinotokarmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.TokarMask);
        albinotokarmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        albinotokarmask.MaterialVariant(1);
        albinotokarmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return albinotokarmask;

        // S) Build
        GearItem bluerainbowmask = new GearItem(290, "Items/Blue Tokar Mask", "Face_Rainbow", "wood");
        bluerainbowmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.TokarMask);
        bluerainbowmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        bluerainbowmask.MaterialVariant(3);
        bluerainbowmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return bluerainbowmask;

        // T) Build
        GearItem redtokarmask = new GearItem(291, "Items/Parrot Tokar Mask", "Face_TokarRed", "wood");
        redtokarmask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.TokarMask);
        redtokarmask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        redtokarmask.MaterialVariant(2);
        redtokarmask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return redtokarmask;

        // S) Build
        GearItem yetimask = new GearItem(292, "Items/Yeti Mask", "Face_Yeti", "wood");
        yetimask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.YetiMask);
        yetimask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        yetimask.MaterialVariant(0);
        yetimask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return yetimask;

        // T) Build
        GearItem sasquachMask = new GearItem(293, "Items/Sasquatch Mask", "Face_Sasquatch", "wood");
        sasquachMask.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.YetiMask);
        sasquachMask.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        sasquachMask.MaterialVariant(1);
        sasquachMask.AddSlotType(ESlotType.BeardMaskSlot);
        yield return sasquachMask;

        // C) Build
        GearItem noviceBodyArmour = new GearItem(68, "Items/Chemsuit Jacket", "ChemSuitJacket", "wood");
        noviceBodyArmour.SetRarity(EItemRarity.Rare);
        noviceBodyArmour.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.MediumArmourTorso);
        noviceBodyArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        noviceBodyArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        // Toxin and Radiation use ImpactMultiplier -0.5 on both jacket and pants; the gloves use
        // -0.3 and -0.1.
        noviceBodyArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0f, true, true, false));
        noviceBodyArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0f, true, true, false));
        noviceBodyArmour.AddSlotType(ESlotType.BodySlot);
        yield return noviceBodyArmour;

        // D) Build
        GearItem noviceLegArmour = new GearItem(69, "Items/Chemsuit Pants", "ChemSuitPants", "wood");
        noviceLegArmour.SetRarity(EItemRarity.Rare);
        noviceLegArmour.BodyPartItem(ECharacterMeshBodyPart.LongLegs, ECharacterMeshBodyPartItem.MediumArmourPants);
        noviceLegArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.CreatureDamageArmor, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        noviceLegArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        noviceLegArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0f, true, true, false));
        noviceLegArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0f, true, true, false));
        noviceLegArmour.AddSlotType(ESlotType.LegSlot);
        yield return noviceLegArmour;

        // E) Build
        GearItem noviceFootArmour = new GearItem(70, "Items/Rubber Boots", "ChemSuitBoots", "wood");
        noviceFootArmour.SetRarity(EItemRarity.Rare);
        noviceFootArmour.BodyPartItem(ECharacterMeshBodyPart.LowFeet, ECharacterMeshBodyPartItem.MediumArmourBoots);
        noviceFootArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 3f, 0f));
        noviceFootArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.Continuous, 0.2f, 0f));
        noviceFootArmour.AddSlotType(ESlotType.FeetSlot);
        yield return noviceFootArmour;

        // F) Build
        GearItem noviceHeadArmour = new GearItem(71, "Items/Gas Mask", "ChemSuitMask", "wood");
        noviceHeadArmour.SetRarity(EItemRarity.Rare);
        noviceHeadArmour.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.MediumArmourHelmet);
        noviceHeadArmour.AddSlotType(ESlotType.BeardMaskSlot);
        yield return noviceHeadArmour;

        // G) Build
        GearItem noviceHandsArmour = new GearItem(72, "Items/Rubber Gloves", "ChemSuitGloves", "wood");
        noviceHandsArmour.SetRarity(EItemRarity.Rare);
        noviceHandsArmour.BodyPartItem(ECharacterMeshBodyPart.Hands, ECharacterMeshBodyPartItem.MediumArmourHands);
        noviceHandsArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 5f, 0f));
        noviceHandsArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.ImpactMultiplier, -0.3f, 0f, true, true, false));
        noviceHandsArmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.ImpactMultiplier, -0.1f, 0f, true, true, false));
        noviceHandsArmour.AddSlotType(ESlotType.HandsSlot);
        yield return noviceHandsArmour;


        // A) Build
        GearItem winteronebodyarmour = new GearItem(129, "Items/Gray Winter Jacket", "WinterJacket01", "wood");
        winteronebodyarmour.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.WinterJacket);
        winteronebodyarmour.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        winteronebodyarmour.AddSlotType(ESlotType.BodySlot);
        yield return winteronebodyarmour;

        // B) Build
        GearItem winteronebodyarmour2 = new GearItem(130, "Items/Red Winter Jacket", "WinterJacket02", "wood");
        winteronebodyarmour2.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.WinterJacket);
        winteronebodyarmour2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 120f, 0f));
        winteronebodyarmour2.MaterialVariant(1);
        winteronebodyarmour2.AddSlotType(ESlotType.BodySlot);
        yield return winteronebodyarmour2;

        // L) Build
        GearItem aussieHat = new GearItem(214, "Aussie Hat", "HatAkubra", "wood");
        aussieHat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.AussieHat);
        aussieHat.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        aussieHat.AddSlotType(ESlotType.HeadSlot);
        yield return aussieHat;

        // L) Build
        GearItem sombreroHat = new GearItem(220, "Sombrero", "Hats_Sombrero", "wood");
        sombreroHat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.Sombrero);
        sombreroHat.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        sombreroHat.AddSlotType(ESlotType.HeadSlot);
        yield return sombreroHat;

        // L) Build
        GearItem skaterHat = new GearItem(219, "Skater Hat", "Hat_Skater", "wood");
        skaterHat.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FallDamageProxy, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f, 0f));
        skaterHat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.StackHat);
        skaterHat.AddSlotType(ESlotType.HeadSlot);
        yield return skaterHat;

        // L) Build
        GearItem mulletHat = new GearItem(221, "Mullet", "Hair_Mullet", "wood");
        mulletHat.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.Mullet);
        mulletHat.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        mulletHat.AddSlotType(ESlotType.HeadSlot);
        yield return mulletHat;

        // L) Build
        GearItem outback = new GearItem(217, "Singlet", "ShirtWifebeaterWhite", "wood");
        outback.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        outback.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        outback.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.Singlet);
        outback.AddSlotType(ESlotType.BodySlot);
        yield return outback;

        // L) Build
        GearItem outback2 = new GearItem(218, "Singlet", "ShirtWifebeaterBlue", "wood");
        outback2.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.Singlet);
        outback2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        outback2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        outback2.MaterialVariant(1);
        outback2.AddSlotType(ESlotType.BodySlot);
        yield return outback2;

        // L) Build
        GearItem flannelCow = new GearItem(216, "Flannel Shirt", "ShirtFlannoSleeveless", "wood");
        flannelCow.BodyPartItem(ECharacterMeshBodyPart.Torso, ECharacterMeshBodyPartItem.FlannelShirt);
        flannelCow.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ColdProtection, EEntityEffectFluidModifierType.Continuous, 1f, 0f));
        flannelCow.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        flannelCow.AddSlotType(ESlotType.BodySlot);
        yield return flannelCow;

        // C) Build
        ResourceItem stoneResource = new ResourceItem(17, "Items/Flint", "Flint 1");
        stoneResource.StackSize(255);
        stoneResource.SetDescriptiveCategory("Items/Categories/Mineral");
        stoneResource.WorldItemPrefab("WorldItemOre");
        yield return stoneResource;

        // D) Build
        ResourceItem stonesResource = new ResourceItem(19, "Items/Stone", "Rock");
        stonesResource.StackSize(255);
        stonesResource.SetDescriptiveCategory("Items/Categories/Mineral");
        stonesResource.WorldItemPrefab("WorldItemOre");
        yield return stonesResource;

        // E) Build
        FuelItem gasResource = new FuelItem(147, "Items/Gasoline", "Fuel");
        gasResource.StackSize(255);
        gasResource.SetBurnSpeed(0.006f);
        gasResource.SetBurnTemp(900);
        gasResource.SetDescriptionTag("Items/Descriptions/Gasoline");
        gasResource.AddSlotType(ESlotType.Gasoline);
        yield return gasResource;

        // F) Build
        FuelItem coalResource = new FuelItem(20, "Items/Coal", "Coal");
        coalResource.StackSize(255);
        coalResource.SetBurnSpeed(0.01f);
        coalResource.SetBurnTemp(510);
        coalResource.WorldItemPrefab("WorldItemOre");
        yield return coalResource;

        // G) Build
        FuelItem woodResource = new FuelItem(21, "Items/Wood Log", "Log");
        woodResource.SetBurnSpeed(0.03f);
        woodResource.SetBurnTemp(250);
        woodResource.StackSize(255);
        yield return woodResource;

        // H) Build
        ResourceItem plankResource = new ResourceItem(22, "Items/Wood Plank", "Plank_Wood");
        plankResource.StackSize(255);
        yield return plankResource;

        // I) Build
        ResourceItem fatResource = new ResourceItem(23, "Items/Animal Fat", "AnimalFat");
        fatResource.StackSize(255);
        yield return fatResource;

        // J) Build
        ResourceItem leatherResource = new ResourceItem(85, "Items/Leather", "Leather");
        leatherResource.StackSize(255);
        yield return leatherResource;

        ResourceItem arcticPelt = new ResourceItem(229, "Items/Arctic Pelt", "YetiPelt");
        arcticPelt.StackSize(255);
        yield return arcticPelt;

        ResourceItem sasquatchPelt = new ResourceItem(230, "Items/Sasquach Pelt", "SasquatchPelt");
        sasquatchPelt.StackSize(255);
        yield return sasquatchPelt;

        ResourceItem yetiHorn = new ResourceItem(269, "Items/Yeti Horn", "YetiHorn");
        yetiHorn.StackSize(255);
        yield return yetiHorn;

        ResourceItem feather1 = new ResourceItem(270, "Items/Feather A", "Feather1");
        feather1.StackSize(255);
        yield return feather1;

        ResourceItem feather2 = new ResourceItem(271, "Items/Feather B", "Feather2");
        feather2.StackSize(255);
        yield return feather2;

        // K) Build
        ConsumableItem rawLeather = new ConsumableItem(25, "Items/Owrong", "Owrong");
        rawLeather.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, 5f, 0f));
        rawLeather.SetDescriptiveCategory("Items/Categories/Fruit");
        // The first transition's return value is dropped. Only the second call's result is kept in
        // rawLeather1, and everything after uses that. MinValue 3 with RequiredDuration 600 is the
        // 10 minute room-temperature rule.
        rawLeather.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 3,
            RequiredDuration = 600f,
            ResultItemId = 50,
            FallOff = 0.01f,
            Description = "Goes off in 10 mins at room temperature"
        });
        // The second spoil rule, with MinValue -100 and RequiredDuration 18000. 18000 seconds is 5
        // hours, 30 times the 600 of the first rule.
        ConsumableItem rawLeather1 = rawLeather.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = -100f,
            RequiredDuration = 18000f,
            FallOff = 0.01f,
            ResultItemId = 50,
            Description = "Goes off in 5 hours when refrigerated"
        });
        rawLeather1.SetRarity(EItemRarity.Rare);
        rawLeather1.SetDescriptionTag("Items/Descriptions/Generic Food");
        rawLeather1.MeshAttachment(ECharacterMeshAttachment.Owrong);
        yield return rawLeather1;

        // L) Build
        ConsumableItem burnLeather = new ConsumableItem(50, "Items/Mouldy Owrong", "Owrong_Mouldy");
        burnLeather.StackSize(255).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Nutrition, EEntityEffectFluidModifierType.AddValueWithMods, -30f, 0f));
        // Toxin -10 with AddValueWithMods; it and the debug backpack are the only items with a
        // Toxin value that is not an ImpactMultiplier.
        burnLeather.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Toxin, EEntityEffectFluidModifierType.AddValueWithMods, -10f, 0f));
        burnLeather.SetDescriptiveCategory("Items/Categories/Fruit");
        burnLeather.MeshAttachment(ECharacterMeshAttachment.MouldyOwrong);
        burnLeather.SetDescriptionTag("Items/Descriptions/Generic Food");
        yield return burnLeather;

        // P) Build
        ConstructionItem rawLeatherSeed = new ConstructionItem(26, "Items/Owrong Seeds", "OwrongSeeds");
        rawLeatherSeed.StackSize(255);
        rawLeatherSeed.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "OwrongDynamic" });
        rawLeatherSeed.SetDescriptiveCategory("Items/Categories/Crop");
        rawLeatherSeed.SetDescriptionTag("Items/Descriptions/Crop");
        // The only transition whose source is Radiation rather than InternalTemperature. At
        // MinValue 50 for 300 (5 minutes per the text) it becomes item 294, built next.
        ConstructionItem rawLeatherSeed1 = rawLeatherSeed.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.Radiation,
            MinValue = 50f,
            RequiredDuration = 300f,
            TransitionStack = false,
            ResultItemId = 294,
            Description = "Irradiates in 5 minutes under medium radiation"
        });
        yield return rawLeatherSeed1;

        // P) Build
        ResourceItem irradatedOwrongSeed = new ResourceItem(294, "Items/Irradiated Owrong Seeds", "Seeds2");
        irradatedOwrongSeed.StackSize(255);
        yield return irradatedOwrongSeed;

        // Medusa seeds follow the same setup as the Owrong seeds but have no transition.
        ConstructionItem MedusaSeed = new ConstructionItem(275, "Items/Medusa Seeds", "MedusaVineSeeds");
        MedusaSeed.StackSize(255);
        MedusaSeed.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "MedusaDynamic" });
        MedusaSeed.SetDescriptiveCategory("Items/Categories/Crop");
        MedusaSeed.SetDescriptionTag("Items/Descriptions/Crop");
        yield return MedusaSeed;

        // R) Build
        ResourceItem treebark = new ResourceItem(27, "Items/Tree Bark", "Bark");
        treebark.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 100,
            RequiredDuration = 60f,
            TransitionStack = true,
            ResultItemId = 51,
            Description = "Turns to ash in 30 seconds when heated to 100 degrees"
        });
        treebark.StackSize(255);
        yield return treebark;

        // S) Build
        ResourceItem rawMud = new ResourceItem(28, "Items/Clay", "Brick");
        rawMud.StackSize(255);
        rawMud.WorldItemPrefab("WorldItemOre");
        yield return rawMud;

        // T) Build
        ResourceMiningItem stoneAxe = new ResourceMiningItem(89, "Items/Flint Hatchet", "StoneHatchet");
        stoneAxe.SetRarity(EItemRarity.Common);
        stoneAxe.SetPrimaryEffect(EEntityFluidEffectType.WoodHealth);
        stoneAxe.MeshAttachment(ECharacterMeshAttachment.StoneHatchet);
        stoneAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.WoodHealth, EEntityEffectFluidModifierType.AddValueWithMods, -1f, 0f));
        stoneAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -25f, 0f));
        stoneAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -30f, 0f));
        stoneAxe.AnimationWeaponType(7);
        yield return stoneAxe;

        // U) Build
        ResourceMiningItem stonePickaxe = new ResourceMiningItem(139, "Items/Stone Pickaxe", "Pickaxe");
        stonePickaxe.SetPrimaryEffect(EEntityFluidEffectType.MineHealth);
        stonePickaxe.MeshAttachment(ECharacterMeshAttachment.PickaxeStone);
        stonePickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -1f, 0f));
        stonePickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -10f, 0f));
        stonePickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -10f, 0f));
        stonePickaxe.AnimationWeaponType(9);
        stonePickaxe.SetDescriptiveCategory("Items/Categories/Pickaxe");
        yield return stonePickaxe;

        // V) Build
        WrenchItem spannerTool = new WrenchItem(304, "Items/Vehicle Wrench", "Tool_Spanner");
        spannerTool.SetPrimaryEffect(EEntityFluidEffectType.VehicleDissasembly);
        spannerTool.MeshAttachment(ECharacterMeshAttachment.Spanner);
        spannerTool.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.VehicleDissasembly, EEntityEffectFluidModifierType.AddValueWithMods, -1f, 0f));
        spannerTool.RemoveTooltipPanel(EToolTipPanel.Damage);
        spannerTool.AnimationWeaponType(7);
        spannerTool.SetDescriptionTag("Items/Descriptions/VehicleWrench");
        yield return spannerTool;

        // RequiresAuthority(true) is called on this item only. The wrench's primary effect is
        // MachineDisassembly, not the vehicle effect above.
        WrenchItem machineWrench = new WrenchItem(314, "Items/Machine Wrench", "Tool_SpannerMachine");
        machineWrench.RequiresAuthority(true);
        machineWrench.SetPrimaryEffect(EEntityFluidEffectType.MachineDisassembly);
        machineWrench.MeshAttachment(ECharacterMeshAttachment.Spanner);
        machineWrench.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MachineDisassembly, EEntityEffectFluidModifierType.AddValueWithMods, -1f, 0f));
        machineWrench.RemoveTooltipPanel(EToolTipPanel.Damage);
        machineWrench.AnimationWeaponType(7);
        machineWrench.SetDescriptionTag("Items/Descriptions/MachineWrench");
        yield return machineWrench;

        // Iron pickaxe: MineHealth -2, Damage -20 and PlayerToCreatureDamage -20. It has no
        // SetRarity call, like the stone pickaxe.
        ResourceMiningItem ironPickaxe = new ResourceMiningItem(30, "Items/Iron Pickaxe", "Pickaxe1");
        ironPickaxe.SetPrimaryEffect(EEntityFluidEffectType.MineHealth);
        ironPickaxe.MeshAttachment(ECharacterMeshAttachment.PickaxeIron);
        ironPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -2f, 0f));
        ironPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        ironPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        ironPickaxe.AnimationWeaponType(9);
        ironPickaxe.SetDescriptiveCategory("Items/Categories/Pickaxe");
        yield return ironPickaxe;

        // Titranium sits one step up: MineHealth -3 and PlayerToCreatureDamage -40, Uncommon.
        ResourceMiningItem titraniumPickaxe = new ResourceMiningItem(80, "Items/Titranium Pickaxe", "Pickaxe3");
        titraniumPickaxe.SetRarity(EItemRarity.Uncommon);
        titraniumPickaxe.SetPrimaryEffect(EEntityFluidEffectType.MineHealth);
        titraniumPickaxe.MeshAttachment(ECharacterMeshAttachment.PickaxeTitranium);
        titraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -3f, 0f));
        titraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        titraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -40f, 0f));
        titraniumPickaxe.AnimationWeaponType(9);
        titraniumPickaxe.SetDescriptiveCategory("Items/Categories/Pickaxe");
        yield return titraniumPickaxe;

        // Mondinium: MineHealth -4 and PlayerToCreatureDamage -80, also Uncommon.
        ResourceMiningItem mondiniumPickaxe = new ResourceMiningItem(137, "Items/Mondinium Pickaxe", "Pickaxe2");
        mondiniumPickaxe.SetRarity(EItemRarity.Uncommon);
        mondiniumPickaxe.SetPrimaryEffect(EEntityFluidEffectType.MineHealth);
        mondiniumPickaxe.MeshAttachment(ECharacterMeshAttachment.PickaxeMondinium);
        mondiniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -4f, 0f));
        mondiniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        mondiniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -80f, 0f));
        mondiniumPickaxe.AnimationWeaponType(9);
        mondiniumPickaxe.SetDescriptiveCategory("Items/Categories/Pickaxe");
        yield return mondiniumPickaxe;

        // The Ultranium pickaxe also adds WoodHealth -4, matching the gold axe's wood value, but
        // its primary effect stays MineHealth.
        ResourceMiningItem ultraniumPickaxe = new ResourceMiningItem(81, "Items/Ultranium Pickaxe", "Pickaxe4");
        ultraniumPickaxe.SetRarity(EItemRarity.Rare);
        ultraniumPickaxe.SetPrimaryEffect(EEntityFluidEffectType.MineHealth);
        ultraniumPickaxe.MeshAttachment(ECharacterMeshAttachment.PickaxeUltranium);
        ultraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -5f, 0f));
        ultraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.WoodHealth, EEntityEffectFluidModifierType.AddValueWithMods, -4f, 0f));
        ultraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        ultraniumPickaxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -120f, 0f));
        ultraniumPickaxe.AnimationWeaponType(9);
        ultraniumPickaxe.SetDescriptiveCategory("Items/Categories/Pickaxe");
        yield return ultraniumPickaxe;

        // W) Build
        ResourceMiningItem steelAxe = new ResourceMiningItem(78, "Items/Iron Axe", "Steel_Axe");
        steelAxe.SetRarity(EItemRarity.Uncommon);
        steelAxe.MeshAttachment(ECharacterMeshAttachment.Axe);
        steelAxe.SetPrimaryEffect(EEntityFluidEffectType.WoodHealth);
        steelAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.WoodHealth, EEntityEffectFluidModifierType.AddValueWithMods, -2f, 0f));
        steelAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -25f, 0f));
        steelAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -60f, 0f));
        steelAxe.AnimationWeaponType(1);
        steelAxe.SetDescriptiveCategory("Items/Categories/Wood Axe");
        yield return steelAxe;

        ResourceMiningItem goldenAxe = new ResourceMiningItem(79, "Items/Gold Axe", "AxeGolden");
        goldenAxe.SetRarity(EItemRarity.Rare);
        goldenAxe.MeshAttachment(ECharacterMeshAttachment.AxeGolden);
        goldenAxe.SetPrimaryEffect(EEntityFluidEffectType.WoodHealth);
        goldenAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.WoodHealth, EEntityEffectFluidModifierType.AddValueWithMods, -4f, 0f));
        goldenAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -25f, 0f));
        // PlayerToCreatureDamage -150 is the largest in size among tools and bows here, equal to
        // the ice and molten spears.
        goldenAxe.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -150f, 0f));
        goldenAxe.AnimationWeaponType(1);
        goldenAxe.SetDescriptiveCategory("Items/Categories/Wood Axe");
        yield return goldenAxe;

        // X) Build
        ConstructionItem campfireKit = new ConstructionItem(31, "Machines/Fire Pit", "Campfire");
        campfireKit.StackSize(5);
        campfireKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "FirepitDynamic" });
        campfireKit.SetDescriptionTag("Items/Descriptions/Campfire");
        yield return campfireKit;

        // X Who(o) Build
        ConstructionItem blastfurnaceKit = new ConstructionItem(53, "Machines/Blast Furnace", "BlastFurnace 1");
        blastfurnaceKit.StackSize(5);
        blastfurnaceKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "BlastFurnaceDynamic" });
        blastfurnaceKit.SetDescriptionTag("Items/Descriptions/Campfire");
        yield return blastfurnaceKit;

        // Y) Build
        ResourceItem tendonSet = new ResourceItem(34, "Items/Animal Tendon", "Animal_Tendon");
        tendonSet.StackSize(255);
        yield return tendonSet;

        // Z) Build
        ResourceItem weakThreadSet = new ResourceItem(35, "Items/Weak String", "Weak_String");
        weakThreadSet.StackSize(255);
        yield return weakThreadSet;

        // AA) Build
        ResourceItem strongThreadSet = new ResourceItem(45, "Items/Strong String", "Strong_String");
        strongThreadSet.StackSize(255);
        yield return strongThreadSet;

        // AB) Build
        ResourceItem ironResource = new ResourceItem(18, "Items/Iron Ore", "Iron_Ore");
        ironResource.StackSize(255);
        ironResource.SetRarity(EItemRarity.Common);
        ironResource.ChemicalName("Iron");
        ironResource.MolecularFormula("Fe");
        ironResource.WorldItemPrefab("WorldItemOre");
        ironResource.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 400f,
            RequiredDuration = 6f,
            ResultItemId = 36,
            Description = "Can be smelted at 400 degrees"
        });
        yield return ironResource;

        // The other three ores need 1200 and map to ids three above their own: 131 becomes 134,
        // 132 becomes 135, 133 becomes 136.
        ResourceItem titraniumResource = new ResourceItem(131, "Items/Titranium Ore", "Metal2");
        titraniumResource.StackSize(255);
        titraniumResource.SetRarity(EItemRarity.Uncommon);
        titraniumResource.ChemicalName("Titranium");
        titraniumResource.MolecularFormula("Ti");
        titraniumResource.WorldItemPrefab("WorldItemOre");
        titraniumResource.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 1200f,
            RequiredDuration = 6f,
            ResultItemId = 134,
            Description = "Can be smelted at 1200 degrees"
        });
        yield return titraniumResource;

        // Mondinium ore smelts into 135, a FuelItem, not a ResourceItem like the other shaped
        // metals.
        ResourceItem mondiniumResource = new ResourceItem(132, "Items/Mondinium Ore", "Metal3");
        mondiniumResource.StackSize(255);
        mondiniumResource.SetRarity(EItemRarity.Rare);
        mondiniumResource.ChemicalName("Mondinium");
        mondiniumResource.MolecularFormula("Mo");
        mondiniumResource.WorldItemPrefab("WorldItemOre");
        mondiniumResource.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 1200f,
            RequiredDuration = 6f,
            ResultItemId = 135,
            Description = "Can be smelted at 1200 degrees"
        });
        yield return mondiniumResource;

        // Legendary rarity matches the shaped Ultranium (136) this ore smelts into.
        ResourceItem ultraniumResource = new ResourceItem(133, "Items/Ultranium Ore", "Metal4");
        ultraniumResource.StackSize(255);
        ultraniumResource.SetRarity(EItemRarity.Legendary);
        ultraniumResource.ChemicalName("Ultranium");
        ultraniumResource.MolecularFormula("Ul");
        ultraniumResource.WorldItemPrefab("WorldItemOre");
        ultraniumResource.AddResourceTransition(new EntityStatResourceTransition
        {
            SourceEffectType = EEntityFluidEffectType.InternalTemperature,
            MinValue = 1200f,
            RequiredDuration = 6f,
            ResultItemId = 136,
            Description = "Can be smelted at 1200 degrees"
        });
        yield return ultraniumResource;

        // AC) Build
        ResourceItem ironPlateResource = new ResourceItem(36, "Items/Shaped Iron", "ShapedIron");
        ironPlateResource.SetRarity(EItemRarity.Common);
        ironPlateResource.StackSize(255);
        yield return ironPlateResource;

        // Id 134 is produced by Titranium ore 131 at 1200.
        ResourceItem titraniumPlateResource = new ResourceItem(134, "Items/Shaped Titranium", "shapedmetal2");
        titraniumPlateResource.SetRarity(EItemRarity.Uncommon);
        titraniumPlateResource.StackSize(255);
        yield return titraniumPlateResource;

        // Declared as FuelItem, so it carries burn settings: BurnTemp 5000 is the highest burn
        // temperature here, with BurnSpeed 0.01 like coal.
        FuelItem mondiniumPlateResource = new FuelItem(135, "Items/Shaped Mondinium", "shapedmetal3");
        mondiniumPlateResource.SetRarity(EItemRarity.Rare);
        mondiniumPlateResource.SetBurnSpeed(0.01f);
        mondiniumPlateResource.SetBurnTemp(5000);
        mondiniumPlateResource.StackSize(255);
        yield return mondiniumPlateResource;

        // Id 136, the last shaped metal, produced by Ultranium ore 133.
        ResourceItem ultraniumPlateResource = new ResourceItem(136, "Items/Shaped Ultranium", "shapedmetal4");
        ultraniumPlateResource.SetRarity(EItemRarity.Legendary);
        ultraniumPlateResource.StackSize(255);
        yield return ultraniumPlateResource;

        // AH) Build
        ResourceItem limestoneBarSet = new ResourceItem(42, "Items/Limestone", "Limestone");
        limestoneBarSet.StackSize(255);
        yield return limestoneBarSet;

        // AI) Build
        ResourceItem concreteBarSet = new ResourceItem(44, "Items/Concrete", "Slacklime");
        concreteBarSet.StackSize(255);
        concreteBarSet.ResourceUnit(EResourceUnit.Kilograms);
        concreteBarSet.ChemicalName("Calcium Hydroxide");
        concreteBarSet.MolecularFormula("Ca(OH)2");
        yield return concreteBarSet;

        // AJ) Build
        BowItem warBowSet = new BowItem(47, "Items/Wood Bow", "Bow1");
        warBowSet.StackSize(1);
        warBowSet.MeshAttachment(ECharacterMeshAttachment.Bow);
        warBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        warBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        warBowSet.ShotPower(100f);
        warBowSet.ProjectilePrefab("ArrowProjectile");
        warBowSet.AnimationWeaponType(2);
        yield return warBowSet;

        // AK) Build
        BowItem hunterBowSet = new BowItem(49, "Items/Hunting Bow", "Bow2");
        hunterBowSet.StackSize(1);
        hunterBowSet.SetRarity(EItemRarity.Uncommon);
        hunterBowSet.MeshAttachment(ECharacterMeshAttachment.BowTropical);
        hunterBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        hunterBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -70f, 0f));
        hunterBowSet.ShotPower(100f);
        hunterBowSet.ProjectilePrefab("ArrowProjectile");
        hunterBowSet.AnimationWeaponType(2);
        yield return hunterBowSet;

        // DrawTime(1.3f) is called on this bow only. Legendary rarity and PlayerToCreatureDamage
        // -90 are the highest among bows.
        BowItem punishmentBowSet = new BowItem(146, "Items/Bow of Punishment", "Bow3");
        punishmentBowSet.StackSize(1);
        punishmentBowSet.DrawTime(1.3f);
        punishmentBowSet.SetRarity(EItemRarity.Legendary);
        punishmentBowSet.MeshAttachment(ECharacterMeshAttachment.BowAfrican);
        punishmentBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        punishmentBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -90f, 0f));
        punishmentBowSet.ShotPower(100f);
        punishmentBowSet.ProjectilePrefab("ArrowProjectile");
        punishmentBowSet.AnimationWeaponType(2);
        yield return punishmentBowSet;

        // AK) Build
        BowItem miningBowSet = new BowItem(138, "Mining Bow", "Bow1");
        miningBowSet.StackSize(1);
        miningBowSet.SetRarity(EItemRarity.Uncommon);
        miningBowSet.MeshAttachment(ECharacterMeshAttachment.BowTropical);
        miningBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -35f, 0f));
        miningBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -70f, 0f));
        miningBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.MineHealth, EEntityEffectFluidModifierType.AddValueWithMods, -20f, 0f));
        miningBowSet.ShotPower(100f);
        miningBowSet.ProjectilePrefab("ArrowProjectile");
        miningBowSet.AnimationWeaponType(2);
        yield return miningBowSet;

        // AL) Build
        BowItem repairBowSet = new BowItem(122, "Repair Bow", "BowTropical");
        repairBowSet.StackSize(1);
        repairBowSet.SetRarity(EItemRarity.Unique);
        repairBowSet.MeshAttachment(ECharacterMeshAttachment.BowAfrican);
        repairBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Repair, EEntityEffectFluidModifierType.AddValueWithMods, 100f, 0f));
        repairBowSet.ShotPower(30f);
        repairBowSet.ProjectilePrefab("ArrowProjectile");
        repairBowSet.AnimationWeaponType(2);
        yield return repairBowSet;

        // AL Part B) Build
        BowItem xmasBowSet = new BowItem(92, "Car Hunting Bow", "BowAfrican");
        xmasBowSet.StackSize(1);
        xmasBowSet.SetRarity(EItemRarity.Unique);
        xmasBowSet.MeshAttachment(ECharacterMeshAttachment.BowAfrican);
        xmasBowSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -70f, 0f));
        xmasBowSet.ShotPower(120f);
        xmasBowSet.ProjectilePrefab("ExplosiveProjectile");
        xmasBowSet.ProjectilePrefab("ArrowProjectile");
        xmasBowSet.AnimationWeaponType(2);
        yield return xmasBowSet;

        // AL) Build
        BowItem bowupSet = new BowItem(82, "Snare Bow", "Bow3");
        bowupSet.StackSize(1);
        bowupSet.SetRarity(EItemRarity.Rare);
        bowupSet.MeshAttachment(ECharacterMeshAttachment.BowTropical);
        bowupSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -30f, 0f));
        bowupSet.AddEffect(new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Snare, new AppliedEntityBinaryEffect("Snare", string.Empty).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -1f, 0f)).AutoExpire(5f)));
        bowupSet.ShotPower(80f);
        bowupSet.RefireTime(5f);
        bowupSet.AnimationWeaponType(2);
        yield return bowupSet;

        // AL) Build
        ResourceItem arrowSet = new ResourceItem(48, "AmmoType/Arrow", "Arrow");
        arrowSet.StackSize(50);
        arrowSet.ResourceUnit(EResourceUnit.Units);
        arrowSet.SetDescriptiveCategory("Items/Categories/Ammo");
        arrowSet.SetDescriptionTag("Items/Descriptions/Arrow");
        yield return arrowSet;

        // Id 51 is the ash result shared by the workbench, cooked steak, rancid steak and tree
        // bark transitions. It counts in Grams.
        ResourceItem ashSet = new ResourceItem(51, "Items/Ash", "Ash");
        ashSet.StackSize(255);
        ashSet.ChemicalName("Calcium Carbonate");
        ashSet.MolecularFormula("CaCO(3)");
        ashSet.ResourceUnit(EResourceUnit.Grams);
        ashSet.SetDescriptiveCategory("Items/Categories/Byproduct");
        yield return ashSet;

        // AL) Build
        ResourceItem pistolRoundSet = new ResourceItem(280, "AmmoType/Pistol Bullet", "Bullet_5mm");
        pistolRoundSet.StackSize(255);
        pistolRoundSet.ResourceUnit(EResourceUnit.Units);
        pistolRoundSet.SetDescriptiveCategory("Items/Categories/Ammo");
        pistolRoundSet.SetDescriptionTag("Items/Descriptions/Bullet");
        yield return pistolRoundSet;

        ResourceItem rifleAmmoItemSet = new ResourceItem(52, "AmmoType/Rifle Bullet", "Bullet_762Red");
        rifleAmmoItemSet.StackSize(255);
        rifleAmmoItemSet.ResourceUnit(EResourceUnit.Units);
        rifleAmmoItemSet.SetDescriptiveCategory("Items/Categories/Ammo");
        rifleAmmoItemSet.SetDescriptionTag("Items/Descriptions/Bullet");
        yield return rifleAmmoItemSet;

        ResourceItem arBulletItemSet = new ResourceItem(278, "AmmoType/AR Bullet", "Bullet_308Grey");
        arBulletItemSet.StackSize(255);
        arBulletItemSet.ResourceUnit(EResourceUnit.Units);
        arBulletItemSet.SetDescriptiveCategory("Items/Categories/Ammo");
        arBulletItemSet.SetDescriptionTag("Items/Descriptions/Bullet");
        yield return arBulletItemSet;

        // AM) Build
        ResourceItem detcapSet = new ResourceItem(231, "Items/Detonator Cap", "DetonatorCap");
        detcapSet.StackSize(255);
        detcapSet.ResourceUnit(EResourceUnit.Units);
        yield return detcapSet;

        // AN) Build
        ConstructionItem repairSet = new ConstructionItem(91, "Items/Construction Hammer", "Steel_Hammer");
        repairSet.SetShowBrowser(true);
        repairSet.SetWillDropOnDeath(false);
        repairSet.SetDescriptiveCategory("Items/Categories/Tool");
        repairSet.SetDescriptionTag("Items/Descriptions/Construction Hammer");
        yield return repairSet;

        // AO) Build
        ConstructionItem ownerKit = new ConstructionItem(93, "Items/Ownership Stake", "OwnershipStake");
        ownerKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "OwnershipStakeDynamic" });
        ownerKit.SetDescriptionTag("Items/Descriptions/Ownership Stake");
        yield return ownerKit;

        // AP) Build
        ConstructionItem drillkit = new ConstructionItem(127, "Machines/Drill", "CoreDrill");
        drillkit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "RedDrillDynamic" });
        drillkit.SetDescriptionTag("Items/Descriptions/Drill");
        yield return drillkit;

        ConstructionItem drillkitgreen = new ConstructionItem(307, "Machines/Drill Green", "CoreDrillGreen");
        drillkitgreen.SetRarity(EItemRarity.Uncommon);
        drillkitgreen.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "GreenDrillDynamic" });
        drillkitgreen.SetDescriptionTag("Items/Descriptions/Drill");
        yield return drillkitgreen;

        ConstructionItem drillkitblue = new ConstructionItem(308, "Machines/Drill Blue", "CoreDrillBlue");
        drillkitblue.SetRarity(EItemRarity.Rare);
        drillkitblue.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "BlueDrillDynamic" });
        drillkitblue.SetDescriptionTag("Items/Descriptions/Drill");
        yield return drillkitblue;

        // AR) Build
        BeaconItem beaconKit = new BeaconItem(142, "Items/Beacon", "Compass");
        beaconKit.SetDescriptiveCategory("Items/Categories/Tool");
        beaconKit.AnimationWeaponType(13);
        beaconKit.MeshAttachment(ECharacterMeshAttachment.Beacon);
        beaconKit.SetDescriptionTag("Items/Descriptions/Beacon");
        yield return beaconKit;

        // AS) Build
        ConstructionItem C4Kit = new ConstructionItem(144, "Items/C4", "C4");
        C4Kit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "C4Dynamic" });
        C4Kit.SetDescriptionTag("Items/Descriptions/C4");
        yield return C4Kit;

        // Besides its construction prefab, the raiding drill kit sets a WorldItemPrefab. Its three
        // parts below are plain ResourceItems with ids 321, 320 and 319 and their own world
        // prefabs.
        ConstructionItem raiddrillKit = new ConstructionItem(318, "Items/Raiding Drill", "RaidDrill");
        raiddrillKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "RaidDrillDynamic" });
        raiddrillKit.WorldItemPrefab("WorldItemRaidDrill");
        yield return raiddrillKit;

        ResourceItem raiddrillBase = new ResourceItem(321, "Items/Raiding Drill Base", "RaidDrill_Body");
        raiddrillBase.WorldItemPrefab("WorldItemRaidDrillBase");
        yield return raiddrillBase;

        ResourceItem raiddrillMotor = new ResourceItem(320, "Items/Raiding Drill Motor", "RaidDrill_Drill");
        raiddrillMotor.WorldItemPrefab("WorldItemRaidDrillMotor");
        yield return raiddrillMotor;

        ResourceItem raiddrillBit = new ResourceItem(319, "Items/Raiding Drillbit", "RaidDrill_Bit");
        raiddrillBit.WorldItemPrefab("WorldItemRaidDrillBit");
        yield return raiddrillBit;

        // BE) Build
        ConstructionItem signKit = new ConstructionItem(310, "Sign", "Sign");
        signKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "SignDynamic", PlacementMode = "Ground" });
        yield return signKit;


        // Both trap kits use stack 5, like the fire kits, and pair a prefab key with no
        // description tag.
        ConstructionItem landcrabKit = new ConstructionItem(273, "Items/Landcrab Mine", "Trap_LandcrabMine");
        landcrabKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "LandCrabDynamic" });
        landcrabKit.StackSize(5);
        yield return landcrabKit;

        ConstructionItem poisonKit = new ConstructionItem(274, "Items/Poison Trap", "Trap_Poison");
        poisonKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "PoisonTrapDynamic" });
        poisonKit.StackSize(5);
        yield return poisonKit;


        // Poison sac is the only ResourceItem with stack 5.
        ResourceItem poisonSack = new ResourceItem(295, "Items/Poison Sac", "PoisonSack");
        poisonSack.StackSize(5);
        yield return poisonSack;

        // The earth magnet is the only item in the Magnet category. It is Rare and uses the ore
        // world prefab.
        ResourceItem earthMagnet = new ResourceItem(148, "Items/Earth Magnet", "SolidifiedIron");
        earthMagnet.SetRarity(EItemRarity.Rare);
        earthMagnet.StackSize(255);
        earthMagnet.WorldItemPrefab("WorldItemOre");
        earthMagnet.SetDescriptiveCategory("Items/Categories/Magnet");
        yield return earthMagnet;

        // The fridge kit has only a prefab and a description tag.
        ConstructionItem fridgeKit = new ConstructionItem(149, "Machines/Fridge", "Fridge");
        fridgeKit.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "FridgeDynamic" });
        fridgeKit.SetDescriptionTag("Items/Descriptions/Fridge");
        yield return fridgeKit;

        // CoolantItem mirrors the fuel setup with SetCoolantSpeed 0.0018 and SetCoolantTemp -37,
        // the only negative temperature passed to a setter here.
        CoolantItem fluxSet = new CoolantItem(152, "Items/Crude Coolant", "Flux");
        fluxSet.SetRarity(EItemRarity.Common);
        fluxSet.StackSize(255);
        fluxSet.SetCoolantSpeed(0.0018f);
        fluxSet.SetCoolantTemp(-37f);
        yield return fluxSet;

        // Pitcher seeds follow the same Crop setup as the Owrong and Medusa seeds.
        ConstructionItem cottonSeedSet = new ConstructionItem(153, "Items/Pitcher Seeds", "CottonSeeds");
        cottonSeedSet.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "PitcherPlantDynamic" });
        cottonSeedSet.StackSize(255);
        cottonSeedSet.SetDescriptiveCategory("Items/Categories/Crop");
        cottonSeedSet.SetDescriptionTag("Items/Descriptions/Crop");
        yield return cottonSeedSet;

        // A second fire kit using prefab "CampfireDynamic". The fire pit above (id 31) uses
        // "FirepitDynamic", and both share the Campfire description tag.
        ConstructionItem campfire2 = new ConstructionItem(154, "Machines/Campfire", "CampFire2");
        campfire2.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "CampfireDynamic" });
        campfire2.StackSize(5);
        campfire2.SetDescriptionTag("Items/Descriptions/Campfire");
        yield return campfire2;

        // ExplosiveItem takes its blast values through SetDamage 200 and SetRange 10 rather than
        // through effects, with stack 5.
        ExplosiveItem dynamiteSet = new ExplosiveItem(155, "Items/Dynamite", "Dynamite");
        dynamiteSet.SetDamage(200f);
        dynamiteSet.SetRange(10f);
        dynamiteSet.StackSize(5);
        dynamiteSet.SetMaxChargeTime(1f);
        dynamiteSet.SetThrowStrength(20f);
        dynamiteSet.MeshAttachment(ECharacterMeshAttachment.Dynamite);
        // Both offsets are UnityEngine Vector3 values, which is why the file imports UnityEngine.
        // The velocity offset has only a 0.3 y component.
        dynamiteSet.SetThrowVelocityOffset(new Vector3(0f, 0.3f, 0f));
        dynamiteSet.SetThrowPositionOffset(new Vector3(0.25f, 0.25f, 0f));
        // SetWorldItem is used here, whereas other items name world prefabs through
        // WorldItemPrefab.
        dynamiteSet.SetWorldItem("DynamiteExplosiveWorldItem");
        dynamiteSet.SetDescriptiveCategory("Items/Categories/Device");
        dynamiteSet.SetDescriptionTag("Items/Descriptions/Dynamite");
        yield return dynamiteSet;

        // BY) Build
        VehicleAttachmentSimpleItem panel1Set = new VehicleAttachmentSimpleItem(162, "Roach Triple Door Panel", "RoachTripleDoors");
        panel1Set.AddSlotType(ESlotType.RoachSidePanel);
        panel1Set.MeshAttachment(EVehicleAttachment.RoachTripleDoors);
        panel1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 35f, 0f));
        yield return panel1Set;

        // BZ)Build
        VehicleAttachmentSimpleItem panel2Set = new VehicleAttachmentSimpleItem(163, "Roach 44 Galon Armor", "Roach44GalonArmor");
        panel2Set.AddSlotType(ESlotType.RoachRearBay);
        panel2Set.MeshAttachment(EVehicleAttachment.Roach40GallonArmor);
        panel2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 35f, 0f));
        yield return panel2Set;

        // CA) Build
        VehicleAttachmentSimpleItem panel3Set = new VehicleAttachmentSimpleItem(164, "Roach Skull Bumper", "RoachSkullBumper");
        panel3Set.AddSlotType(ESlotType.RoachBullBar);
        panel3Set.MeshAttachment(EVehicleAttachment.RoachSkullBar);
        panel3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        yield return panel3Set;

        // CB) Build
        VehicleAttachmentSimpleItem panel4Set = new VehicleAttachmentSimpleItem(193, "Roach Front Seat", "RoachFrontSeat");
        panel4Set.AddSlotType(ESlotType.RoachFrontBay);
        panel4Set.MeshAttachment(EVehicleAttachment.FrontSeat);
        panel4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        yield return panel4Set;


        // BZ)Build
        VehicleAttachmentSimpleItem panel6Set = new VehicleAttachmentSimpleItem(165, "Roach Roof Lights", "RoachRoofTripleLights");
        panel6Set.AddSlotType(ESlotType.RoachRoofBay);
        panel6Set.MeshAttachment(EVehicleAttachment.RoachHeadlights); 
        panel6Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        yield return panel6Set;


        // Wheel items set DamageMultiplier and Radius. The Toretto wheel uses 1 and 0.6, with
        // Weight 40, Traction 10 and TurnSpeed 20.
        VehicleAttachmentWheelItem Wheel1 = new VehicleAttachmentWheelItem(305, "Toretto Wheel", "Wheel_Torreto");
        Wheel1.AddSlotType(ESlotType.RoachWheel);
        Wheel1.DamageMultiplier(1f);
        Wheel1.Radius(0.6f);
        Wheel1.MeshAttachment(EVehicleAttachment.TorettoWheel);
        Wheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        Wheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        Wheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        yield return Wheel1;

        // CC) Build
        VehicleAttachmentWheelItem wheel2Set = new VehicleAttachmentWheelItem(166, "Sand Hopper Wheel", "RoachTyreRearSandHopper");
        wheel2Set.AddSlotType(ESlotType.RoachWheel);
        wheel2Set.DamageMultiplier(1f);
        wheel2Set.Radius(0.67f);
        wheel2Set.MeshAttachment(EVehicleAttachment.LargeTractorWheel);
        wheel2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        wheel2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        wheel2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        yield return wheel2Set;

        // BZ)Build
        VehicleAttachmentWheelItem wheel3Set = new VehicleAttachmentWheelItem(192, "Drifting Sand Hopper", "RoachTyreRearSandHopper");
        wheel3Set.AddSlotType(ESlotType.RoachWheel);
        wheel3Set.DamageMultiplier(1f);
        wheel3Set.Radius(0.67f);
        wheel3Set.MeshAttachment(EVehicleAttachment.LargeTractorWheel);
        wheel3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        wheel3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        wheel3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        yield return wheel3Set;

        // CD) Build
        VehicleAttachmentWheelItem wheel4Set = new VehicleAttachmentWheelItem(167, "Billycart Wheel", "RoachTyreFrontSandhopper");
        wheel4Set.AddSlotType(ESlotType.RoachWheel);
        wheel4Set.DamageMultiplier(1.5f);
        wheel4Set.Radius(0.4f);
        wheel4Set.MeshAttachment(EVehicleAttachment.SmallCartWheel);
        wheel4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        wheel4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        wheel4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        yield return wheel4Set;

        // BZ)Build
        VehicleAttachmentWheelItem wheel5Set = new VehicleAttachmentWheelItem(306, "Mangler Wheel", "Wheel_Mangler");
        wheel5Set.AddSlotType(ESlotType.QuadWheel);
        wheel5Set.DamageMultiplier(1.5f);
        wheel5Set.Radius(0.35f);
        wheel5Set.MeshAttachment(EVehicleAttachment.ManglerWheel);
        wheel5Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 90f, 0f));
        wheel5Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        wheel5Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        yield return wheel5Set;


        // CG) Build
        VehicleAttachmentEngineItem engine1Set = new VehicleAttachmentEngineItem(173, "Powerfull Roach Engine", "RoachMotor");
        engine1Set.AddSlotType(ESlotType.RoachEngine);
        engine1Set.SetRarity(EItemRarity.Legendary);
        engine1Set.MeshAttachment(EVehicleAttachment.Engine);
        engine1Set.DamageMultiplier(0.1f);
        engine1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 1100f, 0f));
        engine1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        engine1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        engine1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 400f, 0f));
        yield return engine1Set;

        // CH) Build
        VehicleAttachmentEngineItem engine2Set = new VehicleAttachmentEngineItem(171, "Weak Roach Engine", "RoachMotor");
        engine2Set.AddSlotType(ESlotType.RoachEngine);
        engine2Set.SetRarity(EItemRarity.Uncommon);
        engine2Set.MeshAttachment(EVehicleAttachment.Engine);
        engine2Set.DamageMultiplier(0.1f);
        engine2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 800f, 0f));
        engine2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 80f, 0f));
        engine2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 250f, 0f));
        yield return engine2Set;

        // CH)Build
        VehicleAttachmentEngineItem engine3Set = new VehicleAttachmentEngineItem(172, "Standard Roach Engine", "RoachMotor");
        engine3Set.AddSlotType(ESlotType.RoachEngine);
        engine3Set.SetRarity(EItemRarity.Rare);
        engine3Set.MeshAttachment(EVehicleAttachment.Engine);
        engine3Set.DamageMultiplier(0.1f);
        engine3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 900f, 0f));
        engine3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        engine3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        engine3Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 300f, 0f));
        yield return engine3Set;

        // BZ)Build
        VehicleAttachmentEngineItem engine4Set = new VehicleAttachmentEngineItem(176, "Damaged Roach Engine", "RoachMotor");
        engine4Set.AddSlotType(ESlotType.RoachEngine);
        engine4Set.SetRarity(EItemRarity.Uncommon);
        engine4Set.MeshAttachment(EVehicleAttachment.Engine);
        engine4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        engine4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        engine4Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 600f, 0f));
        engine4Set.DamageMultiplier(0.1f);
        yield return engine4Set;


        // The offroad gearbox has 4 gears and gives TopSpeed 100 plus EnginePower 100. The road
        // gearbox below has 6 gears and TopSpeed 140 with no power bonus.
        VehicleAttachmentGearBoxItem gearbox1Set = new VehicleAttachmentGearBoxItem(174, "Roach Offroad Gearbox", "RoachGearbox");
        gearbox1Set.AddSlotType(ESlotType.RoachGearbox);
        gearbox1Set.SetRarity(EItemRarity.Uncommon);
        gearbox1Set.MeshAttachment(EVehicleAttachment.Gearbox);
        gearbox1Set.GearCount(4);
        gearbox1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        gearbox1Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        yield return gearbox1Set;

        // CI) Build
        VehicleAttachmentGearBoxItem gearbox2Set = new VehicleAttachmentGearBoxItem(175, "Roach Road Gearbox", "RoachGearbox");
        gearbox2Set.SetRarity(EItemRarity.Rare);
        gearbox2Set.AddSlotType(ESlotType.RoachGearbox);
        gearbox2Set.MeshAttachment(EVehicleAttachment.Gearbox);
        gearbox2Set.GearCount(6);
        gearbox2Set.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 140f, 0f));
        yield return gearbox2Set;

        // CB)Build
        PaintMaskItem roachGraffiti = new PaintMaskItem(207, "Roach Graff Design", "SkinsRoachGraff", "wood");
        roachGraffiti.AddSlotType(ESlotType.RoachPaintMask);
        roachGraffiti.Mask("RoachRGBGraffiti");
        yield return roachGraffiti;

        // CC)Build
        PaintMaskItem roach86Design = new PaintMaskItem(204, "Roach 1986 Design", "SkinsRoachSandman", "wood");
        roach86Design.AddSlotType(ESlotType.RoachPaintMask);
        roach86Design.Mask("RoachRGB1986");
        yield return roach86Design;

        // CD)Build
        PaintMaskItem roachDigiCamDesign = new PaintMaskItem(205, "Roach Digital Camo Design", "SkinsRoachDigiCam", "wood");
        roachDigiCamDesign.AddSlotType(ESlotType.RoachPaintMask);
        roachDigiCamDesign.Mask("RoachRGBDigiCamo");
        yield return roachDigiCamDesign;

        // CE)Build
        PaintMaskItem roachEyesDesign = new PaintMaskItem(206, "Roach Eyes Design", "SkinsRoachEyes", "wood");
        roachEyesDesign.AddSlotType(ESlotType.RoachPaintMask);
        roachEyesDesign.Mask("RoachRGBEyes");
        yield return roachEyesDesign;

        // CJ)Build
        PaintMaskItem roachDefaultDesign = new PaintMaskItem(178, "Roach Default Design", "SkinsRoachFlat", "wood");
        roachDefaultDesign.AddSlotType(ESlotType.RoachPaintMask);
        roachDefaultDesign.Mask("RoachRGBFlat");
        yield return roachDefaultDesign;

        // CK)Build
        PaintMaskItem roachSwirlerDesign = new PaintMaskItem(179, "Roach Swirler Paint Design", "SkinsRoachSwirler", "wood");
        roachSwirlerDesign.AddSlotType(ESlotType.RoachPaintMask);
        roachSwirlerDesign.Mask("RoachRGBSwirler");
        yield return roachSwirlerDesign;


        // CG) Build
        VehicleAttachmentEngineItem goatengine = new VehicleAttachmentEngineItem(296, "Powerfull Goat Engine", "Motor_Goat");
        goatengine.AddSlotType(ESlotType.QuadEngine);
        goatengine.SetRarity(EItemRarity.Legendary);
        goatengine.MeshAttachment(EVehicleAttachment.Engine);
        goatengine.DamageMultiplier(0.1f);
        goatengine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 1100f, 0f));
        goatengine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        goatengine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        goatengine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 400f, 0f));
        yield return goatengine;

        // CH) Build
        VehicleAttachmentEngineItem goatengine2 = new VehicleAttachmentEngineItem(297, "Weak Goat Engine", "Motor_Goat");
        goatengine2.AddSlotType(ESlotType.QuadEngine);
        goatengine2.SetRarity(EItemRarity.Uncommon);
        goatengine2.MeshAttachment(EVehicleAttachment.Engine);
        goatengine2.DamageMultiplier(0.1f);
        goatengine2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 800f, 0f));
        goatengine2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 80f, 0f));
        goatengine2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 250f, 0f));
        yield return goatengine2;

        // CH)Build
        VehicleAttachmentEngineItem goatengine3 = new VehicleAttachmentEngineItem(298, "Standard Goat Engine", "Motor_Goat");
        goatengine3.AddSlotType(ESlotType.QuadEngine);
        goatengine3.SetRarity(EItemRarity.Rare);
        goatengine3.MeshAttachment(EVehicleAttachment.Engine);
        goatengine3.DamageMultiplier(0.1f);
        goatengine3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 900f, 0f));
        goatengine3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatengine3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        goatengine3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 300f, 0f));
        yield return goatengine3;

        // BZ)Build
        VehicleAttachmentEngineItem goatengine4 = new VehicleAttachmentEngineItem(299, "Damaged Goat Engine", "Motor_Goat");
        goatengine4.AddSlotType(ESlotType.QuadEngine);
        goatengine4.SetRarity(EItemRarity.Uncommon);
        goatengine4.MeshAttachment(EVehicleAttachment.Engine);
        goatengine4.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        goatengine4.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatengine4.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 600f, 0f));
        goatengine4.DamageMultiplier(0.1f);
        yield return goatengine4;

        // Goat gearboxes repeat the Roach pair (4 gears with 100 and 100, 6 gears with 140) in the
        // QuadGearbox slot.
        VehicleAttachmentGearBoxItem goatgearbox1 = new VehicleAttachmentGearBoxItem(300, "Goat Offroad Gearbox", "Gearbox_Goat");
        goatgearbox1.AddSlotType(ESlotType.QuadGearbox);
        goatgearbox1.SetRarity(EItemRarity.Uncommon);
        goatgearbox1.MeshAttachment(EVehicleAttachment.Gearbox);
        goatgearbox1.GearCount(4);
        goatgearbox1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatgearbox1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        yield return goatgearbox1;

        // CI) Build
        VehicleAttachmentGearBoxItem goatgearbox2 = new VehicleAttachmentGearBoxItem(301, "Goat Road Gearbox", "Gearbox_Goat");
        goatgearbox2.AddSlotType(ESlotType.QuadGearbox);
        goatgearbox2.SetRarity(EItemRarity.Rare);
        goatgearbox2.MeshAttachment(EVehicleAttachment.Gearbox);
        goatgearbox2.GearCount(6);
        goatgearbox2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 140f, 0f));
        yield return goatgearbox2;

        // CB)Build
        PaintMaskItem goatCammo = new PaintMaskItem(180, "Goat Camo Paint Design", "SkinsGoatCamo", "wood");
        goatCammo.AddSlotType(ESlotType.GoatPaintMask);
        goatCammo.Mask("GoatRGBCammo01");
        yield return goatCammo;

        // CC)Build
        PaintMaskItem goatFlame = new PaintMaskItem(181, "Goat Flames Paint Design", "SkinsGoatFlames", "wood");
        goatFlame.AddSlotType(ESlotType.GoatPaintMask);
        goatFlame.Mask("GoatRGBFlames01");
        yield return goatFlame;

        // CD)Build
        PaintMaskItem goatSideStripes = new PaintMaskItem(182, "Goat Side Stripe Paint Design", "SkinsGoatStripe", "wood");
        goatSideStripes.AddSlotType(ESlotType.GoatPaintMask);
        goatSideStripes.Mask("GoatRGBSideStripes01");
        yield return goatSideStripes;

        // CE)Build
        PaintMaskItem goatSkull = new PaintMaskItem(183, "Goat Skull Paint Design", "SkinsGoatSkull", "wood");
        goatSkull.AddSlotType(ESlotType.GoatPaintMask);
        goatSkull.Mask("GoatRGBSkull01");
        yield return goatSkull;

        PaintMaskItem goatSportStripes = new PaintMaskItem(222, "Goat Twin Stripes Paint Design", "SkinsGoatSportStripes", "wood");
        goatSportStripes.AddSlotType(ESlotType.GoatPaintMask);
        goatSportStripes.Mask("GoatRGBTwinStripes01");
        yield return goatSportStripes;

        PaintMaskItem goatFlat = new PaintMaskItem(223, "Goat Flat Paint Design", "SkinsGoatFlat", "wood");
        goatFlat.AddSlotType(ESlotType.GoatPaintMask);
        goatFlat.Mask("GoatRGBFlat01");
        yield return goatFlat;

        PaintMaskItem goatMaze = new PaintMaskItem(224, "Goat Maze Paint Design", "SkinsGoatMaze", "wood");
        goatMaze.AddSlotType(ESlotType.GoatPaintMask);
        goatMaze.Mask("GoatRGBMaze01");
        yield return goatMaze;

        // The only Goat wheel; it registers QuadWheel with radius 0.29 and adds EnginePower 100
        // instead of Weight.
        VehicleAttachmentWheelItem goatwheel1 = new VehicleAttachmentWheelItem(184, "Quadbike Nipple Wheel", "GoatTyreStandard");
        goatwheel1.AddSlotType(ESlotType.QuadWheel);
        goatwheel1.DamageMultiplier(1.5f);
        goatwheel1.Radius(0.29f);
        goatwheel1.MeshAttachment(EVehicleAttachment.GoatWheel);
        goatwheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        goatwheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatwheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        yield return goatwheel1;

        // Goat panels split into front and back slot types: Judge weighs 50, Stasher 100 with
        // StorageCapacity 8, Racer 30.
        VehicleAttachmentSimpleItem goatfrontpanel1 = new VehicleAttachmentSimpleItem(185, "Goat Judge Frontpanel", "GoatJudgeFront");
        goatfrontpanel1.AddSlotType(ESlotType.GoatFrontpanel);
        goatfrontpanel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        goatfrontpanel1.MeshAttachment(EVehicleAttachment.JudgeFront);
        yield return goatfrontpanel1;

        VehicleAttachmentSimpleItem goatrearpanel = new VehicleAttachmentSimpleItem(186, "Goat Judge Backpanel", "GoatJudgeRear");
        goatrearpanel.AddSlotType(ESlotType.GoatBackpanel);
        goatrearpanel.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        goatrearpanel.MeshAttachment(EVehicleAttachment.JudgeBack);
        yield return goatrearpanel;

        VehicleAttachmentSimpleItem goatstashrear = new VehicleAttachmentSimpleItem(188, "Goat Stasher Backpanel", "GoatStasherRearBox");
        goatstashrear.AddSlotType(ESlotType.GoatBackpanel);
        goatstashrear.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatstashrear.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        goatstashrear.MeshAttachment(EVehicleAttachment.StasherBack);
        yield return goatstashrear;

        VehicleAttachmentSimpleItem goatstashfront = new VehicleAttachmentSimpleItem(187, "Goat Stasher Frontpanel", "GoatStasherFrontBoxes");
        goatstashfront.AddSlotType(ESlotType.GoatFrontpanel);
        goatstashfront.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        goatstashfront.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        goatstashfront.MeshAttachment(EVehicleAttachment.StasherFront);
        yield return goatstashfront;

        VehicleAttachmentSimpleItem goatracerfront = new VehicleAttachmentSimpleItem(189, "Goat Racer Frontpanel", "GoatQuaderFront");
        goatracerfront.AddSlotType(ESlotType.GoatFrontpanel);
        goatracerfront.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        goatracerfront.MeshAttachment(EVehicleAttachment.CowlingFront);
        yield return goatracerfront;

        VehicleAttachmentSimpleItem goatracerback = new VehicleAttachmentSimpleItem(190, "Goat Racer Backpanel", "GoatQuaderRear");
        goatracerback.AddSlotType(ESlotType.GoatBackpanel);
        goatracerback.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        goatracerback.MeshAttachment(EVehicleAttachment.CowlingBack);
        yield return goatracerback;

        // The shotgun shell (id 191) completes the ammo set with the same category, unit and tag
        // as the bullets.
        ResourceItem shellSet = new ResourceItem(191, "AmmoType/ShotgunShell", "ShotgunShell");
        shellSet.StackSize(255);
        shellSet.ResourceUnit(EResourceUnit.Units);
        shellSet.SetDescriptiveCategory("Items/Categories/Ammo");
        shellSet.SetDescriptionTag("Items/Descriptions/Bullet");
        yield return shellSet;

        // The Sharkweek and Chaser sets each give one part for every Roach slot: bull bar, front
        // bay, side panel, roof bay and rear bay.
        VehicleAttachmentSimpleItem tuned2 = new VehicleAttachmentSimpleItem(194, "Roach Sharkweek Bumper", "RoachSharkweekBumper");
        tuned2.AddSlotType(ESlotType.RoachBullBar);
        tuned2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        tuned2.MeshAttachment(EVehicleAttachment.SharkweekBumper);
        yield return tuned2;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned3 = new VehicleAttachmentSimpleItem(195, "Roach Sharkweek Hood", "RoachSharkweekFrontBox");
        tuned3.AddSlotType(ESlotType.RoachFrontBay);
        tuned3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        tuned3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        tuned3.MeshAttachment(EVehicleAttachment.SharkweekFront);
        yield return tuned3;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned4 = new VehicleAttachmentSimpleItem(196, "Roach Sharkweek Side Panel", "RoachSharkweekSide");
        tuned4.AddSlotType(ESlotType.RoachSidePanel);
        tuned4.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 75f, 0f));
        tuned4.MeshAttachment(EVehicleAttachment.SharkweekSide);
        yield return tuned4;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned5 = new VehicleAttachmentSimpleItem(197, "Roach Sharkweek Roof Scoop", "RoachSharkweekRoofSpoiler");
        tuned5.AddSlotType(ESlotType.RoachRoofBay);
        tuned5.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        tuned5.MeshAttachment(EVehicleAttachment.SharkweekRoof);
        yield return tuned5;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned6 = new VehicleAttachmentSimpleItem(198, "Roach Sharkweek Rear Panel", "RoachSharkweekRear");
        tuned6.AddSlotType(ESlotType.RoachRearBay);
        tuned6.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        tuned6.MeshAttachment(EVehicleAttachment.SharkweekBack);
        yield return tuned6;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned7 = new VehicleAttachmentSimpleItem(199, "Roach Chaser Bumper", "RoachBoganBumper");
        tuned7.AddSlotType(ESlotType.RoachBullBar);
        tuned7.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        tuned7.MeshAttachment(EVehicleAttachment.ChaserBumper);
        yield return tuned7;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned8 = new VehicleAttachmentSimpleItem(200, "Roach Chaser Hood", "RoachBoganFrontBlower");
        tuned8.AddSlotType(ESlotType.RoachFrontBay);
        tuned8.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        tuned8.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 12f, 0f));
        tuned8.MeshAttachment(EVehicleAttachment.ChaserFront);
        yield return tuned8;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned9 = new VehicleAttachmentSimpleItem(201, "Roach Chaser Side Panel", "RoachBoganSide");
        tuned9.AddSlotType(ESlotType.RoachSidePanel);
        tuned9.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        tuned9.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        tuned9.MeshAttachment(EVehicleAttachment.ChaserSide);
        yield return tuned9;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned10 = new VehicleAttachmentSimpleItem(202, "Roach Chaser Roof Scoop", "RoachBoganRoofBox");
        tuned10.AddSlotType(ESlotType.RoachRoofBay);
        tuned10.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        tuned10.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        tuned10.MeshAttachment(EVehicleAttachment.ChaserRoof);
        yield return tuned10;

        // BZ)Build
        VehicleAttachmentSimpleItem tuned11 = new VehicleAttachmentSimpleItem(203, "Roach Chaser Rear Panel", "RoachBoganRearCab");
        tuned11.AddSlotType(ESlotType.RoachRearBay);
        tuned11.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        tuned11.MeshAttachment(EVehicleAttachment.ChaserBack);
        yield return tuned11;




        // Sunscreen applies a Sunscreen binary effect holding SunProtection 50, with
        // AutoExpire(300), the longest auto-expire value here.
        ConsumableItem SunscreenSet = new ConsumableItem(213, "Items/Sunscreen", "Sunscreen");
        SunscreenSet.AddEffect(new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Sunscreen, new AppliedEntityBinaryEffect("Sunscreen", "EntityStats/BinaryEffects/Sunscreen").SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/Sunscreen").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.SunProtection, EEntityEffectFluidModifierType.Continuous, 50f, 0f)).AutoExpire(300f)));
        SunscreenSet.StackSize(255);
        SunscreenSet.SetDescriptiveCategory("Items/Categories/Moist Cream");
        yield return SunscreenSet;


        // Succulent seeds use the same Crop setup as the other seed kits.
        ConstructionItem Seeds = new ConstructionItem(215, "Items/Succulent Seeds", "Seeds3");
        Seeds.SetPrefabIdentifier(new ConstructionAttachmentIdentifier() { PrefabKey = "SucculentPlantDynamic" });
        Seeds.StackSize(255);
        Seeds.SetDescriptiveCategory("Items/Categories/Crop");
        Seeds.SetDescriptionTag("Items/Descriptions/Crop");
        yield return Seeds;


        // Clean shave and moustache both use an Infamy ImpactMultiplier with the seven-argument
        // form: +0.1 here, -0.1 on the moustache.
        GearItem ShaveSet = new GearItem(302, "Items/Clean Shave", "Face_Shaved", "wood");
        ShaveSet.SetRarity(EItemRarity.Common);
        ShaveSet.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.CleanShaven);
        ShaveSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Infamy, EEntityEffectFluidModifierType.ImpactMultiplier, 0.1f, 0f, true, true, false));
        ShaveSet.AddSlotType(ESlotType.BeardMaskSlot);
        yield return ShaveSet;

        // BJ1x) Build
        GearItem HatBaldSet = new GearItem(303, "Items/Baldness Hat", "Hat_Bald", "wood");
        HatBaldSet.SetRarity(EItemRarity.Common);
        HatBaldSet.BodyPartItem(ECharacterMeshBodyPart.Head, ECharacterMeshBodyPartItem.CleanShaven);
        HatBaldSet.AddSlotType(ESlotType.HeadSlot);
        yield return HatBaldSet;

        // BP) Build
        GearItem MoustachSet = new GearItem(115, "Items/Moustache", "Face_MoustachDarkBrown", "wood");
        MoustachSet.SetRarity(EItemRarity.Common);
        MoustachSet.BodyPartItem(ECharacterMeshBodyPart.Beard, ECharacterMeshBodyPartItem.Moustache);
        MoustachSet.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Infamy, EEntityEffectFluidModifierType.ImpactMultiplier, -0.1f, 0f, true, true, false));
        MoustachSet.AddSlotType(ESlotType.BeardMaskSlot);
        yield return MoustachSet;


        // The Kanga engines differ from the Roach and Goat tiers: powerful 1000 power, 80 top
        // speed, 65 weight and 100 fuel; every Kanga engine adds TopSpeed. The ids are not in file
        // order: 328, 327, 329, 330.
        VehicleAttachmentEngineItem KangaEngine = new VehicleAttachmentEngineItem(328, "Kanga Powerful Engine", "KangaMotor");
        KangaEngine.AddSlotType(ESlotType.KangaEngine);
        KangaEngine.SetRarity(EItemRarity.Legendary);
        KangaEngine.MeshAttachment(EVehicleAttachment.Engine);
        KangaEngine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 1000f, 0f));
        KangaEngine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 80f, 0f));
        KangaEngine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 65f, 0f));
        KangaEngine.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        KangaEngine.DamageMultiplier(0.1f);
        yield return KangaEngine;

        // The weak Kanga engine has the lowest FuelConsumption of any engine here (50).
        VehicleAttachmentEngineItem KangaEngineBad = new VehicleAttachmentEngineItem(327, "Kanga Weak Engine", "KangaMotor");
        KangaEngineBad.AddSlotType(ESlotType.KangaEngine);
        KangaEngineBad.SetRarity(EItemRarity.Uncommon);
        KangaEngineBad.MeshAttachment(EVehicleAttachment.Engine);
        KangaEngineBad.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 600f, 0f));
        KangaEngineBad.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        KangaEngineBad.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        KangaEngineBad.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        KangaEngineBad.DamageMultiplier(0.1f);
        yield return KangaEngineBad;

        VehicleAttachmentEngineItem KangaEngineMed = new VehicleAttachmentEngineItem(329, "Kanga Standard Engine", "KangaMotor");
        KangaEngineMed.AddSlotType(ESlotType.KangaEngine);
        KangaEngineMed.SetRarity(EItemRarity.Rare);
        KangaEngineMed.MeshAttachment(EVehicleAttachment.Engine);
        KangaEngineMed.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 800f, 0f));
        KangaEngineMed.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        KangaEngineMed.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        KangaEngineMed.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 75f, 0f));
        KangaEngineMed.DamageMultiplier(0.1f);
        yield return KangaEngineMed;

        VehicleAttachmentEngineItem KangaEngineDmg = new VehicleAttachmentEngineItem(330, "Kanga Damaged Engine", "KangaMotor");
        KangaEngineDmg.AddSlotType(ESlotType.KangaEngine);
        KangaEngineDmg.SetRarity(EItemRarity.Uncommon);
        KangaEngineDmg.MeshAttachment(EVehicleAttachment.Engine);
        KangaEngineDmg.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        KangaEngineDmg.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        KangaEngineDmg.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 50f, 0f));
        KangaEngineDmg.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 200f, 0f));
        KangaEngineDmg.DamageMultiplier(0.1f);
        yield return KangaEngineDmg;

        // Kanga gearboxes copy the 4-gear and 6-gear numbers of the other vehicles, built as 332
        // then 331.
        VehicleAttachmentGearBoxItem KangaGear1 = new VehicleAttachmentGearBoxItem(332, "Kanga Offroad Gearbox", "KangaGearbox");
        KangaGear1.AddSlotType(ESlotType.KangaGearbox);
        KangaGear1.SetRarity(EItemRarity.Uncommon);
        KangaGear1.MeshAttachment(EVehicleAttachment.Gearbox);
        KangaGear1.GearCount(4);
        KangaGear1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        KangaGear1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.EnginePower, EEntityEffectFluidModifierType.Continuous, 100f, 0f));
        yield return KangaGear1;

        VehicleAttachmentGearBoxItem KangaGear2 = new VehicleAttachmentGearBoxItem(331, "Kanga Road Gearbox", "KangaGearbox");
        KangaGear2.AddSlotType(ESlotType.KangaGearbox);
        KangaGear2.SetRarity(EItemRarity.Rare);
        KangaGear2.MeshAttachment(EVehicleAttachment.Gearbox);
        KangaGear2.GearCount(6);
        KangaGear2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TopSpeed, EEntityEffectFluidModifierType.Continuous, 140f, 0f));
        yield return KangaGear2;

        // CB)Build
        VehicleAttachmentWheelItem KangaWheel1 = new VehicleAttachmentWheelItem(333, "Kanga Saw Wheel", "Wheel_Saw");
        KangaWheel1.AddSlotType(ESlotType.KangaWheel);
        KangaWheel1.MeshAttachment(EVehicleAttachment.KangaSawWheel);
        KangaWheel1.DamageMultiplier(1.5f);
        KangaWheel1.Radius(0.353f);
        KangaWheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        KangaWheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        KangaWheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        KangaWheel1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, -10f, 0f));
        yield return KangaWheel1;

        VehicleAttachmentWheelItem KangaWheel2 = new VehicleAttachmentWheelItem(334, "Kanga Knobbler Wheel", "Wheel_Knobbler");
        KangaWheel2.AddSlotType(ESlotType.KangaWheel);
        KangaWheel2.MeshAttachment(EVehicleAttachment.KangaKnobblerWheel);
        KangaWheel2.DamageMultiplier(1.5f);
        KangaWheel2.Radius(0.353f);
        KangaWheel2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        KangaWheel2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        KangaWheel2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        yield return KangaWheel2;

        // The Paddlin wheel has the highest Kanga traction (40) and adds FuelConsumption +10, the
        // reverse of the saw wheel.
        VehicleAttachmentWheelItem KangaWheel3 = new VehicleAttachmentWheelItem(335, "Kanga Paddlin Wheel", "Wheel_Paddlin");
        KangaWheel3.AddSlotType(ESlotType.KangaWheel);
        KangaWheel3.MeshAttachment(EVehicleAttachment.KangaPaddlinWheel);
        KangaWheel3.DamageMultiplier(1.5f);
        KangaWheel3.Radius(0.353f);
        KangaWheel3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.Continuous, 40f, 0f));
        KangaWheel3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        KangaWheel3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.TurnSpeed, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        KangaWheel3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.FuelConsumption, EEntityEffectFluidModifierType.Continuous, 10f, 0f));
        yield return KangaWheel3;

        // The Kanga panels pair front and back slots by design: Crow weighs 20 and 20, Earwig 25
        // and 15, Raider 30 and 30.
        VehicleAttachmentSimpleItem KangaFront1 = new VehicleAttachmentSimpleItem(336, "Kanga Crow Frontpanel", "KangaCrowFront");
        KangaFront1.AddSlotType(ESlotType.KangaFrontpanel);
        KangaFront1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        KangaFront1.MeshAttachment(EVehicleAttachment.KangaCrowFront);
        yield return KangaFront1;

        VehicleAttachmentSimpleItem KangaRear1 = new VehicleAttachmentSimpleItem(337, "Kanga Crow Rearpanel", "KangaCrowRear");
        KangaRear1.AddSlotType(ESlotType.KangaBackpanel);
        KangaRear1.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 20f, 0f));
        KangaRear1.MeshAttachment(EVehicleAttachment.KangaCrowRear);
        yield return KangaRear1;

        VehicleAttachmentSimpleItem KangaFront2 = new VehicleAttachmentSimpleItem(338, "Kanga Earwig Frontpanel", "KangaEarwigFront");
        KangaFront2.AddSlotType(ESlotType.KangaFrontpanel);
        KangaFront2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 25f, 0f));
        KangaFront2.MeshAttachment(EVehicleAttachment.KangaEarwigFront);
        yield return KangaFront2;

        VehicleAttachmentSimpleItem KangaRear2 = new VehicleAttachmentSimpleItem(339, "Kanga Earwig Rearpanel", "KangaEarwigRear");
        KangaRear2.AddSlotType(ESlotType.KangaBackpanel);
        KangaRear2.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 15f, 0f));
        KangaRear2.MeshAttachment(EVehicleAttachment.KangaEarwigRear);
        yield return KangaRear2;

        VehicleAttachmentSimpleItem KangaFront3 = new VehicleAttachmentSimpleItem(340, "Kanga Raider Frontpanel", "KangaRaiderFront");
        KangaFront3.AddSlotType(ESlotType.KangaFrontpanel);
        KangaFront3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        KangaFront3.MeshAttachment(EVehicleAttachment.KangaRaiderFront);
        yield return KangaFront3;

        // The Raider rear panel is the only Kanga part with StorageCapacity (8).
        VehicleAttachmentSimpleItem KangaRear3 = new VehicleAttachmentSimpleItem(341, "Kanga Raider Rearpanel", "KangaRaiderRear");
        KangaRear3.AddSlotType(ESlotType.KangaBackpanel);
        KangaRear3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Weight, EEntityEffectFluidModifierType.Continuous, 30f, 0f));
        KangaRear3.AddEffect(new EntityEffectFluid(EEntityFluidEffectType.StorageCapacity, EEntityEffectFluidModifierType.Continuous, 8f, 0f));
        KangaRear3.MeshAttachment(EVehicleAttachment.KangaRaiderRear);
        yield return KangaRear3;

        // Kanga masks register KangaPaintMask and pass "WorldItem" as the fourth constructor
        // argument where the Roach and Goat masks pass "wood".
        PaintMaskItem KangaPaintMask1 = new PaintMaskItem(342, "Kanga Angelica Design", "SkinsKangaAngelica", "WorldItem");
        KangaPaintMask1.AddSlotType(ESlotType.KangaPaintMask);
        KangaPaintMask1.Mask("KangaRGBAngelica01");
        yield return KangaPaintMask1;

        PaintMaskItem KangaPaintMask2 = new PaintMaskItem(343, "Kanga Grade80 Design", "SkinsKangaGrade80", "WorldItem");
        KangaPaintMask2.AddSlotType(ESlotType.KangaPaintMask);
        KangaPaintMask2.Mask("KangaRGBGrade8001");
        yield return KangaPaintMask2;

        PaintMaskItem KangaPaintMask3 = new PaintMaskItem(344, "Kanga Rocketto Design", "SkinsKangaRocketto", "WorldItem");
        KangaPaintMask3.AddSlotType(ESlotType.KangaPaintMask);
        KangaPaintMask3.Mask("KangaRGBKangaRocketto01");
        yield return KangaPaintMask3;

        PaintMaskItem KangaPaintMask4 = new PaintMaskItem(345, "Kanga Eva Design", "SkinsKangaEva", "WorldItem");
        KangaPaintMask4.AddSlotType(ESlotType.KangaPaintMask);
        KangaPaintMask4.Mask("KangaRGBEva01");
        yield return KangaPaintMask4;

        PaintMaskItem KangaPaintMask5 = new PaintMaskItem(346, "Kanga ZebraTech Design", "SkinsKangaZebraTech", "WorldItem");
        KangaPaintMask5.AddSlotType(ESlotType.KangaPaintMask);
        KangaPaintMask5.Mask("KangaRGBZebraTech01");
        yield return KangaPaintMask5;




        // BQ) Build
        PaintItem paint1 = new PaintItem(232, "Paint #001", "PaintGeneric", "WorldItem");
        paint1.AddSlotType(ESlotType.Paint);
        // Alpha is 255, fully opaque, on every paint.
        paint1.Color(new Color32(219, 148, 148, 255));
        yield return paint1;

        // BR) Build
        PaintItem paint2 = new PaintItem(233, "Paint #002", "PaintGeneric", "WorldItem");
        paint2.AddSlotType(ESlotType.Paint);
        paint2.Color(new Color32(219, 148, 190, 255));
        yield return paint2;

        // BS) Build
        PaintItem paint3 = new PaintItem(234, "Paint #003", "PaintGeneric", "WorldItem");
        paint3.AddSlotType(ESlotType.Paint);
        paint3.Color(new Color32(191, 148, 219, 255));
        yield return paint3;

        // BT) Build
        PaintItem paint4 = new PaintItem(235, "Paint #004", "PaintGeneric", "WorldItem");
        paint4.AddSlotType(ESlotType.Paint);
        paint4.Color(new Color32(147, 158, 216, 255));
        yield return paint4;

        // BU) Build
        PaintItem paint5 = new PaintItem(236, "Paint #005", "PaintGeneric", "WorldItem");
        paint5.AddSlotType(ESlotType.Paint);
        paint5.Color(new Color32(148, 213, 219, 255));
        yield return paint5;

        // BV) Build
        PaintItem paint6 = new PaintItem(237, "Paint #006", "PaintGeneric", "WorldItem");
        paint6.AddSlotType(ESlotType.Paint);
        paint6.Color(new Color32(148, 219, 177, 255));
        yield return paint6;

        // BW) Build
        PaintItem paint7 = new PaintItem(238, "Paint #007", "PaintGeneric", "WorldItem");
        paint7.AddSlotType(ESlotType.Paint);
        paint7.Color(new Color32(165, 219, 148, 255));
        yield return paint7;

        // BX) Build
        PaintItem paint8 = new PaintItem(239, "Paint #008", "PaintGeneric", "WorldItem");
        paint8.AddSlotType(ESlotType.Paint);
        paint8.Color(new Color32(206, 219, 148, 255));
        yield return paint8;

        // BY) Build
        PaintItem paint9 = new PaintItem(240, "Paint #009", "PaintGeneric", "WorldItem");
        paint9.AddSlotType(ESlotType.Paint);
        paint9.Color(new Color32(219, 202, 148, 255));
        yield return paint9;

        // BZ)Build
        PaintItem paint10 = new PaintItem(241, "Paint #010", "PaintGeneric", "WorldItem");
        paint10.AddSlotType(ESlotType.Paint);
        // Paints #001 to #010 use channel values from 143 to 219.
        paint10.Color(new Color32(143, 153, 153, 255));
        yield return paint10;

        PaintItem paint11 = new PaintItem(242, "Paint #011", "PaintGeneric", "WorldItem");
        paint11.AddSlotType(ESlotType.Paint);
        // From #011 to #018 the channels drop to a range of 92 to 190.
        paint11.Color(new Color32(165, 92, 92, 255));
        yield return paint11;

        // BR) Build
        PaintItem paint12 = new PaintItem(243, "Paint #012", "PaintGeneric", "WorldItem");
        paint12.AddSlotType(ESlotType.Paint);
        paint12.Color(new Color32(135, 92, 165, 255));
        yield return paint12;

        // BS) Build
        PaintItem paint13 = new PaintItem(244, "Paint #013", "PaintGeneric", "WorldItem");
        paint13.AddSlotType(ESlotType.Paint);
        paint13.Color(new Color32(91, 104, 161, 255));
        yield return paint13;

        // BT) Build
        PaintItem paint14 = new PaintItem(245, "Paint #014", "PaintGeneric", "WorldItem");
        paint14.AddSlotType(ESlotType.Paint);
        paint14.Color(new Color32(92, 158, 165, 255));
        yield return paint14;

        // BU) Build
        PaintItem paint15 = new PaintItem(246, "Paint #015", "PaintGeneric", "WorldItem");
        paint15.AddSlotType(ESlotType.Paint);
        paint15.Color(new Color32(92, 165, 122, 255));
        yield return paint15;

        // BV) Build
        PaintItem paint16 = new PaintItem(247, "Paint #016", "PaintGeneric", "WorldItem");
        paint16.AddSlotType(ESlotType.Paint);
        paint16.Color(new Color32(190, 165, 92, 255));
        yield return paint16;

        // BW) Build
        PaintItem paint17 = new PaintItem(248, "Paint #017", "PaintGeneric", "WorldItem");
        paint17.AddSlotType(ESlotType.Paint);
        paint17.Color(new Color32(152, 165, 92, 255));
        yield return paint17;

        // BX) Build
        PaintItem paint18 = new PaintItem(249, "Paint #018", "PaintGeneric", "WorldItem");
        paint18.AddSlotType(ESlotType.Paint);
        paint18.Color(new Color32(165, 146, 92, 255));
        yield return paint18;

        // BY) Build
        PaintItem paint19 = new PaintItem(250, "Paint #019", "PaintGeneric", "WorldItem");
        paint19.AddSlotType(ESlotType.Paint);
        // Paint #019 uses equal channels (93, 93, 93), the only paint with all three the same.
        paint19.Color(new Color32(93, 93, 93, 255));
        yield return paint19;

        // BZ)Build
        PaintItem paint20 = new PaintItem(251, "Paint #020", "PaintGeneric", "WorldItem");
        paint20.AddSlotType(ESlotType.Paint);
        paint20.Color(new Color32(99, 71, 71, 255));
        // Paints #019 to #030 keep all channels between 70 and 99.
        yield return paint20;

        PaintItem paint21 = new PaintItem(252, "Paint #021", "PaintGeneric", "WorldItem");
        paint21.AddSlotType(ESlotType.Paint);
        paint21.Color(new Color32(99, 71, 87, 255));
        yield return paint21;

        // BR) Build
        PaintItem paint22 = new PaintItem(253, "Paint #022", "PaintGeneric", "WorldItem");
        paint22.AddSlotType(ESlotType.Paint);
        paint22.Color(new Color32(87, 71, 99, 255));
        yield return paint22;

        // BS) Build
        PaintItem paint23 = new PaintItem(254, "Paint #023", "PaintGeneric", "WorldItem");
        paint23.AddSlotType(ESlotType.Paint);
        paint23.Color(new Color32(70, 76, 97, 255));
        yield return paint23;

        // BT) Build
        PaintItem paint24 = new PaintItem(255, "Paint #024", "PaintGeneric", "WorldItem");
        paint24.AddSlotType(ESlotType.Paint);
        paint24.Color(new Color32(71, 97, 99, 255));
        yield return paint24;

        // BU) Build
        PaintItem paint25 = new PaintItem(256, "Paint #025", "PaintGeneric", "WorldItem");
        paint25.AddSlotType(ESlotType.Paint);
        paint25.Color(new Color32(71, 99, 83, 255));
        yield return paint25;

        // BV) Build
        PaintItem paint26 = new PaintItem(257, "Paint #026", "PaintGeneric", "WorldItem");
        paint26.AddSlotType(ESlotType.Paint);
        paint26.Color(new Color32(77, 99, 71, 255));

        yield return paint26;

        // BW) Build
        PaintItem paint27 = new PaintItem(258, "Paint #027", "PaintGeneric", "WorldItem");
        paint27.AddSlotType(ESlotType.Paint);
        paint27.Color(new Color32(93, 99, 71, 255));
        yield return paint27;

        // BX) Build
        PaintItem paint28 = new PaintItem(259, "Paint #028", "PaintGeneric", "WorldItem");
        paint28.AddSlotType(ESlotType.Paint);
        paint28.Color(new Color32(99, 91, 71, 255));
        yield return paint28;

        // BY) Build
        PaintItem paint29 = new PaintItem(260, "Paint #029", "PaintGeneric", "WorldItem");
        paint29.AddSlotType(ESlotType.Paint);
        paint29.Color(new Color32(89, 88, 80, 255));
        yield return paint29;

        // BZ)Build
        PaintItem paint30 = new PaintItem(261, "Paint #030", "PaintGeneric", "WorldItem");
        paint30.AddSlotType(ESlotType.Paint);
        paint30.Color(new Color32(94, 73, 73, 255));
        yield return paint30;

        PaintItem paint31 = new PaintItem(262, "Paint #031", "PaintGeneric", "WorldItem");
        paint31.AddSlotType(ESlotType.Paint);
        paint31.Color(new Color32(132, 105, 85, 255));
        // Paints #031 to #036 range from 68 to 132.
        yield return paint31;

        // BR) Build
        PaintItem paint32 = new PaintItem(263, "Paint #032", "PaintGeneric", "WorldItem");
        paint32.AddSlotType(ESlotType.Paint);
        paint32.Color(new Color32(105, 112, 99, 255));
        yield return paint32;

        // BS) Build
        PaintItem paint33 = new PaintItem(264, "Paint #033", "PaintGeneric", "WorldItem");
        paint33.AddSlotType(ESlotType.Paint);
        paint33.Color(new Color32(122, 106, 120, 255));
        yield return paint33;

        // BT) Build
        PaintItem paint34 = new PaintItem(265, "Paint #034", "PaintGeneric", "WorldItem");
        paint34.AddSlotType(ESlotType.Paint);
        paint34.Color(new Color32(68, 89, 87, 255));
        yield return paint34;

        // BU) Build
        PaintItem paint35 = new PaintItem(266, "Paint #035", "PaintGeneric", "WorldItem");
        paint35.AddSlotType(ESlotType.Paint);
        paint35.Color(new Color32(117, 84, 84, 255));
        yield return paint35;

        // BV) Build
        PaintItem paint36 = new PaintItem(267, "Paint #036", "PaintGeneric", "WorldItem");
        paint36.AddSlotType(ESlotType.Paint);
        paint36.Color(new Color32(93, 94, 68, 255));
        yield return paint36;

        // BW) Build
        PaintItem paint37 = new PaintItem(268, "Paint #037", "PaintGeneric", "WorldItem");
        paint37.AddSlotType(ESlotType.Paint);
        paint37.Color(new Color32(48, 48, 66, 255));
        // Paint #037, with channels 48 to 66, is the last item. After this yield the method ends
        // and the enumeration completes.
        yield return paint37;
    }
}
