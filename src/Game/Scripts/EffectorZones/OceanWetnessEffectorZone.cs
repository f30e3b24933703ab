/*
 * Supplies an effect zone with the Wet binary effect, which carries a Continuous Dampness fluid
 * effect of 0.1; both of its strings are left empty.
 */
using UnityEngine;

public class OceanWetnessEffectorZone : MonoBehaviour, IEffectZoneBuilder
{
    public IEntityEffect GetEffect()
    {
        return new EntityEffectAddBinaryEffect(
            EEntityBinaryEffectType.Wet,
            new SymptomaticEntityBinaryEffect(string.Empty, string.Empty)
                .AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, 0.1f, 0, false, true, true, float.MinValue, float.MaxValue))
        );
    }
}
