/*
 * Builds the stats for a vehicle wreck: a disassembly counter, an external temperature that pulls
 * internal temperature toward it, and a one-point Health pool. Hot external temperature drives
 * fire. At 160 or more a Burning effect is applied, with repeating damage while it lasts.
 * Separately, ambient burning levels are set by temperature bands.
 */
using UnityEngine;
using uLink;

public class EntityStatsBuilderVehicleCorpse : EntityStatsBuilder
{
	public int DisassemblyCost = 5;
	public float DisassemblyResetTimer = 10;
	
	public override void Build(EntityStats entity)
	{
		// Disassembled fires at 0. Unlike the vehicle, no ResetTimer is registered here, so
		// nothing in this builder refills the counter.
		entity.AddFluidEffect(EEntityFluidEffectType.VehicleDissasembly, new StandardEntityFluidEffect(DisassemblyCost, 0).MaxValue(DisassemblyCost).MinValue(0)
			.AddEventTrigger(new FluidEventTriggerDefinition()
				.SetupStartEvent(EEntityEventType.Disassembled)
				.SetHighPriority()
				.SetupMaxValue(0))
			);

		// Range -459.67..3600. The derivative drives InternalTemperature toward this value with a
		// constant 0.2 coefficient. At 160 or more, Burning is added and Damage of -5 with Burning
		// as the source repeats every 5 until BinaryEffectRemoved.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ExternalTemperature,
			new StandardEntityFluidEffect(0, 0)
			.VelocityStat()
			.MaxValue(3600)
			.MinValue(-459.67f)
				.AddFluidDerivative(
					new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.InternalTemperature, EEntityEffectFluidModifierType.Equalibrium, x => 0.2f).SetCompounding()
				).AddEventTrigger(
					new FluidEventTriggerDefinition()
							.SetupStartEvent(EEntityEventType.ApplyEntityEffect, new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Burning, new SymptomaticEntityBinaryEffect("StatBarsBurning", "EntityStats/BinaryEffects/Buring").SetDescriptionKey("EntityStats/BinaryEffects/Descriptions/Burning")))
							.SetupStartEvent(EEntityEventType.BinaryEffectAdded)
							.SetupRepeatEvent(EEntityEventType.ApplyEntityEffect, new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, -5).OverrideSourceData(EntityEffectSourceData.Burning))
							.SetupEndEvent(EEntityEventType.BinaryEffectRemoved)
							.SetRetriggerTime(5)
							.SetupMirrorEndEvent()
							.SetupMinValue(160))
				.AddEventTrigger(
					new EventTriggerGroup()
							.Add(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.SetAmbientEffectLevel, new SetAmbientEffectLevelData(EAmbientEffect.Burning, 1)).SetupMinValue(130))
							.Add(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.SetAmbientEffectLevel, new SetAmbientEffectLevelData(EAmbientEffect.Burning, 0.25f)).SetupMinValue(40))
							.Add(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.SetAmbientEffectLevel, new SetAmbientEffectLevelData(EAmbientEffect.Burning, 0)))
				)
		);

		entity.AddFluidEffect(
			EEntityFluidEffectType.InternalTemperature,
			new StandardEntityFluidEffect(18, 0)
			.MaxValue(3600)
			.MinValue(-459.67f)
			);

		// Health of 1, clamped to 0..1, with 0.2 as the second argument.
		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(1, 0.2f).MaxValue(1).MinValue(0));
	}
}//EntityStatsBuilderVehicleCorpse
