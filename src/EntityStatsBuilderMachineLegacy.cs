/// <summary>
/// Gives a machine health that fires Die at zero, external and internal temperature linked by an
/// equilibrium derivative, armored radial damage, and radiation. When Dissasembleable is set, a
/// disassembly counter and a reset timer are also added. The counter fires Disassembled at zero and
/// Disassembling on change, and a change can set the timer to DisassemblyResetTimer. The timer
/// reaching zero sets the counter back to DisassemblyCost.
/// </summary>
public class EntityStatsBuilderMachineLegacy : EntityStatsBuilder
{
	public bool Dissasembleable;

	public float BodyTemperatureChaseSpeed = 0.2f;
	public int DisassemblyCost = 5;
	public float DisassemblyResetTimer = 10f;
	public float ExplosiveArmor = 100;
	public float Health = 3000;

	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(Health, 0f)
																		.MaxValue(Health)
																		.MinValue(0)
																		.AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die, null).SetHighPriority().SetupMaxValue(0))
							 );

		// The derivative drives InternalTemperature by equilibrium. Its lambda reads
		// BodyTemperatureChaseSpeed each time it is called, so later changes to that field take
		// effect.
		entity.AddFluidEffect(EEntityFluidEffectType.ExternalTemperature, new StandardEntityFluidEffect(0f, 0f)
																						 .VelocityStat().MaxValue(3600).MinValue(-459.67f)
																						 .AddFluidDerivative(new FluidDerivativeTriggerDefinition(EEntityFluidEffectType.InternalTemperature,
																																				  EEntityEffectFluidModifierType.Equalibrium,
																																				  (x) => BodyTemperatureChaseSpeed))
							 );

		entity.AddFluidEffect(EEntityFluidEffectType.InternalTemperature, new StandardEntityFluidEffect(18f, 0f).MaxValue(3600).MinValue(-459.67f));

		// ExplosiveArmor becomes the proxy's default impact offset, applied to radial damage
		// before it reaches Health.
		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).SetImpactDefaultOffset(ExplosiveArmor));

		entity.AddFluidEffect(EEntityFluidEffectType.Radiation, new StandardEntityFluidEffect(0f, -1.5f).MaxValue(100f).MinValue(0f));

		if (Dissasembleable)
		{
			entity.AddFluidEffect(EEntityFluidEffectType.MachineDisassembly, new StandardEntityFluidEffect(DisassemblyCost, 0f).MaxValue(DisassemblyCost).MinValue(0).
								 AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Disassembled, null).SetHighPriority().SetupMaxValue(0)).
								 AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Disassembling, null).SetTriggerOnChange()).
								 AddEventTrigger(new FluidEventTriggerDefinition().SetTriggerOnChange().SetupStartEvent(EEntityEventType.ApplyEntityEffect,
											  new EntityEffectFluid(EEntityFluidEffectType.ResetTimer, EEntityEffectFluidModifierType.SetValuePure, DisassemblyResetTimer)).
											   SetupMinValue(DisassemblyCost - float.Epsilon)));

			// When this timer reaches zero, its trigger sets MachineDisassembly back to
			// DisassemblyCost, which undoes partial disassembly.
			entity.AddFluidEffect(EEntityFluidEffectType.ResetTimer, new StandardEntityFluidEffect(0f, -1).MaxValue(DisassemblyResetTimer).MinValue(0).
								  AddEventTrigger(new EventTriggerGroup().Add(
									  new FluidEventTriggerDefinition().SetupMaxValue(0)
												   .SetupStartEvent(EEntityEventType.ApplyEntityEffect, new EntityEffectFluid(EEntityFluidEffectType.MachineDisassembly,
																	EEntityEffectFluidModifierType.SetValuePure, DisassemblyCost)))));
		}
	}
}
