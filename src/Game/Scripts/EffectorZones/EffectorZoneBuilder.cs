/*
 * Builds a fluid entity effect for an effect zone from the inspector-set fluid type, modifier type
 * and value.
 */
using UnityEngine;

public class EffectorZoneBuilder : MonoBehaviour, IEffectZoneBuilder
{
    public EEntityFluidEffectType Effect;
    public EEntityEffectFluidModifierType Type;
    public float Value = 0.1f;

    public IEntityEffect GetEffect()
    {
        return new EntityEffectFluid(Effect, Type, Value, 0, false, true, true, float.MinValue, float.MaxValue);
    }
}
