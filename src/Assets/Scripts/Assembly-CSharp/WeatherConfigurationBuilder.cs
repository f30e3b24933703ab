/*
 * Holds a fixed table that maps each weather preset to a BiomeConfiguration. Each configuration
 * has two parts. The first is entity effect sets: EntityEffectFluid values listed against
 * ascending keys, with a weather layer mask and raycast settings. The second is override aesthetic
 * EnvironmentEffectsFrames, each placed at a key. GetConfiguration is the only way in, and it
 * hands out the stored object. The table is built once, when the type is first used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeatherConfigurationBuilder
{
	/// <summary>
	/// Keys are compared through EWeatherPresetComparer. Rain holds Dampness at 0 up to key 0.8,
	/// steps it to 0.05 at 0.81 and reaches 0.1 at 1.5, with the raycast pointed up; its frames are
	/// built from ClearType.None at keys 0 and 0.5. Sandstorm has two sets: ExternalTemperature
	/// rising from 0 through 5 at 0.75 to 10 at 1.0, and a LocalWind-typed Wind set going from 0 at
	/// 0.1 through 60 at 0.5 to 80 at 1.0. Blizzard has one LocalWind-typed set with
	/// ExternalTemperature going from 0 at 0.1 through -10 at 0.5 to -15 at 1.0. Sandstorm and
	/// Blizzard frames use ClearType.Clear, with their last frame at 0.95.
	/// </summary>
	private static readonly Dictionary<EWeatherPreset, BiomeConfiguration> EffectsLookup = new Dictionary<EWeatherPreset, BiomeConfiguration>(new EWeatherPresetComparer())
	{
		{
			EWeatherPreset.Rain,
			new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, 0f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, 0f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.8).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, 0.05f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.81).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Dampness, EEntityEffectFluidModifierType.Continuous, 0.1f, 0f, false, true, true, float.MinValue, float.MaxValue), 1.5).SetRaycastDir(Vector3.up).SetLayerMask(LayerMaskManager.Weather))
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None), 0.0)
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None).SetAtmosphereFogginess(1f).SetAtmosphereHaziness(0.03f).SetCloudSharpness(1.2f)
					.SetCloudDensity(2f)
					.SetCloudBrightness(0.75f)
					.SetCloudGlow(0.5f)
					.SetCloudShadowStrength(0.3f)
					.SetFogDistance(20f)
					.SetFogDensity(0.1f)
					.SetDaySunLightIntensity(0.2f)
					.SetDaySunMeshBrightness(0f), 0.5)
		},
		{
			EWeatherPreset.Sandstorm,
			new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.0).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 5f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.75).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 10f, 0f, false, true, true, float.MinValue, float.MaxValue), 1.0)).AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Wind, EEntityEffectFluidModifierType.Continuous, 0f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.10000000149011612).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Wind, EEntityEffectFluidModifierType.Continuous, 60f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Wind, EEntityEffectFluidModifierType.Continuous, 80f, 0f, false, true, true, float.MinValue, float.MaxValue), 1.0)
				.SetLayerMask(LayerMaskManager.Weather)
				.SetType(EClimateEffectorEffectType.LocalWind)
				.SetRaycastOffset(Vector3.up))
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear), 0.5)
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear).SetAtmosphereHaziness(0.5f).SetAtmosphereFogginess(0.5f).SetDayAmbientColor(new Color32(236, 185, 89, 180))
					.SetNightMoonLightIntensity(0f)
					.SetDaySunLightIntensity(1f)
					.SetDaySunMeshBrightness(1f)
					.SetCloudDensity(1f)
					.SetCloudShadowStrength(1f)
					.SetCloudColorDay(new Color32(159, 158, 146, byte.MaxValue))
					.SetCloudColorNight(new Color32(37, 26, 14, byte.MaxValue))
					.SetNightMoonLightIntensity(0.05f)
					.SetDaySunLightIntensity(0.3f), 0.5)
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear).SetFogDensity(0.02f).SetFogDistance(3f)
					.SetFogHeight(100f)
					.SetFogHeightScale(200f)
					.SetFogColor(new Color32(213, 182, 108, 119))
					.SetAtmosphereHaziness(1f)
					.SetAtmosphereFogginess(1f)
					.SetDayAmbientColor(new Color32(236, 185, 89, 180))
					.SetDaySunMeshBrightness(0f)
					.SetCloudDensity(1f)
					.SetCloudShadowStrength(0.2f)
					.SetCloudColorDay(new Color32(159, 158, 146, byte.MaxValue))
					.SetCloudColorNight(new Color32(37, 26, 14, byte.MaxValue))
					.SetNightMoonLightIntensity(0.01f)
					.SetDaySunLightIntensity(0.1f), 0.949999988079071)
		},
		{
			EWeatherPreset.Blizzard,
			new BiomeConfiguration().AddEffectSet(new EntityEffectSet().AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, 0f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.10000000149011612).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -10f, 0f, false, true, true, float.MinValue, float.MaxValue), 0.5).AddEffect(new EntityEffectFluid(EEntityFluidEffectType.ExternalTemperature, EEntityEffectFluidModifierType.Continuous, -15f, 0f, false, true, true, float.MinValue, float.MaxValue), 1.0)
				.SetLayerMask(LayerMaskManager.Weather)
				.SetType(EClimateEffectorEffectType.LocalWind)
				.SetRaycastOffset(Vector3.up))
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear), 0.0)
				.AddOverrideAestheticEffector(new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear).SetAtmosphereHaziness(1f).SetAtmosphereFogginess(1f).SetDayAmbientColor(new Color32(200, 220, 230, 180))
					.SetDaySunMeshBrightness(0f)
					.SetCloudDensity(1f)
					.SetCloudShadowStrength(0.2f)
					.SetCloudColorDay(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue))
					.SetCloudColorNight(new Color32(14, 26, 37, byte.MaxValue))
					.SetNightMoonLightIntensity(0.01f)
					.SetDaySunLightIntensity(0.6f)
					.SetAtmosphereContrast(0.5f)
					.SetLightCloudColoring(0.1f), 0.949999988079071)
		}
	};

	/// <summary>
	/// Returns the same stored configuration object on every call for a given preset, so any change
	/// a caller makes to it is seen by all later callers.
	/// </summary>
	public static BiomeConfiguration GetConfiguration(EWeatherPreset preset)
	{
		if (!EffectsLookup.ContainsKey(preset))
		{
			// Only Rain, Sandstorm and Blizzard have entries; any other preset value raises this
			// exception instead of returning null.
			throw new Exception($"Preset not specified for weather {preset}!");
		}
		return EffectsLookup[preset];
	}
}
