/*
 * Gives a door a Health pool that dies at 0, and routes radial damage into Health with
 * ExplosiveArmor as the default impact offset. Other damage types get no proxy here.
 */
using UnityEngine;
using uLink;

[CreateAssetMenu(menuName = "Stat Builders/Door")]
public class StatsBuilderDoor : EntityStatsBuilderObject
{
	public float Health = 300;
	/// <summary>
	/// Passed to SetImpactDefaultOffset on the radial damage proxy only.
	/// </summary>
	public float ExplosiveArmor = 150;

	public override void Build(EntityStats entity)
	{
		var health = new StandardEntityFluidEffect(Health, 0)
			.MaxValue(Health)
			.MinValue(0)
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Die)
				.SetHighPriority()
				.SetupMaxValue(0));

		entity.AddFluidEffect(EEntityFluidEffectType.Health, health);

		// Proxies radial damage directly into Health, not through a Damage stat.
		var radDamageProxy = new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
			.SetImpactDefaultOffset(ExplosiveArmor);

		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, radDamageProxy);
	}
}//StatsBuilderDoor
