/*
 * Registers a renewable resource node's stats: damage is proxied into Health, radial damage is
 * proxied into Damage, and a MineHealth pool raises Die and Mined events.
 */
using UnityEngine;
using uLink;

public class EntityStatsBuilderRenewableResourceNode : EntityStatsBuilder
{
	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(EEntityFluidEffectType.Damage, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true));
		
		// Radial damage goes through the Damage proxy instead of straight to Health, so it follows
		// whatever Damage is routed to.
		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, new EntityFluidEffectProxy(EEntityFluidEffectType.Damage, true));
		
		FluidEventTriggerDefinition triggerDe = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die).SetupMaxValue(0);

		FluidEventTriggerDefinition triggerHarvested = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Mined).SetTriggerOnChange();

		// MineHealth starts full at 1000, clamped to 0..1000; Die fires at 0 and Mined fires on
		// each change.
		entity.AddFluidEffect(
			EEntityFluidEffectType.MineHealth,
			new StandardEntityFluidEffect(1000, 0.5f)
				.MaxValue(1000)
				.MinValue(0)
				.AddEventTrigger(triggerDe)
				.AddEventTrigger(triggerHarvested));
	}
}//EntityStatsBuilderRenewableResourceNode
