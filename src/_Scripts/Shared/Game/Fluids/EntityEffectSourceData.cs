/*
 * Describes where an entity effect came from: an optional world location with a normal and
 * velocity, the hitbox hit, an optional source GameObject, a description key and a value. The
 * static instances are ready-made sources for damage that has no location or attacker, such as
 * falling, starvation or burning. In the shown code, death and damage handling read Velocity,
 * Value and Hitbox, and the killer or disassembler is found through EntitySource.
 */
using UnityEngine;

/// <summary>
/// The members are public mutable fields, and the static instances are shared, so writing to a
/// field of one of them changes it for every later user of that instance.
/// </summary>
public class EntityEffectSourceData
{
    /// <summary>
    /// Sets only HasLocation, so SourceDescriptionKey and EntitySource stay null, the vectors are
    /// zero and Hitbox is the enum's default value.
    /// </summary>
    public static readonly EntityEffectSourceData None =
        new EntityEffectSourceData { HasLocation = false };
    /// <summary>
    /// Each preset below uses the same pattern: no location, no hitbox, an upward normal and zero
    /// velocity, and only the description key differs.
    /// </summary>
    public static readonly EntityEffectSourceData FallDamage =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Fall Damage" };
    public static readonly EntityEffectSourceData StatRelated =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Damage Over Time" };
    public static readonly EntityEffectSourceData RadPoison =
       new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Radiation Poisoning" };
    public static readonly EntityEffectSourceData Starvation =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Starvation" };
    public static readonly EntityEffectSourceData Hypothermia =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Hypothermia" };
    public static readonly EntityEffectSourceData Hyperthermia =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Hyperthermia" };
    public static readonly EntityEffectSourceData Asphyxiation =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Asphyxiation" };
    public static readonly EntityEffectSourceData Poison =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Poison" };
    public static readonly EntityEffectSourceData Burning =
        new EntityEffectSourceData { HasLocation = false, Hitbox = EHitboxItem.None, Normal = Vector3.up, Velocity = Vector3.zero, SourceDescriptionKey = "EntityStats/Sources/Burning" };

    public string SourceDescriptionKey;
    /// <summary>
    /// Holds the object that caused the effect, or null. The shown managers look up an IStorable,
    /// EntityStats or PlayerStatManager on this object or its parents.
    /// </summary>
    public GameObject EntitySource;
    /// <summary>
    /// When false, Location has no meaning; none of the presets sets Location.
    /// </summary>
    public bool HasLocation;
    public Vector3 Location;
    public Vector3 Normal;
    public Vector3 Velocity;
    public EEntityFluidEffectType LastEffectSource;
    public EHitboxItem Hitbox;
    /// <summary>
    /// Read as the damage amount when a server-side Damaged event is turned into a damage effect
    /// for the player's owner.
    /// </summary>
    public float Value;
}
