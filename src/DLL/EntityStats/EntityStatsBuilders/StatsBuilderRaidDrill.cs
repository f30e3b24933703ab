/*
 * Links a raid drill's RPM to its structure damage, and its friction heat to external temperature.
 * RPM feeds StructureDamage through a curve in Configuration. FrictionHeat is passed unchanged
 * into ExternalTemperature.
 */
using UnityEngine;
using uLink;

[CreateAssetMenu(menuName = "Stat Builders/Raid Drill")]
public class StatsBuilderRaidDrill : EntityStatsBuilderObject
{
	/// <summary>
	/// Read in Build and inside the derivative lambdas with no null check, so it must be assigned
	/// on the asset.
	/// </summary>
	public RaidDrillConfiguration Configuration;

	public override void Build(EntityStats entity)
	{
		// Damage is DamageRange.x plus DamageOutput sampled at x / RPMRange.y, times
		// DamageRange.y. Example: range (10, 50), RPM cap 1000, x = 500 and a curve value of 0.5
		// give 10 + 0.5 × 50 = 35.
		entity.AddFluidEffect(
			EEntityFluidEffectType.RPM, new StandardEntityFluidEffect(0, 0).MinValue(0).MaxValue(Configuration.RPMRange.y)
				.AddFluidDerivative(
					new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.StructureDamage, EEntityEffectFluidModifierType.Continuous, x => Configuration.DamageRange.x + Configuration.DamageOutput.Evaluate(x/Configuration.RPMRange.y) * Configuration.DamageRange.y)
						.SetCompounding())
			);

		// Starts at DamageRange.x and is clamped to DamageRange.x..DamageRange.y.
		entity.AddFluidEffect(EEntityFluidEffectType.StructureDamage, new StandardEntityFluidEffect(Configuration.DamageRange.x, 0).VelocityStat().MinValue(Configuration.DamageRange.x).MaxValue(Configuration.DamageRange.y));

		entity.AddFluidEffect(EEntityFluidEffectType.FrictionHeat, new StandardEntityFluidEffect(0, 0).VelocityStat().MinValue(0)
			.AddFluidDerivative(
				new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, x => x).SetCompounding())
			);
	}
}//StatsBuilderRaidDrill
