/*
 * Builds one fixed table that maps each of eleven biome presets to a BiomeConfiguration, and hands
 * out its entries. The static constructor fills the table with fluent chains. Each chain holds one
 * or more EntityEffectSet curves of EntityEffectFluid values, each point keyed by a number from 0
 * to 1, then a chain of EnvironmentEffectsFrame visual settings, then daytime and nighttime
 * ambient sound paths. GetAllConfigurations and GetConfiguration are the only readers, and both
 * return the same shared objects, so every caller sees one table. The runtime finishes the static
 * constructor on first access to the class, before either method can read the table.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no instance data; all state is the static table. To add a biome, add one block to the
/// initializer in the static constructor. A preset left out causes no error here: GetConfiguration
/// returns null for it, and it is absent from GetAllConfigurations. Most entries pass one
/// AddAdditiveAestheticEffector call and then AppendToLastAdditiveAestheticEffector calls.
/// Irradiated instead calls AddAdditiveAestheticEffector three times, each with a frame built with
/// EnvironmentEffectsFrame.ClearType.None.
/// </summary>
public class BiomeConfigurationBuilder
{
	/// <summary>
	/// Shared table of presets to configurations, assigned once in the static constructor. Readonly
	/// stops the field from being reassigned, but it does not stop changes to the dictionary's
	/// contents or to the configurations it holds. The table is built with an EBiomePresetComparer,
	/// which the dictionary uses for key hashing and equality in place of the default comparer. Two
	/// presets therefore count as the same key only when that comparer says so.
	/// </summary>
	private static readonly Dictionary<EBiomePreset, BiomeConfiguration> EffectsLookup;

	/// <summary>
	/// Runs once, before the first use of any static member or the creation of the first instance,
	/// and fills EffectsLookup. If anything in the initializer throws, the type fails to
	/// initialize, and every later access to the class throws TypeInitializationException. One
	/// example is a repeated preset key, which makes Dictionary.Add throw ArgumentException. A bad
	/// entry therefore breaks all biome lookups, not just its own. Entries with identical
	/// arguments, such as Wasteland and SaltFlats, still get separate objects, so editing one
	/// entry's chain leaves the others unchanged.
	/// </summary>
	static BiomeConfigurationBuilder()
	{
		// The collection initializer calls Add once per block, in the listed order, for eleven
		// distinct presets. In each effect set, the second argument of AddEffect rises from 0 to
		// 1. HotDesert's temperature, for example, is 0 at 0, 12 at 0.25, 50 at 0.5, 12 at 0.75
		// and 0 at 1. Arctic adds a second set of negative Traction ImpactMultiplier values.
		// Irradiated, Wasteland and SaltFlats add a Radiation set with one value at both 0 and 1:
		// 1.6 for Irradiated, 10 for the others. Every visual chain starts and ends with
		// SetSkyBrightnessOverride(0f). In Color32, byte.MaxValue is 255, a fully opaque alpha.
		EffectsLookup = new Dictionary<EBiomePreset, BiomeConfiguration>(new EBiomePresetComparer())
		{
			{
				EBiomePreset.StartingCoast,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.2).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 25f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.7f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.2f).SetCloudBrightness(2f).SetDaySunMeshBrightness(12f)
						.SetCloudColorDay(Color.white)
						.SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.57f)
						.SetAtmosphereMieMultiplier(3.9f)
						.SetAtmosphereRayleighMultiplier(2.75f)
						.SetDaySunLightIntensity(1.2f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.Arctic,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0.2).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 1)).AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, -0.1f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, -0.1f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, -0.2f, 0f), 0.4).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, -0.2f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Traction, EEntityEffectFluidModifierType.ImpactMultiplier, -0.1f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.2f).SetAtmosphereFogginess(0f).SetAtmosphereHaziness(0.21f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0.17f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.47f)
						.SetDayAmbientColor(new Color32((byte)105, (byte)168, byte.MaxValue, byte.MaxValue))
						.SetDaySunlightColor(new Color32((byte)218, (byte)229, byte.MaxValue, byte.MaxValue))
						.SetAtmosphereMieMultiplier(3f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.3f)
						.SetExposureMultiplier(0.91f)
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeSnowDay01")
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeSnowDay02")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeSnowNight01")
			},
			{
				EBiomePreset.Forest,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -10f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -10f, 0f), 0.2).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -10f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.2f).SetAtmosphereFogginess(0f).SetAtmosphereHaziness(0.21f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0.17f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.47f)
						.SetDayAmbientColor(new Color32((byte)105, (byte)168, byte.MaxValue, byte.MaxValue))
						.SetDaySunlightColor(new Color32((byte)218, (byte)229, byte.MaxValue, byte.MaxValue))
						.SetAtmosphereMieMultiplier(3f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.3f)
						.SetExposureMultiplier(0.91f)
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeForestDay01")
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeForestDay02")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeForestNight01")
			},
			{
				EBiomePreset.ExtremeArctic,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0.2).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeSnowDay01")
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeSnowDay02")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeSnowNight01")
			},
			{
				EBiomePreset.Irradiated,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.2).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 25f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 1.6f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 1.6f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None).SetSkyBrightnessOverride(0f), 0).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None).SetSkyBrightnessOverride(1f), 0.5).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None).SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.HotDesert,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 50f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.7f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.2f).SetCloudBrightness(2f).SetDaySunMeshBrightness(12f)
						.SetCloudColorDay(Color.white)
						.SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.57f)
						.SetAtmosphereMieMultiplier(0.8f)
						.SetAtmosphereRayleighMultiplier(4.8f)
						.SetDaySunLightIntensity(1.6f)
						.SetExposureMultiplier(1f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetAtmosphereScatteringColor(new Color32((byte)120, (byte)177, (byte)218, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.ExtremeDesert,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 40f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.5f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.3f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.7f)
						.SetAtmosphereMieMultiplier(3.99f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.6f)
						.SetDaySunMeshBrightness(6f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.YellowForest,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 40f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.5f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.3f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.7f)
						.SetAtmosphereMieMultiplier(3.99f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.6f)
						.SetDaySunMeshBrightness(6f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeForestDay01")
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeForestDay02")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeForestNight01")
			},
			{
				EBiomePreset.Wasteland,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 40f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 10f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 10f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.5f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.3f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.7f)
						.SetAtmosphereMieMultiplier(3.99f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.6f)
						.SetDaySunMeshBrightness(6f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.SaltFlats,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 40f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 10f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.Continuous, 10f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.5f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.3f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.7f)
						.SetAtmosphereMieMultiplier(3.99f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.6f)
						.SetDaySunMeshBrightness(6f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomeDunesDay01")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomeDunesNight01")
			},
			{
				EBiomePreset.Savannah,
				new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -20f, 0f), 0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.25).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 40f, 0f), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 12f, 0f), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f), 1)).AddAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetAtmosphereBrightness(1.5f).SetAtmosphereFogginess(0.05f).SetAtmosphereHaziness(0.3f).SetCloudBrightness(2f).SetCloudColorDay(Color.white).SetCloudDensity(0f)
						.SetCloudGlow(1f)
						.SetCloudShadowStrength(0f)
						.SetAtmosphereContrast(1.7f)
						.SetAtmosphereMieMultiplier(3.99f)
						.SetAtmosphereRayleighMultiplier(4.43f)
						.SetDaySunLightIntensity(1.6f)
						.SetDaySunMeshBrightness(6f)
						.SetExposureMultiplier(0.98f)
						.SetDayAmbientColor(new Color32((byte)135, (byte)98, (byte)77, byte.MaxValue))
						.SetDaySunlightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
						.SetFogDensity(0f)
						.SetSkyBrightnessOverride(0f), 0).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.25).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.3).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(1.1f), 0.5).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0.8f), 0.75).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 0.8).AppendToLastAdditiveAestheticEffector(new EnvironmentEffectsFrame().SetSkyBrightnessOverride(0f), 1)
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomePlainsDay01")
					.AddDaytimeAmbientSound("AmbientNoise/AmbientBiomePlainsDay02")
					.AddNighttimeAmbientSound("AmbientNoise/AmbientBiomePlainsNight01")
			}
		};
	}

	/// <summary>
	/// Empty public constructor; it sets nothing, and the type has no instance fields. Creating an
	/// instance triggers the static constructor if it has not run yet. The first static call does
	/// the same, so callers gain nothing by constructing one before calling GetConfiguration or
	/// GetAllConfigurations.
	/// </summary>
	public BiomeConfigurationBuilder()
	{
	}

	/// <summary>
	/// Returns the whole table, so callers can enumerate every preset with its configuration, for
	/// example to walk all eleven biomes. No copy is made, and the return type is the mutable
	/// Dictionary. A caller's Add, Remove or indexer assignment therefore changes what
	/// GetConfiguration returns for everyone afterward. Such a change lasts for the rest of the
	/// type's lifetime, because the static constructor does not run again.
	/// </summary>
	public static Dictionary<EBiomePreset, BiomeConfiguration> GetAllConfigurations()
	{
		// Returns the same dictionary instance on every call, so a change made through one
		// returned reference shows through all the others. Enumeration order follows Dictionary's
		// internal layout, which is not guaranteed to match the order of the entries in the
		// initializer.
		return EffectsLookup;
	}

	/// <summary>
	/// Looks up one preset's configuration. The result is the shared instance stored in the table,
	/// not a fresh build. If a caller mutates it, that biome changes for every later caller. A
	/// preset missing from the table, meaning any enum value not among the eleven keys, gives null
	/// rather than an exception, so callers must test the result before using it.
	/// </summary>
	public static BiomeConfiguration GetConfiguration(EBiomePreset preset)
	{
		// TryGetValue uses the EBiomePresetComparer given to the dictionary, so whether a preset
		// matches depends on that comparer's equality and hash for the enum value. It does not
		// throw for a missing key. That is what lets the method fall through to null instead of
		// raising KeyNotFoundException, as the indexer alone would.
		if (EffectsLookup.TryGetValue(preset, out var value))
		{
			// Reached only when the key is present, so this indexer cannot throw
			// KeyNotFoundException; it yields the same entry TryGetValue placed in value. For
			// example, GetConfiguration(EBiomePreset.Arctic) returns the configuration that holds
			// both the temperature set and the Traction set.
			return EffectsLookup[preset];
		}
		// Miss path for presets with no entry. Returning null keeps this method from throwing. A
		// caller that uses the result without a null check gets a NullReferenceException later, at
		// the point of use, away from the lookup that caused it.
		return null;
	}
}
