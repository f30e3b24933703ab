/*
 * Builds a shack whose Health can be reduced by radial damage and by a mined effect. Each has its
 * own default impact offset, and Health raises the high-priority Die at 0.
 */
using UnityEngine;
using uLink;

[CreateAssetMenu(menuName = "Stat Builders/Shack")]
public class StatsBuilderShack : EntityStatsBuilderObject
{
	/// <summary>
	/// Default impact offset applied to the mined effect's proxy.
	/// </summary>
	public float Armor;
	
	public float Health = 3000;
	/// <summary>
	/// Default impact offset for radial damage; a separate value from Armor.
	/// </summary>
	public float ExplosiveArmor = 100;

	public EEntityFluidEffectType MinedEffect = EEntityFluidEffectType.MineHealth;

	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(
			EEntityFluidEffectType.RadialDamageProxy, 
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
			.SetImpactDefaultOffset(ExplosiveArmor));

		// MinedEffect is proxied into Health, so mining the shack uses up the same pool as
		// explosions.
		entity.AddFluidEffect(
			MinedEffect, 
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
			.SetImpactDefaultOffset(Armor));

		entity.AddFluidEffect(
			EEntityFluidEffectType.Health, 
			new StandardEntityFluidEffect(Health, 0)
					.MaxValue(Health)
					.MinValue(0)
					.AddEventTrigger(new FluidEventTriggerDefinition()
						.SetupStartEvent(EEntityEventType.Die)
						.SetHighPriority()
						.SetupMaxValue(0)));
	}
}//StatsBuilderShack
