/*
 * Builds a sleeper whose Health regenerates to full after staying unhurt for HealthResetTimer. Any
 * change to Health raises Damaged and sets ResetTimer. When ResetTimer reaches 0 it sets Health
 * back to Health. Damage and radial damage proxy straight into Health.
 */
using UnityEngine;
using uLink;

public class StatsBuilderSleeper : EntityStatsBuilder
{
	public float Health = 500;
	public float HealthResetTimer = 60;

	public override void Build(EntityStats entity)
	{
		// No MaxValue or MinValue is set here. Example: 500 hit to 420 raises Damaged and sets the
		// timer to 60; reaching 0 raises Die.
		entity.AddFluidEffect(
			EEntityFluidEffectType.Health, 
			new StandardEntityFluidEffect(Health, 0)
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Die)
				.SetHighPriority()
				.SetupMaxValue(0))
			.AddEventTrigger(
				new FluidEventTriggerDefinition()
					.SetTriggerOnChange()
					.SetupStartEvent(
						EEntityEventType.ApplyEntityEffect,
						new EntityEffectFluid(EEntityFluidEffectType.ResetTimer, EEntityEffectFluidModifierType.SetValuePure, HealthResetTimer))
					.SetupStartEvent(EEntityEventType.Damaged)
				)
			.AddEventTrigger(
				new FluidEventTriggerDefinition()
					.SetupMinValue(Health)
					.SetupStartEvent(EEntityEventType.Damaged)
				)
		);

		entity.AddFluidEffect(
			EEntityFluidEffectType.Damage,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
			);

		entity.AddFluidEffect(
			EEntityFluidEffectType.RadialDamageProxy,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
			);

		// Capped at HealthResetTimer. At 0 it restores Health, so a sleeper at 420 returns to 500
		// once the timer runs down without further hits.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ResetTimer,
			new StandardEntityFluidEffect(0, -1).MaxValue(HealthResetTimer).MinValue(0)
				.AddEventTrigger(
					new FluidEventTriggerDefinition()
							.SetupMaxValue(0)
							.SetupStartEvent(
								EEntityEventType.ApplyEntityEffect,
								new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.SetValuePure, Health)
							)
					)
			);
	}
}//StatsBuilderSleeper
