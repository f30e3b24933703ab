/// <summary>
/// Gives a bush health that fires Die at zero and Damaged on any change. Health is fed through two
/// proxies: radial damage with RadialDamageMultipler as an impact multiplier, and the MinedEffect
/// type offset by Armor. A reset timer sets health back to MineHealth when it reaches zero.
/// </summary>
public class EntityStatsBuilderMedusaBush : EntityStatsBuilder
{
	/// <summary>
	/// The effect type that the Armor-offset proxy is registered under, so changing it in the
	/// inspector moves that proxy to another type.
	/// </summary>
	public EEntityFluidEffectType MinedEffect = EEntityFluidEffectType.MineHealth;

	public float Armor;
	public float MineHealth = 400;
	public float RadialDamageMultipler = -0.5f;

	public override void Build(EntityStats entity)
	{
		EntityFluidEffectProxy proxy = new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true);
		proxy.AddImpactMultiplier(entity, RadialDamageMultipler);
		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, proxy);
		entity.AddFluidEffect(MinedEffect, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).
															   SetImpactDefaultOffset(Armor));

		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(MineHealth, 0.01f)
				.MaxValue(MineHealth)
				.MinValue(0)
				.AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die, null).SetHighPriority().SetupMaxValue(0))
				.AddEventTrigger(new FluidEventTriggerDefinition().SetTriggerOnChange().SetupStartEvent(EEntityEventType.Damaged, null))

			);

		entity.AddFluidEffect(EEntityFluidEffectType.ResetTimer, new StandardEntityFluidEffect(0f, -1f).MaxValue(500).MinValue(0).
				AddEventTrigger(new EventTriggerGroup().Add(
									new FluidEventTriggerDefinition().SetupMaxValue(0).
									SetupStartEvent(EEntityEventType.ApplyEntityEffect,
													new EntityEffectFluid(EEntityFluidEffectType.Health,
																		  EEntityEffectFluidModifierType.SetValuePure, MineHealth)))
							   )
				);

	}
}
