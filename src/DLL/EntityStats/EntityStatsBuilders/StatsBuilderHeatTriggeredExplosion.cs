/*
 * Adds an Explode trigger to an entity's existing InternalTemperature. It needs another builder to
 * have registered that effect first.
 */
using UnityEngine;
using uLink;

[CreateAssetMenu(menuName = "Stat Builders/Heat Triggered Explosive")]
public class StatsBuilderHeatTriggeredExplosion : EntityStatsBuilderObject
{
	public float ExplosionTemperature = 500;

	public override void Build(EntityStats entity)
	{
		// The as-cast also yields null when InternalTemperature exists but is not a
		// StandardEntityFluidEffect.
		var temp = entity.GetFluidEffect(EEntityFluidEffectType.InternalTemperature) as StandardEntityFluidEffect;
		if(temp == null)
		{
			Debug.LogError("This builder depends on the InternalTemperature effect!");
			return;
		}

		// Explode fires once internal temperature is at or above ExplosionTemperature, 500 by
		// default.
		temp.AddEventTrigger(
			new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Explode)
				.SetupMinValue(ExplosionTemperature));

	}
}//StatsBuilderHeatTriggeredExplosion
