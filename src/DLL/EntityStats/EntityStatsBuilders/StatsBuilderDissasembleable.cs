/*
 * Adds a disassembly counter and a reset timer to any entity built from this asset. Disassembling
 * fires on each change of the counter and Disassembled fires at 0. A change while the counter is
 * full sets ResetTimer to DisassemblyResetTimer, and when the timer reaches 0 the counter is
 * restored to DisassemblyCost.
 */
using UnityEngine;
using uLink;

/// <summary>
/// CreateAssetMenu lets the builder be created as a ScriptableObject asset from Unity's Assets &gt;
/// Create menu.
/// </summary>
[CreateAssetMenu(menuName = "Stat Builders/Dissasembleable")]
public class StatsBuilderDissasembleable : EntityStatsBuilderObject
{
	/// <summary>
	/// Start and cap of MachineDisassembly; with 5, the counter must be lowered five times by one
	/// to raise Disassembled.
	/// </summary>
	public int DisassemblyCost = 5;
	/// <summary>
	/// Written into ResetTimer when disassembly begins, and also the cap of that timer.
	/// </summary>
	public float DisassemblyResetTimer = 10;
	
	public override void Build(EntityStats entity)
	{
		entity.AddFluidEffect(EEntityFluidEffectType.MachineDisassembly, new StandardEntityFluidEffect(DisassemblyCost, 0).MaxValue(DisassemblyCost).MinValue(0)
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

		// When the timer is at 0, MachineDisassembly is set back to DisassemblyCost, so abandoned
		// progress is discarded.
		entity.AddFluidEffect(
			EEntityFluidEffectType.ResetTimer,
			new StandardEntityFluidEffect(0, -1).MaxValue(DisassemblyResetTimer).MinValue(0)
				.AddEventTrigger(
					new EventTriggerGroup()
						.Add(new FluidEventTriggerDefinition()
							.SetupMaxValue(0)
							.SetupStartEvent(
								EEntityEventType.ApplyEntityEffect,
								new EntityEffectFluid(EEntityFluidEffectType.MachineDisassembly, EEntityEffectFluidModifierType.SetValuePure, DisassemblyCost)
							)
						)
				)
			);
	}
}//StatsBuilderDissasembleable
