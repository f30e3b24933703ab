/*
 * Supplies an effect zone with a Pace fluid effect that uses the ImpactMultiplier modifier and
 * value -0.75.
 */
using UnityEngine;

public class OceanSlownessEffectorZone : MonoBehaviour, IEffectZoneBuilder
{
    public IEntityEffect GetEffect()
    {
        return new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -0.75f, 0, false, true, true, float.MinValue, float.MaxValue);
    }
}
