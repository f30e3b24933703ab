/// <summary>
/// Gives an animal its stats from inspector parameters. Health fires Die at zero, and a chain of
/// damage proxies routes hits into health. Energy, pace, nutrition, temperature, oxygen, bravery,
/// intimidation and prestige are also added. Awake must run before Build so that warnings about
/// missing parameters can name this object.
/// </summary>
public class EntityStatsBuilderAnimalNode : EntityStatsBuilder
{
	public InitialParametersBuilder InitialParametersBuilder;

	public float HeadshotMultiplier = 2f;

	void Awake()
	{
		InitialParametersBuilder.Parent = this;
	}

	public override void Build(EntityStats entity)
	{
		// The health parameter is rolled once and used both as the start value and as the cap, so
		// each animal's maximum varies within the random range.
		float initialHealthLevel = InitialParametersBuilder.Get("Health");

		entity.AddFluidEffect(EEntityFluidEffectType.Health, new StandardEntityFluidEffect(initialHealthLevel, 0.2f)
				.MaxValue(initialHealthLevel)
				.MinValue(0)
				.AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.Die, null).SetHighPriority().SetupMaxValue(0)));
		// PlayerToCreatureDamage forwards to Health and raises Damaged. Body, head and heart hits
		// feed into it, and stomach hits reach it through DamageProxyBody, so all four raise
		// Damaged. Radial damage goes straight to Health and skips that event.
		entity.AddFluidEffect(EEntityFluidEffectType.PlayerToCreatureDamage, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true).RaiseEventOnImpact(EEntityEventType.Damaged));
		entity.AddFluidEffect(EEntityFluidEffectType.DamageProxyBody, new EntityFluidEffectProxy(EEntityFluidEffectType.PlayerToCreatureDamage, true));
		entity.AddFluidEffect(EEntityFluidEffectType.RadialDamageProxy, new EntityFluidEffectProxy(EEntityFluidEffectType.Health, true));

		EntityFluidEffectProxy effect = new EntityFluidEffectProxy(EEntityFluidEffectType.PlayerToCreatureDamage, true);
		// Head hits get HeadshotMultiplier as an impact multiplier and heart hits get a fixed 2,
		// both on their way into PlayerToCreatureDamage.
		effect.AddImpactMultiplier(entity, HeadshotMultiplier);
		entity.AddFluidEffectHitboxBound(EEntityFluidEffectType.DamageProxyHead, effect, EHitboxItem.Head, EEntityFluidEffectType.PlayerToCreatureDamage);

		EntityFluidEffectProxy e1 = new EntityFluidEffectProxy(EEntityFluidEffectType.PlayerToCreatureDamage, true);
		e1.AddImpactMultiplier(entity, 2f);
		entity.AddFluidEffectHitboxBound(EEntityFluidEffectType.DamageProxyHeart, e1, EHitboxItem.Heart, EEntityFluidEffectType.PlayerToCreatureDamage);
		entity.AddFluidEffectHitboxBound(EEntityFluidEffectType.DamageHitboxProxyStomach, new EntityFluidEffectProxy(EEntityFluidEffectType.DamageProxyBody, true), EHitboxItem.Stomach, EEntityFluidEffectType.PlayerToCreatureDamage);


		entity.AddFluidEffect(EEntityFluidEffectType.Energy, new StandardEntityFluidEffect(InitialParametersBuilder.Get("Energy"), -1f).MinValue(0));

		entity.AddFluidEffect(EEntityFluidEffectType.Speed, new StandardEntityFluidEffect(0f, 0f).MinValue(0));
		float currentPace = InitialParametersBuilder.Get("Pace");
		entity.AddFluidEffect(EEntityFluidEffectType.Pace, new StandardEntityFluidEffect(0f, currentPace).MinVelocity(0).MaxVelocity(20).VelocityStat());

		entity.AddFluidEffect(EEntityFluidEffectType.Nutrition, new StandardEntityFluidEffect(80, -0.03f).MinValue(0).MaxValue(100));

		entity.AddFluidEffect(EEntityFluidEffectType.ExternalTemperature, new StandardEntityFluidEffect(0f, 0f).VelocityStat().MaxValue(100).MinValue(-100)); //Exterior temperature

		// When oxygen reaches zero, the trigger adds an Asphyxiating effect whose contained fluid
		// effect changes Health by -2 continuously, with inPPS off.
		entity.AddFluidEffect(EEntityFluidEffectType.Oxygen, new StandardEntityFluidEffect(1, 0.1f).MaxValue(1).MinValue(0)
				.AddEventTrigger(new FluidEventTriggerDefinition().SetupStartEvent(EEntityEventType.ApplyEntityEffect,
									 new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Asphyxiating,
																	 new SymptomaticEntityBinaryEffect(string.Empty, string.Empty).AddEffect(
																		new EntityEffectFluid(EEntityFluidEffectType.Health, EEntityEffectFluidModifierType.Continuous, -2, inPPS: false))))
								 .SetupMirrorEndEvent().SetupMaxValue(0))
			);

		// Each of these three parameters is rolled separately from its own range, so two animals
		// built from one prefab can differ.
		entity.AddFluidEffect(EEntityFluidEffectType.Bravery, new StandardEntityFluidEffect(InitialParametersBuilder.Get("Bravery"), 0f).MinValue(0));
		entity.AddFluidEffect(EEntityFluidEffectType.Intimidation, new StandardEntityFluidEffect(InitialParametersBuilder.Get("Intimidation"), 0f).VelocityStat().MinVelocity(0));
		entity.AddFluidEffect(EEntityFluidEffectType.Prestige, new StandardEntityFluidEffect(InitialParametersBuilder.Get("Prestige"), 0f).MinValue(0));
	}
}
