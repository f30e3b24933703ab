/*
 * Supplies an effect zone with a fluid effect built from the inspector-set type, modifier and
 * Strength; it differs from the other zone builders only in passing true as the fifth flag.
 */
using UnityEngine;

public class SimpleAdditiveEffectorZone : MonoBehaviour, IEffectZoneBuilder
{
    public EEntityFluidEffectType Type;
    public EEntityEffectFluidModifierType ModifierType;
    public float Strength = 0.1f;

    public IEntityEffect GetEffect()
    {
        return new EntityEffectFluid(Type, ModifierType, Strength, 0, true, true, true, float.MinValue, float.MaxValue);
    }
}
