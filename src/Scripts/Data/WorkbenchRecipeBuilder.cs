/*
 * Builds two fixed recipe tables, one per recipe group, and hands them out by group. The static
 * constructor creates a dictionary with a custom key comparer and calls Load, which fills the
 * Handcraft entry first and then the Workbench entry. Each builder assembles a list of
 * RecipeDefinition objects. Each one wraps an ItemGeneratorStatic naming the output item and its
 * StackSize, then chained calls add input materials with counts, a category path, sometimes a
 * craft time, and a tier. The finished list is wrapped in a RecipeCollection and stored under its
 * group. GetRecipeCollection is the only public member and only reads the dictionary, and the
 * runtime runs the static constructor before its first call, so callers need no set-up order.
 */
using System.Collections.Generic;

/// <summary>
/// Static, so the whole process shares one set of recipe tables. The dictionary is written only by
/// private methods reached from the static constructor, so after type initialization it is only
/// read.
/// </summary>
public static class WorkbenchRecipeBuilder
{
    /// <summary>
    /// Maps each recipe group to its finished collection. Only Handcraft and Workbench ever get
    /// keys; any other group value has no entry. Writes happen only during type initialization and
    /// later access is read-only, so concurrent reads through GetRecipeCollection do not overlap
    /// any write.
    /// </summary>
    private static Dictionary<EWorkbenchRecipeGroup, RecipeCollection> _recipeCollections;

    /// <summary>
    /// The runtime runs this exactly once, before the first access to any static member, and blocks
    /// other threads until it finishes, so no caller sees a half-filled dictionary. If building any
    /// recipe throws in here, the type fails to initialize and every later call into this class
    /// throws TypeInitializationException instead of returning data.
    /// </summary>
    static WorkbenchRecipeBuilder()
    {
        // The dictionary has to exist before Load runs, because both builders write into it. Key
        // equality and hashing go through EWorkbenchRecipeGroupComparer rather than the default
        // comparer for the enum.
        _recipeCollections = new Dictionary<EWorkbenchRecipeGroup, RecipeCollection>(new EWorkbenchRecipeGroupComparer());
        // Fills every group eagerly, so the cost of building every recipe below is paid on the
        // first access to this class, not per group on demand.
        Load();
    }

    /// <summary>
    /// The two builders share nothing except the dictionary, and each writes a different key, so
    /// swapping these two calls would leave the same final contents.
    /// </summary>
    private static void Load()
    {
        BuildHandcraft();
        BuildWorkbench();
    }

    /// <summary>
    /// Every entry follows one pattern. ItemGeneratorStatic sets the output ItemId and its
    /// StackSize, AddMaterial lists each required input with its count, and SetCategory,
    /// SetCraftTime and SetTier attach metadata. The value at the end of each chain is what
    /// List.Add receives, so each fluent call in the chain must return a RecipeDefinition for this
    /// to compile.
    /// </summary>
    private static void BuildWorkbench()
    {
        // Entries go to RecipeCollection in exactly the order written; nothing here sorts them or
        // removes duplicate outputs. Inputs are referenced by EItemCode, not by recipe object, so
        // an entry may use an item whose own recipe appears further down.
        var recipes = new List<RecipeDefinition>();

        // Same output and inputs as the StoneHatchet entry in the Handcraft list. The two lists
        // are built separately, so editing one does not change the other. No SetCraftTime call, so
        // craft time stays at whatever RecipeDefinition starts with.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StoneHatchet,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 5)
            .AddMaterial(EItemCode.Flint, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // The Workbench recipe here costs the same 20 Wood as the Handcraft one, but at 0.5
        // instead of 20f. The same item therefore takes 40 times as long by hand (20 / 0.5 = 40).
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Workbench,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 20)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetCraftTime(0.5f)
            .SetTier(1));

