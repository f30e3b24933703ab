using UnityEngine;

/// <summary>
/// Item state for melee weapons
/// </summary>
public class MeleeWeaponEquippedState : ItemBaseEquippedState
{
    /// <summary>
    /// time till swing
    /// </summary>
    public float TimeTillUse;
}
