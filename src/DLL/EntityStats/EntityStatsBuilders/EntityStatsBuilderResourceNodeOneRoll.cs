/*
 * Builds a resource node that mining and damage share through one Health pool sized by MineHealth,
 * which refills to full after going untouched. Mining, and optionally radial damage, are proxied
 * into Health with Armor as the default impact offset. Any change to Health raises Damaged and
 * sets ResetTimer to the ResetTimer field. When the ResetTimer pool reaches 0, it sets Health back
 * to MineHealth.
 */
using UnityEngine;
using uLink;

public class EntityStatsBuilderResourceNodeOneRoll : EntityStatsBuilder
{
	public float Armor;
	
	public float MineHealth = 400;

	public float ResetTimer = 10;

	public bool TakesRadialDamage = true;

	public EEntityFluidEffectType MinedEffect = EEntityFluidEffectType.MineHealth;
	
	public override void Build(EntityStats entity)
	{
		// When false, no RadialDamageProxy is registered, so radial damage has no route into
		// Health.
		if (TakesRadialDamage)
		{
			entity.AddFluidEffect(
				EEntityFluidEffectType.RadialDamageProxy, 
				new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).SetImpactDefaultOffset(Armor));
		}

		// Mining feeds Health directly rather than a separate mined pool, so mining and damage
		// deplete the same value.
		entity.AddFluidEffect(
			MinedEffect, 
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).SetImpactDefaultOffset(Armor));

		FluidEventTriggerDefinition killedTrigger = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die).SetHighPriority().SetupMaxValue(0);

		// Health starts full at MineHealth. Example with MineHealth 400: a hit to 350 raises
		// Damaged and sets the timer to ResetTimer; a drop to 0 raises the high-priority Die
		// event.
		entity.AddFluidEffect(
			EEntityFluidEffectType.Health, 
			new StandardEntityFluidEffect(MineHealth, 0)
				.MaxValue(MineHealth).MinValue(0)
				.AddEventTrigger(killedTrigger)
				.AddEventTrigger(
					new FluidEventTriggerDefinition()
						.SetTriggerOnChange()
						.SetupStartEvent(
							EEntityEventType.ApplyEntityEffect,
							new EntityEffectFluid(EEntityFluidEffectType.ResetTimer, EEntityEffectFluidModifierType.SetValuePure, ResetTimer))
						.SetupStartEvent(EEntityEventType.Damaged)
					)
				.AddEventTrigger(
					new FluidEventTriggerDefinition()
						.SetupMinValue(MineHealth)
						.SetupStartEvent(EEntityEventType.Damaged)
					)
		);

		// Starts at 0 with a cap of 500, so ResetTimer values above 500 fall outside this pool's
		// range. When the timer is at 0 it sets Health to MineHealth, restoring a node that was
		// hit but not finished off.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ResetTimer,
			new StandardEntityFluidEffect(0, -1).MaxValue(500).MinValue(0)
				.AddEventTrigger(
					new EventTriggerGroup()
						.Add(new FluidEventTriggerDefinition()
							.SetupMaxValue(0)
							.SetupStartEvent(
								EEntityEventType.ApplyEntityEffect,
								new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.SetValuePure, MineHealth)
							)
						)
				)
			);
	}
}//EntityStatsBuilderResourceNodeOneRoll
