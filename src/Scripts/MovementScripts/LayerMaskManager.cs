/*
 * Builds every mask once, during static initialization, through LayerMask.GetMask. Several masks
 * are assigned from another one, and since LayerMask is a value type and the fields are readonly,
 * each keeps the same bits as its source.
 */
using UnityEngine;

// Physics query masks, built from the project's layer names.
public static class LayerMaskManager
{
    public static readonly LayerMask TerrainAndConstructions = LayerMask.GetMask("Terrain", "Constructions");
    public static readonly LayerMask TerrainConstructionsMachines = LayerMask.GetMask("Terrain", "Constructions", "Machines");

    /// <summary>
    /// Leaves out Players, Creatures, Items and Hitboxes, so these movement checks pass through
    /// them.
    /// </summary>
    public static readonly LayerMask PlayerMoveSlow = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Resources", "Constructions", "Machines", "Vehicles");
    /// <summary>
    /// Fast, stand-up and aerial movement share PlayerMoveSlow's bits, so editing that one list
    /// changes all four masks.
    /// </summary>
    public static readonly LayerMask PlayerMoveFast = PlayerMoveSlow;
    public static readonly LayerMask PlayerStandUp = PlayerMoveSlow;
    public static readonly LayerMask PlayerAerial = PlayerMoveSlow;
    /// <summary>
    /// The movement layers without Resources and Vehicles.
    /// </summary>
    public static readonly LayerMask PlayerGhost = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Constructions", "Machines");
    public static readonly LayerMask VehicleExit = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Constructions", "Machines", "Vehicles");
    /// <summary>
    /// VehicleExit without Trees and Vehicles.
    /// </summary>
    public static readonly LayerMask VisualWheel = LayerMask.GetMask("Default", "Terrain", "Rocks", "Constructions", "Machines");

    /// <summary>
    /// The only mask with Hitboxes; server-side hits use the identical mask.
    /// </summary>
    public static readonly LayerMask WeaponHit = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Resources", "Constructions", "Machines", "Vehicles", "Hitboxes");
    public static readonly LayerMask WeaponHitServer = WeaponHit;
    public static readonly LayerMask Explosions = LayerMask.GetMask("Default", "Trees", "Rocks", "Terrain", "Constructions", "Machines");
    /// <summary>
    /// Holds only moving-body layers and none of the static world layers.
    /// </summary>
    public static readonly LayerMask Rigidbodies = LayerMask.GetMask("Items", "Ragdolls", "Vehicles");
    /// <summary>
    /// Includes Players but not Trees, so trees never block these line-of-sight checks.
    /// </summary>
    public static readonly LayerMask AILOS = LayerMask.GetMask("Default", "Terrain", "Rocks", "Constructions", "Machines", "Players");
    public static readonly LayerMask Interactions = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Resources", "Constructions", "Machines", "Interactable", "Items", "Vehicles");
    /// <summary>
    /// Weather, ConstructionPrefabMask and VisualWheel list the same five layers but are separate
    /// fields.
    /// </summary>
    public static readonly LayerMask Weather = LayerMask.GetMask("Default", "Terrain", "Rocks", "Constructions", "Machines");

    public static readonly LayerMask ConstructionPrefabMask = LayerMask.GetMask("Default", "Terrain", "Rocks", "Constructions", "Machines");
    public static readonly LayerMask ConstructionPassive = LayerMask.GetMask("Default", "Terrain", "Rocks", "Trees", "Resources", "Constructions", "Machines");
    /// <summary>
    /// ConstructionPassive without Terrain and Constructions.
    /// </summary>
    public static readonly LayerMask ConstructionDecorativePassive = LayerMask.GetMask("Default", "Rocks", "Trees", "Resources", "Machines");
    /// <summary>
    /// Contains only layers of things that move, with LocalPlayer listed alongside Players.
    /// </summary>
    public static readonly LayerMask ConstructionDynamic = LayerMask.GetMask("Players", "LocalPlayer", "Creatures", "Vehicles", "Items");
    public static readonly LayerMask OwnershipStakeValidation = LayerMask.GetMask("Default", "Rocks", "Constructions", "Machines");
}