        // StackSize 40 against 20 Wood works out to 2 planks for each Wood per craft.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WoodPlank,
            StackSize = 40,
        }).AddMaterial(EItemCode.Wood, 20)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetCraftTime(0.5f)
            .SetTier(1));

        // WeakString and StrongString (next entry) take the same single AnimalTendon, but give 5
        // WeakString against 1 StrongString per craft. Many later entries consume these strings,
        // so changing either output count changes the real cost of bows, traps, armour, backpacks
        // and clothing.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WeakString,
            StackSize = 5,
        }).AddMaterial(EItemCode.AnimalTendon, 1)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetCraftTime(0.5f)
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StrongString,
            StackSize = 1,
        }).AddMaterial(EItemCode.AnimalTendon, 1)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetCraftTime(0.5f)
            .SetTier(1));

        // One MouldyOwrong plus one Ash gives 3 Gasoline per craft.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Gasoline,
            StackSize = 3,
        }).AddMaterial(EItemCode.MouldyOwrong, 1)
            .AddMaterial(EItemCode.Ash, 1)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetCraftTime(0.5f)
            .SetTier(1));

        // First of two Arrow recipes in this list, so the collection receives two entries with the
        // same output ItemId. Anything that finds recipes by output item has to handle more than
        // one match. This one turns 5 Wood and 3 Flint into 5 arrows, which is 1 Wood and 0.6
        // Flint per arrow.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Arrow,
            StackSize = 5,
        }).AddMaterial(EItemCode.Wood, 5)
            .AddMaterial(EItemCode.Flint, 3)
            .SetCraftTime(0.2f)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        // Second Arrow recipe: 5 Wood and 1 ShapedIron give 10 arrows, which is 0.5 Wood and 0.1
        // ShapedIron per arrow. That is half the Wood cost per arrow of the Flint version above.
        // Both use the Ammo category and a 0.2 craft time.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Arrow,
            StackSize = 10,
        }).AddMaterial(EItemCode.Wood, 5)
            .AddMaterial(EItemCode.ShapedIron, 1)
            .SetCraftTime(0.2f)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        // Matches the Handcraft Spear entry. It starts a chain: SpearGreen takes one Spear as an
        // input, and SpearIce and SpearMolten each take one SpearGreen.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Spear,
            StackSize = 1,
        }).AddMaterial(EItemCode.Flint, 10)
            .AddMaterial(EItemCode.Wood, 10)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // Lists a finished Spear as an input. Traced back to raw inputs, one SpearGreen costs 10
        // Flint, 10 Wood and 20 ShapedIron.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.SpearGreen,
            StackSize = 1,
        }).AddMaterial(EItemCode.Spear, 1)
            .AddMaterial(EItemCode.ShapedIron, 20)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // SpearIce and SpearMolten (next entry) differ only in the metal: 20 ShapedMetal4 here, 20
        // ShapedMetal3 there. Traced fully, each costs 10 Flint, 10 Wood, 20 ShapedIron, 5
        // Feather1, 5 Feather2 and 20 of its metal.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.SpearIce,
            StackSize = 1,
        }).AddMaterial(EItemCode.SpearGreen, 1)
            .AddMaterial(EItemCode.Feather1, 5)
            .AddMaterial(EItemCode.Feather2, 5)
            .AddMaterial(EItemCode.ShapedMetal4, 20)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.SpearMolten,
            StackSize = 1,
        }).AddMaterial(EItemCode.SpearGreen, 1)
            .AddMaterial(EItemCode.Feather1, 5)
            .AddMaterial(EItemCode.Feather2, 5)
            .AddMaterial(EItemCode.ShapedMetal3, 20)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // Starts the bow chain: PowerBow takes one Bow, and PowerBow2 takes one PowerBow. The
        // single WeakString here is a fifth of one tendon craft, since one AnimalTendon yields 5
        // WeakString.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Bow,
            StackSize = 1,
        }).AddMaterial(EItemCode.WeakString, 1)
            .AddMaterial(EItemCode.Wood, 50)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // Adds 10 StrongString on top of the Bow. PowerBow2 adds 10 more, so reaching PowerBow2
        // uses 20 StrongString, which is 20 AnimalTendon at one tendon per string.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.PowerBow,
            StackSize = 1,
        }).AddMaterial(EItemCode.Bow, 1)
            .AddMaterial(EItemCode.StrongString, 10)
            .AddMaterial(EItemCode.ShapedMetal2, 5)
            .AddMaterial(EItemCode.Amber, 5)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // Needs both ShapedMetal3 and ShapedMetal4 at 20 each, plus 5 more Amber, which brings the
        // bow chain's total Amber to 10 (5 + 5).
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.PowerBow2,
            StackSize = 1,
        }).AddMaterial(EItemCode.PowerBow, 1)
            .AddMaterial(EItemCode.StrongString, 10)
            .AddMaterial(EItemCode.ShapedMetal3, 20)
            .AddMaterial(EItemCode.ShapedMetal4, 20)
            .AddMaterial(EItemCode.Amber, 5)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Pistol,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 2)
            .AddMaterial(EItemCode.ShapedMetal2, 20)
            .AddMaterial(EItemCode.Leather, 30)
            .AddMaterial(EItemCode.ShapedIron, 60)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // BoltAction and VehicleWrench share the largest ShapedIron count in this file, 150.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BoltAction,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 2)
            .AddMaterial(EItemCode.ShapedIron, 150)
            .AddMaterial(EItemCode.ShapedMetal2, 50)
            .AddMaterial(EItemCode.Wood, 10)
            .AddMaterial(EItemCode.SasquachPelt, 1)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // AssaultRifleSemi and AssaultRifle (next entry) both take 100 ShapedIron. They differ in
        // pelt type (5 SasquachPelt against 5 ArcticPelt), in Amber (2 against 3) and in
        // ShapedMetal3 (50 against 100).
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AssaultRifleSemi,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 2)
            .AddMaterial(EItemCode.ShapedIron, 100)
            .AddMaterial(EItemCode.ShapedMetal3, 50)
            .AddMaterial(EItemCode.SasquachPelt, 5)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AssaultRifle,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 3)
            .AddMaterial(EItemCode.ShapedIron, 100)
            .AddMaterial(EItemCode.ShapedMetal3, 100)
            .AddMaterial(EItemCode.ArcticPelt, 5)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Shotgun,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 50)
            .AddMaterial(EItemCode.ShapedMetal4, 35)
            .AddMaterial(EItemCode.Leather, 5)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // With six distinct inputs, C4Explosive has the longest material list of any recipe here.
        // DetonatorCap is not produced by any recipe in this file.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.C4Explosive,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 50)
            .AddMaterial(EItemCode.Ash, 20)
            .AddMaterial(EItemCode.DetonatorCap, 1)
            .AddMaterial(EItemCode.AnimalFat, 100)
            .AddMaterial(EItemCode.ShapedMetal3, 50)
            .AddMaterial(EItemCode.ShapedMetal4, 50)
            .SetCategory("UI/WorkbenchCategories/Raiding")
            .SetTier(1));

        // One RoughDiamond yields 5 DiamondDust, and DiamondSaw needs only 1 dust, so one diamond
        // covers the dust for five saws.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.DiamondDust,
            StackSize = 5,
        }).AddMaterial(EItemCode.RoughDiamond, 1)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetTier(1));

        // Lists a DiamondSaw as an input together with a RoughDiamond. It is added before the
        // DiamondSaw recipe, which is fine because inputs are item codes. Raw cost of the first
        // cut diamond is 2 RoughDiamond (one for dust, with 4 dust left over), 10 ShapedIron and
        // 10 TokarAcid. Its 120f craft time ties with RaidDrill as the longest in this file.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.CutDiamond,
            StackSize = 1,
        }).AddMaterial(EItemCode.DiamondSaw, 1)
            .AddMaterial(EItemCode.RoughDiamond, 1)
            .AddMaterial(EItemCode.TokarAcid, 10)
            .SetCraftTime(120f)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetTier(1));

        // One DiamondDust plus 10 ShapedIron per saw.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.DiamondSaw,
            StackSize = 1,
        }).AddMaterial(EItemCode.DiamondDust, 1)
            .AddMaterial(EItemCode.ShapedIron, 10)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // RaidDrillBase, RaidDrillBit and RaidDrillMotor are each crafted on their own and then
        // listed as single inputs of the RaidDrill entry further down.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.RaidDrillBase,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 50)
            .AddMaterial(EItemCode.ShapedMetal3, 150)
            .AddMaterial(EItemCode.ShapedMetal4, 120)
            .SetCategory("UI/WorkbenchCategories/Raiding")
            .SetTier(1));

        // Takes a CutDiamond, so each bit also pays for that 120f diamond craft and its TokarAcid.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.RaidDrillBit,
            StackSize = 1,
        }).AddMaterial(EItemCode.CutDiamond, 1)
            .AddMaterial(EItemCode.ShapedMetal3, 50)
            .AddMaterial(EItemCode.ShapedMetal4, 20)
            .SetCategory("UI/WorkbenchCategories/Raiding")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.RaidDrillMotor,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 50)
            .AddMaterial(EItemCode.ShapedIron, 30)
            .AddMaterial(EItemCode.AnimalFat, 20)
            .AddMaterial(EItemCode.ShapedMetal3, 150)
            .AddMaterial(EItemCode.ShapedMetal4, 90)
            .SetCategory("UI/WorkbenchCategories/Raiding")
            .SetTier(1));

        // Adds the three parts. Summed, one RaidDrill costs 100 Amber, 350 ShapedMetal3 (150 + 50
        // + 150), 230 ShapedMetal4 (120 + 20 + 90), 30 ShapedIron, 20 AnimalFat and one
        // CutDiamond, plus two 120f crafts.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.RaidDrill,
            StackSize = 1,
        }).AddMaterial(EItemCode.RaidDrillBase, 1)
            .AddMaterial(EItemCode.RaidDrillBit, 1)
            .AddMaterial(EItemCode.RaidDrillMotor, 1)
            .SetCraftTime(120f)
            .SetCategory("UI/WorkbenchCategories/Raiding")
            .SetTier(1));

        // All four ammo recipes use AnimalFat. Per round: PistolBullet 1 fat and 0.2 ShapedIron;
        // Bullet about 1.67 fat and 0.67 ShapedMetal2 (5 and 2 over 3); ARBullet 1 fat and 0.4
        // ShapedMetal4; ShotgunShell 10 fat and 1 ShapedMetal4.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.PistolBullet,
            StackSize = 5,
        }).AddMaterial(EItemCode.AnimalFat, 5)
            .AddMaterial(EItemCode.ShapedIron, 1)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Bullet,
            StackSize = 3,
        }).AddMaterial(EItemCode.AnimalFat, 5)
            .AddMaterial(EItemCode.ShapedMetal2, 2)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.ARBullet,
            StackSize = 5,
        }).AddMaterial(EItemCode.AnimalFat, 5)
            .AddMaterial(EItemCode.ShapedMetal4, 2)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.ShotgunShell,
            StackSize = 1,
        }).AddMaterial(EItemCode.AnimalFat, 10)
            .AddMaterial(EItemCode.ShapedMetal4, 1)
            .SetCategory("UI/WorkbenchCategories/Ammo")
            .SetTier(1));

        // Matches the Handcraft StonePickaxe entry: 2 Wood and 5 Stone.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StonePickaxe,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 2)
            .AddMaterial(EItemCode.Stone, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // Starts the pick chain, where each step takes the previous pick as an input: IronPick,
        // QualityIronPick, MondiniumPick, SteelPick. A SteelPick's raw total is 2 ShapedIron, 15
        // Wood, 5 ShapedMetal2, 5 Clay, 9 Amber (1 + 3 + 5), 20 ShapedMetal3 and 20 ShapedMetal4.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.IronPick,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 2)
            .AddMaterial(EItemCode.Wood, 15)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.QualityIronPick,
            StackSize = 1,
        }).AddMaterial(EItemCode.IronPick, 1)
            .AddMaterial(EItemCode.ShapedMetal2, 5)
            .AddMaterial(EItemCode.Clay, 5)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MachineWrench,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 20)
            .AddMaterial(EItemCode.ShapedMetal2, 20)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MondiniumPick,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal3, 20)
            .AddMaterial(EItemCode.QualityIronPick, 1)
            .AddMaterial(EItemCode.Amber, 3)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.SteelPick,
            StackSize = 1,
        }).AddMaterial(EItemCode.MondiniumPick, 1)
            .AddMaterial(EItemCode.ShapedMetal4, 20)
            .AddMaterial(EItemCode.Amber, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // IronAxe feeds GoldAxe, so a GoldAxe costs 5 ShapedIron, 20 Wood, 20 ShapedMetal3 and 6
        // Amber in total.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.IronAxe,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 5)
            .AddMaterial(EItemCode.Wood, 20)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.GoldAxe,
            StackSize = 1,
        }).AddMaterial(EItemCode.IronAxe, 1)
            .AddMaterial(EItemCode.ShapedMetal3, 20)
            .AddMaterial(EItemCode.Amber, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.ConstructionHammer,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 5)
            .AddMaterial(EItemCode.Wood, 20)
            .AddMaterial(EItemCode.Leather, 1)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Beacon,
            StackSize = 1,
        }).AddMaterial(EItemCode.Magnet, 1)
            .AddMaterial(EItemCode.ShapedIron, 10)
            .AddMaterial(EItemCode.Wood, 20)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.OwnershipStake,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 30)
            .AddMaterial(EItemCode.Clay, 10)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.VehicleWrench,
            StackSize = 1,
        }).AddMaterial(EItemCode.Amber, 2)
            .AddMaterial(EItemCode.ShapedIron, 150)
            .AddMaterial(EItemCode.ShapedMetal2, 100)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // 10 WeakString is two tendon crafts, so the BackPack's raw cost is 20 Leather and 2
        // AnimalTendon.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BackPack,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 20)
            .AddMaterial(EItemCode.WeakString, 10)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // CheapoPants and ShittyTshirt (next entry) are the cheapest gear entries: 2 Leather each
        // and nothing else.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.CheapoPants,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 2)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.ShittyTshirt,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 2)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // Mullet and BaldHead (next entry) have the same cost, 10 Leather, in the Hair category.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Mullet,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BaldHead,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        // Beanie, BluBeanie and OrangeBeanie have identical costs of 5 Leather and 5 WeakString,
        // so a change meant for all three must be made three times.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Beanie,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 5)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BluBeanie,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 5)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.OrangeBeanie,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 5)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        // TShirt through TShirt5 have the same 10 Leather plus 5 WeakString cost; each is a
        // separate entry.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.TShirt,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.TShirt2,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.TShirt3,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.TShirt4,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.TShirt5,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.GenericTorso,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 40)
            .AddMaterial(EItemCode.Coal, 1)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.LongShirt,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 40)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Sneakers2,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.GenericBoots,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 1)
            .AddMaterial(EItemCode.Leather, 2)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // The only gear entry set to tier 2. The other tier-2 entries in this file are Dynamite,
        // LandcrabMine, PoisonTrap and MedusaSeeds; every remaining entry uses tier 1.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.GenericPants,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 20)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(2));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Sneakers,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.WeakString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Singlet,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.ShapedMetal2, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // Takes a finished Singlet, so one SingletBlue costs 20 Leather and 15 ShapedMetal2 in
        // all.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.SingletBlue,
            StackSize = 1,
        }).AddMaterial(EItemCode.Singlet, 1)
            .AddMaterial(EItemCode.ShapedMetal2, 10)
            .AddMaterial(EItemCode.Leather, 10)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StackHat,
            StackSize = 1,
        }).AddMaterial(EItemCode.SasquachPelt, 10)
            .AddMaterial(EItemCode.ShapedMetal3, 20)
            .AddMaterial(EItemCode.ShapedMetal4, 20)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WinterHat,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.SasquachPelt, 10)
            .AddMaterial(EItemCode.ArcticPelt, 10)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        // AussieHat and Sombrero (next entry) share an identical cost of 150 Leather and 30
        // ShapedMetal3.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AussieHat,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 150)
            .AddMaterial(EItemCode.ShapedMetal3, 30)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Sombrero,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 150)
            .AddMaterial(EItemCode.ShapedMetal3, 30)
            .SetCategory("UI/WorkbenchCategories/Hair")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.FlannelShirt,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 50)
            .AddMaterial(EItemCode.SasquachPelt, 2)
            .AddMaterial(EItemCode.ShapedMetal3, 20)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MediumArmorBoots,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal2, 10)
            .AddMaterial(EItemCode.ShapedMetal3, 5)
            .AddMaterial(EItemCode.StrongString, 3)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MediumArmorGloves,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal3, 6)
            .AddMaterial(EItemCode.StrongString, 3)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MediumArmorHelmet,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal3, 7)
            .AddMaterial(EItemCode.ShapedIron, 1)
            .AddMaterial(EItemCode.StrongString, 3)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MediumArmorJacket,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal3, 10)
            .AddMaterial(EItemCode.StrongString, 3)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MediumArmorPants,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedMetal3, 16)
            .AddMaterial(EItemCode.StrongString, 5)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WinterJacket,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.SasquachPelt, 20)
            .AddMaterial(EItemCode.ShapedMetal2, 20)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // Takes a finished WinterJacket. Traced fully, it costs 20 Leather, 20 SasquachPelt, 20
        // ShapedMetal2, 40 ShapedMetal4 and 20 ArcticPelt.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WinterJacketRed,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 10)
            .AddMaterial(EItemCode.ShapedMetal4, 40)
            .AddMaterial(EItemCode.ArcticPelt, 20)
            .AddMaterial(EItemCode.WinterJacket, 1)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // Filed under Machines here, while the Handcraft Campfire entry uses Tools. Category is a
        // plain string for each entry, so the same item can sit in different categories in the two
        // lists.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Campfire,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 20)
            .AddMaterial(EItemCode.Flint, 5)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        // FirePit costs exactly a Campfire's inputs plus 1 ShapedIron; it does not take a Campfire
        // as an input.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.FirePit,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 20)
            .AddMaterial(EItemCode.Flint, 5)
            .AddMaterial(EItemCode.ShapedIron, 1)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StorageChest,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 40)
            .AddMaterial(EItemCode.WeakString, 10)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StorageLocker,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 40)
            .AddMaterial(EItemCode.ShapedIron, 40)
            .AddMaterial(EItemCode.ShapedMetal2, 40)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        // Blastfurnace and the three AutomaticDrill entries share a 20f craft time.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Blastfurnace,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 50)
            .AddMaterial(EItemCode.Clay, 20)
            .SetCraftTime(20f)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Sign,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 40)
            .AddMaterial(EItemCode.WeakString, 20)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Fridge,
            StackSize = 1,
        }).AddMaterial(EItemCode.ShapedIron, 60)
            .AddMaterial(EItemCode.Clay, 20)
            .AddMaterial(EItemCode.CrudeCoolant, 5)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        // The three AutomaticDrill variants all take 50 Stone and 10 Amber and differ only in the
        // metal: ShapedMetal2, ShapedMetal3 (next) and ShapedMetal4 (after that), 50 each.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AutomaticDrill,
            StackSize = 1,
        }).AddMaterial(EItemCode.Stone, 50)
            .AddMaterial(EItemCode.ShapedMetal2, 50)
            .AddMaterial(EItemCode.Amber, 10)
            .SetCraftTime(20f)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AutomaticDrillGreen,
            StackSize = 1,
        }).AddMaterial(EItemCode.Stone, 50)
            .AddMaterial(EItemCode.ShapedMetal3, 50)
            .AddMaterial(EItemCode.Amber, 10)
            .SetCraftTime(20f)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.AutomaticDrillBlue,
            StackSize = 1,
        }).AddMaterial(EItemCode.Stone, 50)
            .AddMaterial(EItemCode.ShapedMetal4, 50)
            .AddMaterial(EItemCode.Amber, 10)
            .SetCraftTime(20f)
            .SetCategory("UI/WorkbenchCategories/Machines")
            .SetTier(1));

        // 5 LimeStone and 5 Stone give 20 Concrete, which is 2 Concrete per unit of input.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Concrete,
            StackSize = 20,
        }).AddMaterial(EItemCode.LimeStone, 5)
            .AddMaterial(EItemCode.Stone, 5)
            .SetCategory("UI/WorkbenchCategories/Materials")
            .SetCraftTime(0.5f)
            .SetTier(1));

        // Yields 5 Dynamite per craft, and LandcrabMine below takes exactly 5, so one Dynamite
        // craft supplies one mine.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Dynamite,
            StackSize = 5,
        }).AddMaterial(EItemCode.Wood, 10)
            .AddMaterial(EItemCode.AnimalFat, 5)
            .AddMaterial(EItemCode.ShapedMetal2, 2)
            .AddMaterial(EItemCode.ShapedMetal4, 2)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(2));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.LandcrabMine,
            StackSize = 1,
        }).AddMaterial(EItemCode.Dynamite, 5)
            .AddMaterial(EItemCode.ShapedIron, 10)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Traps")
            .SetTier(2));

        // The only recipe here that takes PoisonSac.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.PoisonTrap,
            StackSize = 1,
        }).AddMaterial(EItemCode.PoisonSac, 3)
            .AddMaterial(EItemCode.Wood, 10)
            .AddMaterial(EItemCode.StrongString, 5)
            .AddMaterial(EItemCode.SasquachPelt, 1)
            .SetCategory("UI/WorkbenchCategories/Traps")
            .SetTier(2));

        // Turns one IrradiatedOwrongSeeds and one ShapedMetal4 into a single MedusaSeeds, filed
        // under Traps.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.MedusaSeeds,
            StackSize = 1,
        }).AddMaterial(EItemCode.IrradiatedOwrongSeeds, 1)
            .AddMaterial(EItemCode.ShapedMetal4, 1)
            .SetCategory("UI/WorkbenchCategories/Traps")
            .SetTier(2));

        // BorBackpack and BorRadBackpack (next entry) differ only in feather type, Feather1
        // against Feather2. Both take 512 Leather, the largest single material count in this file.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BorBackpack,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 512)
            .AddMaterial(EItemCode.ShapedMetal4, 100)
            .AddMaterial(EItemCode.Feather1, 5)
            .AddMaterial(EItemCode.StrongString, 50)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BorRadBackpack,
            StackSize = 1,
        }).AddMaterial(EItemCode.Leather, 512)
            .AddMaterial(EItemCode.ShapedMetal4, 100)
            .AddMaterial(EItemCode.Feather2, 5)
            .AddMaterial(EItemCode.StrongString, 50)
            .SetCategory("UI/WorkbenchCategories/Gear")
            .SetTier(1));

        // Matches the Handcraft BasicShack entry: 50 Wood and 1 Amber.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BasicShack,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 50)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Structures")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Fireplace,
            StackSize = 1,
        }).AddMaterial(EItemCode.Stone, 20)
            .AddMaterial(EItemCode.Coal, 5)
            .SetCategory("UI/WorkbenchCategories/Structures")
            .SetTier(1));

        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.WallTorch,
            StackSize = 1,
        }).AddMaterial(EItemCode.AnimalFat, 30)
            .AddMaterial(EItemCode.ShapedIron, 20)
            .SetCategory("UI/WorkbenchCategories/Structures")
            .SetTier(1));



        // The indexer assignment replaces any existing value for the key instead of throwing as
        // Dictionary.Add would. Load calls this method once, so the entry is written once.
        _recipeCollections[EWorkbenchRecipeGroup.Workbench] = new RecipeCollection(recipes);
    }

    /// <summary>
    /// Builds the smaller by-hand list of seven tier-1 recipes. Each output also appears in the
    /// Workbench list, sometimes with a different cost, category or craft time.
    /// </summary>
    private static void BuildHandcraft()
    {
        // A fresh list, separate from the Workbench one, so the two groups share no list instance.
        var recipes = new List<RecipeDefinition>();

        // 20f here against 0.5 in the Workbench list for the same 20 Wood, and a Tools category
        // where the Workbench list uses Machines.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Workbench,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 20)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetCraftTime(20f)
            .SetTier(1));

        // Same inputs as the Workbench Campfire, but with the Tools category instead of Machines.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Campfire,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 20)
            .AddMaterial(EItemCode.Flint, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // By hand, 5 arrows cost 5 Wood and 5 Flint, which is 1 Flint per arrow against 0.6 in the
        // Workbench list. There is also no 0.2 craft time, and the category is Tools rather than
        // Ammo.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Arrow,
            StackSize = 5,
        }).AddMaterial(EItemCode.Wood, 5)
            .AddMaterial(EItemCode.Flint, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // Same inputs and category as the Workbench StoneHatchet entry.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StoneHatchet,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 5)
            .AddMaterial(EItemCode.Flint, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // Same cost and category as the Workbench StonePickaxe entry.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.StonePickaxe,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 2)
            .AddMaterial(EItemCode.Stone, 5)
            .SetCategory("UI/WorkbenchCategories/Tools")
            .SetTier(1));

        // Same cost and category as the Workbench Spear, so the spear chain can start from either
        // list.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.Spear,
            StackSize = 1,
        }).AddMaterial(EItemCode.Flint, 10)
            .AddMaterial(EItemCode.Wood, 10)
            .SetCategory("UI/WorkbenchCategories/Weapons")
            .SetTier(1));

        // Same cost and category as the Workbench BasicShack entry.
        recipes.Add(new RecipeDefinition(new ItemGeneratorStatic()
        {
            ItemId = EItemCode.BasicShack,
            StackSize = 1,
        }).AddMaterial(EItemCode.Wood, 50)
            .AddMaterial(EItemCode.Amber, 1)
            .SetCategory("UI/WorkbenchCategories/Structures")
            .SetTier(1));
        

        // As with the Workbench entry, the indexer overwrites instead of throwing, and Load runs
        // this once.
        _recipeCollections[EWorkbenchRecipeGroup.Handcraft] = new RecipeCollection(recipes);
    }

    /// <summary>
    /// The first call to this method, or any other static access, triggers the static constructor,
    /// so the tables are always built before the lookup runs.
    /// </summary>
    public static RecipeCollection GetRecipeCollection(EWorkbenchRecipeGroup group)
    {
        // Uses the dictionary indexer, so any group other than Handcraft or Workbench throws
        // KeyNotFoundException instead of returning null. A caller that needs a soft miss has to
        // check the group before calling.
        return _recipeCollections[group];
    }
}
