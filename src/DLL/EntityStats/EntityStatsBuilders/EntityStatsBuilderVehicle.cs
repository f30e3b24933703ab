/*
 * Builds a vehicle's stat set: a Health pool with death and low-health triggers, a disassembly
 * counter paired with a reset timer, damage and repair proxies that raise events, and velocity
 * stats for engine, weight and handling. The disassembly pool and ResetTimer work together:
 * changes to a full counter set the timer, and the timer restores the counter to DisassemblyCost
 * once it reaches 0. Dampness scales Traction impacts through a derivative. StorageCapacity is
 * added only when an IStorable sits on the same GameObject.
 */
using UnityEngine;
using uLink;

public class EntityStatsBuilderVehicle : EntityStatsBuilder
{
	/// <summary>
	/// Used as both the starting value and the cap of the Health pool, and a quarter of it is the
	/// Unhealthy threshold.
	/// </summary>
	public float Health = 3000;
	public float HealthVelocity = 50;
	
	public float BodyTemperatureChaseSpeed = 0.2f;
	public float InitialWeight = 0.5e3f;

	/// <summary>
	/// Start and cap of the VehicleDissasembly counter; Disassembled fires when it reaches 0.
	/// </summary>
	public int DisassemblyCost = 5;
	/// <summary>
	/// Value written into ResetTimer when disassembly starts on a full counter; it is also that
	/// timer's cap.
	/// </summary>
	public float DisassemblyResetTimer = 10;

	public override void Build(EntityStats entity)
	{
		// Health starts full. With the default 3000, Unhealthy fires at or below 750 (3000 / 4)
		// and the high-priority Die fires at 0.
		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(Health, HealthVelocity)
			.MaxValue(Health)
			.MinValue(0)
			.VisibleRange(0, 99)
			.DangerRange(0, 20)
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Die)
				.SetHighPriority()
				.SetupMaxValue(0))
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Unhealthy)
				.SetupMaxValue(Health / 4f))
			);

		// Disassembling fires on every change, and Disassembled fires at 0. The trigger's lower
		// bound is DisassemblyCost less float.Epsilon, so it only admits a counter still at its
		// full value; that case sets ResetTimer to DisassemblyResetTimer.
		entity.AddFluidEffect(
			EEntityFluidEffectType.VehicleDissasembly, 
			new StandardEntityFluidEffect(DisassemblyCost, 0).MaxValue(DisassemblyCost).MinValue(0)
				.AddEventTrigger(new FluidEventTriggerDefinition()
					.SetupStartEvent(EEntityEventType.Disassembled)
					.SetHighPriority()
					.SetupMaxValue(0))
				.AddEventTrigger(new FluidEventTriggerDefinition()
					.SetupStartEvent(EEntityEventType.Disassembling)
					.SetTriggerOnChange())
				.AddEventTrigger(
					new FluidEventTriggerDefinition()
						.SetTriggerOnChange()
						.SetupStartEvent(
							EEntityEventType.ApplyEntityEffect,
							new EntityEffectFluid(EEntityFluidEffectType.ResetTimer, EEntityEffectFluidModifierType.SetValuePure, DisassemblyResetTimer))
						.SetupMinValue(DisassemblyCost - float.Epsilon))
			);

		// Starts at 0 and is capped at DisassemblyResetTimer. When it is at 0, the counter is
		// restored to DisassemblyCost, so partial disassembly is lost.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ResetTimer,
			new StandardEntityFluidEffect(0, -1).MaxValue(DisassemblyResetTimer).MinValue(0)
				.AddEventTrigger(
					new EventTriggerGroup()
						.Add(new FluidEventTriggerDefinition()
							.SetupMaxValue(0)
							.SetupStartEvent(
								EEntityEventType.ApplyEntityEffect,
								new EntityEffectFluid(EEntityFluidEffectType.VehicleDissasembly, EEntityEffectFluidModifierType.SetValuePure, DisassemblyCost)
							)
						)
				)
			);

		entity.AddFluidEffect(
			EEntityFluidEffectType.Damage,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true)
				.RaiseEventOnImpact(EEntityEventType.Damaged)
			);

		// Radial damage raises Explode and then passes through the Damage proxy, which in turn
		// raises Damaged and reaches Health.
		entity.AddFluidEffect(
			EEntityFluidEffectType.RadialDamageProxy,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Damage, true)
				.RaiseEventOnImpact(EEntityEventType.Explode)
			);

		entity.AddFluidEffect(
			EEntityFluidEffectType.CreatureToPlayerDamage,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Damage, true)
			);

		// Repair writes straight into Health and raises Repaired on impact.
		entity.AddFluidEffect(
			EEntityFluidEffectType.Repair,
			new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).RaiseEventOnImpact(EEntityEventType.Repaired)
			);
		// Dampness is kept in 0..1. Its derivative multiplies Traction impacts by Mathf.Lerp(0.7,
		// 1, x): an x of 0 gives 0.7, 0.5 gives 0.85, and 1 gives 1.
		entity.AddFluidEffect(
			EEntityFluidEffectType.Dampness, 
			new StandardEntityFluidEffect(0,-0.3f).
				AddFluidDerivative(
					new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, x => Mathf.Lerp(0.7f,1,x), -1).SetCompounding()).MinValue(0).MaxValue(1));
		
		entity.AddFluidEffect(EEntityFluidEffectType.EnginePower, new StandardEntityFluidEffect(0, 0).VelocityStat().MinValue(0));

		// 0.5e3f is 500, passed as Weight's second argument.
		entity.AddFluidEffect(EEntityFluidEffectType.Weight, new StandardEntityFluidEffect(0, InitialWeight).VelocityStat());

		entity.AddFluidEffect(EEntityFluidEffectType.VehicleArmor, new StandardEntityFluidEffect(0, 0).VelocityStat());
		
		entity.AddFluidEffect(EEntityFluidEffectType.TopSpeed, new StandardEntityFluidEffect(0, 0).VelocityStat());
		entity.AddFluidEffect(EEntityFluidEffectType.Traction, new StandardEntityFluidEffect(0, 0).VelocityStat());
		entity.AddFluidEffect(EEntityFluidEffectType.TurnSpeed, new StandardEntityFluidEffect(0, 0).VelocityStat());
		entity.AddFluidEffect(EEntityFluidEffectType.FuelConsumption, new StandardEntityFluidEffect(0.2f, 0).VelocityStat());
		entity.AddFluidEffect(EEntityFluidEffectType.OilStorage, new StandardEntityFluidEffect(0, 0).MaxValue(10).MinValue(0));

		entity.AddFluidEffect(EEntityFluidEffectType.Wind, new StandardEntityFluidEffect(0, -0.3f).MinValue(0).MaxValue(1));

		// Looks up IStorable on this builder's own GameObject; vehicles without one get no
		// StorageCapacity stat.
		var storable = base.GetComponent<Assets.Scripts.Core.IStorable>();
		if (storable != null)
		{
			var defCapacity = storable.GetDefaultCapacity();
			// Uses the storable's default capacity as both start values and as the minimum
			// velocity, with a maximum velocity of 500.
			entity.AddFluidEffect(EEntityFluidEffectType.StorageCapacity, new StandardEntityFluidEffect(defCapacity, defCapacity).VelocityStat().MaxVelocity(500).MinVelocity(defCapacity));
		}
	}
}//EntityStatsBuilderVehicle
