/*
 * Supplies an effect zone with a Continuous Oxygen fluid effect of value -0.15.
 */
using UnityEngine;

public class OceanOxygenEffectorZone : MonoBehaviour, IEffectZoneBuilder
{
    public IEntityEffect GetEffect()
    {
        return new EntityEffectFluid(EEntityFluidEffectType.Oxygen, EEntityEffectFluidModifierType.Continuous, -0.15f, 0, false, true, true, float.MinValue, float.MaxValue);
    }
}
