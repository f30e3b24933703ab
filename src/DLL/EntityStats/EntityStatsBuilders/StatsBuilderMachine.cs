/*
 * Builds a machine's stats: Health that dies at 0, and an external temperature that drags internal
 * temperature toward it. Radial damage is proxied into Health with ExplosiveArmor as the default
 * offset. It also adds a Radiation pool.
 */
using UnityEngine;
using uLink;

[CreateAssetMenu(menuName = "Stat Builders/Basic Machine")]
public class StatsBuilderMachine : EntityStatsBuilderObject 
{
	/// <summary>
	/// Returned by the derivative lambda whatever its input, so it acts as a fixed pull rate toward
	/// external temperature.
	/// </summary>
	public float BodyTemperatureChaseSpeed = 0.2f;
	public float ExplosiveArmor = 150;
	public float Health = 3000;

	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(Health, 0)
			.MaxValue(Health)
			.MinValue(0)
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Die)
				.SetHighPriority()
				.SetupMaxValue(0))
			);

		// Kept within -459.67..3600. The Equalibrium derivative moves InternalTemperature toward
		// this value, compounding.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ExternalTemperature,
			new StandardEntityFluidEffect(0, 0)
			.VelocityStat()
			.MaxValue(3600)
			.MinValue(-459.67f)
				.AddFluidDerivative(
					new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.InternalTemperature, EEntityEffectFluidModifierType.Equalibrium, x => BodyTemperatureChaseSpeed).SetCompounding()
				)
			);

		// Internal temperature starts at 18 and has the same bounds as the external value.
		entity.AddFluidEffect(
			EEntityFluidEffectType.InternalTemperature,
			new StandardEntityFluidEffect(18, 0)
			.MaxValue(3600)
			.MinValue(-459.67f)
			);

		entity.AddFluidEffect(
			EEntityFluidEffectType.RadialDamageProxy,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
				.SetImpactDefaultOffset(ExplosiveArmor)
			);

		// Radiation is kept in 0..100, starting at 0 with -1.5 as the second argument.
		entity.AddFluidEffect(EEntityFluidEffectType.Radiation, new StandardEntityFluidEffect(0, -1.5f).MaxValue(100).MinValue(0));
	}
}//StatsBuilderMachine
