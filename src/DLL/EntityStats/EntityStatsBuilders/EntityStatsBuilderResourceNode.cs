/*
 * Sets up a mineable node with two separate pools: Health, starting at 500 with a cap of 10000,
 * and a mined pool keyed by MinedEffect and sized by MineHealth. Either pool reaching 0 raises a
 * high-priority Die event, and the mined pool also raises Mined on every change. Damage and radial
 * damage are proxied into Health, not into the mined pool.
 */
using UnityEngine;
using uLink;

public class EntityStatsBuilderResourceNode : EntityStatsBuilder
{
	/// <summary>
	/// Start and cap of the mined pool; with the default of 400 the node dies once 400 points have
	/// been mined off.
	/// </summary>
	public float MineHealth = 400;

	/// <summary>
	/// Slot the mined pool is registered under, so another mining effect type can be used instead
	/// of MineHealth.
	/// </summary>
	public EEntityFluidEffectType MinedEffect = EEntityFluidEffectType.MineHealth;
	
	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(EEntityFluidEffectType.Damage, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true));

		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, new EntityFluidEffectProxy(EEntityFluidEffectType.Damage, true));
		
		FluidEventTriggerDefinition triggerHarvested = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Mined).SetTriggerOnChange();
		FluidEventTriggerDefinition triggerDied = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die).SetHighPriority().SetupMaxValue(0);
		// Built as its own instance even though it matches triggerDied, so each pool gets a
		// separate trigger definition object.
		FluidEventTriggerDefinition triggerMinedDied = new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die).SetHighPriority().SetupMaxValue(0);

		entity.AddFluidEffect(
			EEntityFluidEffectType.Health,
			new StandardEntityFluidEffect(500, 0).MaxValue(10000).MinValue(0)
				.AddEventTrigger(triggerDied));

		entity.AddFluidEffect(
			MinedEffect,
			new StandardEntityFluidEffect(MineHealth, 0).MaxValue(MineHealth).MinValue(0)
				.AddEventTrigger(triggerMinedDied)
				.AddEventTrigger(triggerHarvested));
	}
}//EntityStatsBuilderResourceNode
