/*
 * Supplies the same Wet binary effect with Continuous Dampness as the ocean wetness zone, but the
 * dampness value comes from Strength, which the inspector limits to 0.05–100.
 */
using UnityEngine;

public class OilEffectorZone : MonoBehaviour, IEffectZoneBuilder
{
    [Range(0.05f, 100)]
    public float Strength = 0.1f;

    public IEntityEffect GetEffect()
    {
        return new EntityEffectAddBinaryEffect(
            EEntityBinaryEffectType.Wet,
            new SymptomaticEntityBinaryEffect(string.Empty, string.Empty)
                .AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, Strength, 0, false, true, true, float.MinValue, float.MaxValue))
        );
    }
}
