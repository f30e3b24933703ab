/*
 * Supplies EffectZone with a fluid effect built from the inspector fields for the target stat,
 * modifier, value and sign filters.
 */
using Assets.Scripts.Utility;

using UnityEngine;
using uLink;

public class EffectZoneBuilderFluidEffect : HurtMonoBehavior, IEffectZoneBuilder
{
	public EEntityEffectFluidModifierType ModifierType;
	public bool Compounding;
	public float EqualibriumCoeficient;

	public EEntityFluidEffectType FluidEffectType = EEntityFluidEffectType.ExternalTemperature;
	public bool ApplyNegative = true;
	public bool ApplyPositive = true;
	public float Value = 1;

	public IEntityEffect GetEffect()
	{
		// The constructor takes ApplyPositive before ApplyNegative, the reverse of the field
		// declaration order.
		return new EntityEffectFluid(FluidEffectType, ModifierType, Value, EqualibriumCoeficient, Compounding, ApplyPositive, ApplyNegative);
	}
}
