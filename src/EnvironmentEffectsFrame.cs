/*
 * Holds one set of sky, cloud, fog and exposure settings as public fields, and lets frames be
 * combined with arithmetic, blended with each other and pushed onto a TOD_Sky, a
 * DeluxeEyeAdaptation and a SkyboxManager. Each instance keeps a dictionary, keyed by public field
 * name, that records which fields were written through the Set methods. ApplyOverride walks
 * reflected field data that every constructor stores in static arrays, so an overriding frame
 * changes only the fields it explicitly set. Clear loads one of three presets and wipes those
 * flags, and the cached Default, Unit and Empty frames expose the presets. The arithmetic helpers
 * change the receiving frame and return it for chaining, while LerpApply moves live rendering
 * state part of the way toward the frame on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the public fields below take part in write tracking and reflective overriding, because the
/// constructor reflects over public fields to build the name list.
/// </summary>
public class EnvironmentEffectsFrame : IResetable
{
    /// <summary>
    /// Selects the preset Clear writes: None loads tuned scene defaults, Clear zeroes everything,
    /// and Unit sets every value to one.
    /// </summary>
    public enum ClearType
    {
        None,
        Clear,
        Unit
    }

    /// <summary>
    /// Every public float and Color field here also has a matching Set method and a key in
    /// _writeHistory. A new field needs the same pair, or ApplyOverride will never see it as
    /// written.
    /// </summary>
    public float AtmosphereBrightness;
    public float AtmosphereContrast;
    public float AtmosphereFogginess;
    public float AtmosphereHaziness;
    public float AtmosphereMieMultiplier;
    public float AtmosphereRayleighMultiplier;
    public Color AtmosphereScatteringColor;
    public float CloudBrightness;
    public float CloudDensity;
    public float CloudGlow;
    public float CloudShadowStrength;
    public float CloudSharpness;
    public Color CloudColorDay;
    public Color CloudColorNight;
    public Color DayAmbientColor;
    public float DaySunLightIntensity;
    public float DaySunMeshBrightness;
    public Color DaySunlightColor;
    public Color FogColor;
    /// <summary>
    /// Private, so it is not among the reflected fields. It is copied by none of Copy, Lerp, Add or
    /// ApplyOverride, and only Clear changes it.
    /// </summary>
    bool FogColorInheritFromSkybox;

    /// <summary>
    /// With inheritance on, the getter returns the skybox fog colour unchanged. Otherwise it tints
    /// that colour component-wise by FogColor, so a FogColor of white passes it through and clear
    /// yields black with zero alpha. The setter writes FogColor without marking it in the write
    /// history.
    /// </summary>
    public Color FogColorAmbient
    {
        get => FogColorInheritFromSkybox ? Singleton<SkyboxManager>.Instance.GetFogColor() : (Singleton<SkyboxManager>.Instance.GetFogColor() * FogColor);
        set => FogColor = value;
    }

    public float FogDensity;
    public float FogDistance;
    public float FogHeight;
    public float FogHeightScale;
    public Color NightAmbientColor;
    public float NightSkyMultiplier;
    public float NightMoonLightIntensity;
    public float LightCloudColoring;
    public float ExposureMultiplier;
    public float SkyBrightnessOverride;

    /// <summary>
    /// Maps each public field name to whether a Set method wrote it since the last Clear.
    /// ApplyOverride blends only the fields flagged true.
    /// </summary>
    private Dictionary<string, bool> _writeHistory;
    /// <summary>
    /// Shared by all instances and overwritten by every constructor. The order matches _fieldInfos
    /// index for index.
    /// </summary>
    private static string[] _fieldNames;
    /// <summary>
    /// Static reflection data used by ApplyOverride. It is null until the first frame is
    /// constructed.
    /// </summary>
    private static System.Reflection.FieldInfo[] _fieldInfos;
    /// <summary>
    /// Backing stores for the lazily built preset frames. Each is created on first access and then
    /// reused.
    /// </summary>
    private static EnvironmentEffectsFrame _unit;
    private static EnvironmentEffectsFrame _default;
    private static EnvironmentEffectsFrame _empty;

    /// <summary>
    /// The arithmetic methods change a frame in place, so calling them on Default, Unit or Empty
    /// alters the one cached instance that every later caller gets.
    /// </summary>
    public static EnvironmentEffectsFrame Default => _default ??= new EnvironmentEffectsFrame(ClearType.None);

    /// <summary>
    /// Every value here is one, so Multiply(Unit) leaves a frame's values unchanged.
    /// </summary>
    public static EnvironmentEffectsFrame Unit => _unit ??= new EnvironmentEffectsFrame(ClearType.Unit);

    /// <summary>
    /// Every value here is zero, so Add(Empty) leaves a frame's values unchanged and Lerp from
    /// Empty fades up from nothing.
    /// </summary>
    public static EnvironmentEffectsFrame Empty => _empty ??= new EnvironmentEffectsFrame(ClearType.Clear);

    /// <summary>
    /// Chains to the preset constructor with ClearType.None, so a plain new frame starts from the
    /// scene defaults.
    /// </summary>
    public EnvironmentEffectsFrame() : this(ClearType.None)
    {
    }

    /// <summary>
    /// Builds a frame whose values come from the chosen preset and whose write flags all start
    /// false.
    /// </summary>
    public EnvironmentEffectsFrame(ClearType clearType)
    {
        // Runs while _writeHistory is still null, so Clear skips its flag loop and logs no warning
        // during construction.
        Clear(clearType);

        // GetFields with no arguments returns public fields only. The private flag, the private
        // statics and the FogColorAmbient property are therefore left out of the name list.
        _fieldInfos = GetType().GetFields();
        _fieldNames = new string[_fieldInfos.Length];
        // Built from the same reflected list, so every public field has a key. The Set methods and
        // Lerp index it directly and would throw for a name missing here.
        _writeHistory = new Dictionary<string, bool>();
        for (var i = 0; i < _fieldInfos.Length; i++)
        {
            _writeHistory.Add(_fieldInfos[i].Name, false);
            _fieldNames[i] = _fieldInfos[i].Name;
        }
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Resets every write flag to false, then overwrites the public fields and the inherit flag
    /// from the chosen preset. A ClearType value outside the three cases resets only the flags.
    /// </summary>
    public void Clear(ClearType clearType)
    {
        // Null only during the first call from the constructor. Later calls walk the shared static
        // name list.
        if (_writeHistory != null)
        {
            foreach (var s in _fieldNames)
            {
                // Warns once per field that was still flagged, so clearing a frame with three
                // explicitly set fields logs three warnings.
                if (_writeHistory[s])
                {
                    Debug.LogWarning("We just cleared a write history of an effector, make sure you meant to do this!");
                }

                // Assigning through the indexer keeps every key present, so the Set methods can
                // still index by name afterwards.
                _writeHistory[s] = false;
            }
        }

        if (clearType == ClearType.None)
        {
            // Color32 components are bytes converted to the 0..1 range, so 119 becomes about 0.467
            // and 216 about 0.847.
            AtmosphereScatteringColor = new Color32(119, 160, 216, 255);
            AtmosphereRayleighMultiplier = 3.99f;
            AtmosphereFogginess = 0.05f;
            AtmosphereHaziness = 0.3f;
            AtmosphereContrast = 1.7f;
            AtmosphereBrightness = 1.5f;
            AtmosphereMieMultiplier = 1.8f;
            DaySunLightIntensity = 1.6f;
            DaySunMeshBrightness = 6f;
            DayAmbientColor = new Color32(135, 98, 77, 255);
            DaySunlightColor = new Color32(255, 255, 255, 255);
            NightAmbientColor = new Color32(23, 28, 43, 255);
            NightSkyMultiplier = 0.03f;
            NightMoonLightIntensity = 0.1f;
            FogDistance = 90f;
            // FogColor only tints the skybox fog when FogColorInheritFromSkybox is false. This
            // preset sets it true, so the default fog follows the skybox colour alone.
            FogColor = new Color32(152, 184, 202, 255);
            FogColorInheritFromSkybox = true;
            FogDensity = 0.01f;
            // FogHeight is negative here. Clamp with a minimum of zero would move it to zero, so
            // clamp ranges need to allow it.
            FogHeight = -100;
            FogHeightScale = 75;
            CloudBrightness = 1;
            CloudDensity = 0f;
            CloudSharpness = 1f;
            CloudGlow = 1f;
            CloudShadowStrength = 0.2f;
            // This alpha is 225 rather than 255, about 0.88 after conversion, so the default day
            // cloud colour is slightly transparent.
            CloudColorDay = new Color32(190, 198, 221, 225);
            CloudColorNight = new Color32(37, 63, 126, 255);
            LightCloudColoring = 0.5f;
            ExposureMultiplier = 0.98f;
            SkyBrightnessOverride = 0.8f;
        }
        else if (clearType == ClearType.Clear)
        {
            // Color.clear already has zero alpha, so the next line leaves it as it is. Every value
            // in this branch becomes zero, making the frame an additive identity.
            AtmosphereScatteringColor = Color.clear;
            AtmosphereScatteringColor.a = 0;
            AtmosphereRayleighMultiplier = 0;
            AtmosphereFogginess = 0f;
            AtmosphereHaziness = 0f;
            AtmosphereContrast = 0f;
            AtmosphereBrightness = 0f;
            AtmosphereMieMultiplier = 0f;
            DaySunLightIntensity = 0f;
            DaySunMeshBrightness = 0f;
            DayAmbientColor = Color.clear;
            DaySunlightColor = Color.clear;
            NightAmbientColor = Color.clear;
            NightSkyMultiplier = 0f;
            NightMoonLightIntensity = 0f;
            FogColor = Color.clear;
            FogDistance = 0;
            FogDensity = 0f;
            FogHeightScale = 0;
            FogHeight = 0;
            FogColorInheritFromSkybox = false;
            CloudBrightness = 0;
            CloudDensity = 0f;
            CloudSharpness = 0f;
            CloudGlow = 0f;
            CloudShadowStrength = 0f;
            CloudColorDay = Color.clear;
            CloudColorNight = Color.clear;
            LightCloudColoring = 0;
            ExposureMultiplier = 0;
            SkyBrightnessOverride = 0f;
        }
        else if(clearType == ClearType.Unit)
        {
            // Every value in this branch becomes one, including colour alpha, making the frame a
            // multiplicative identity for Multiply(EnvironmentEffectsFrame).
            AtmosphereScatteringColor = Color.white;
            AtmosphereScatteringColor.a = 1;
            AtmosphereRayleighMultiplier = 1;
            AtmosphereFogginess = 1f;
            AtmosphereHaziness = 1f;
            AtmosphereContrast = 1f;
            AtmosphereBrightness = 1f;
            AtmosphereMieMultiplier = 1f;
            DaySunLightIntensity = 1;
            DaySunMeshBrightness = 1;
            DayAmbientColor = Color.white;
            DaySunlightColor = Color.white;
            NightAmbientColor = Color.white;
            NightSkyMultiplier = 1f;
            NightMoonLightIntensity = 1f;
            FogColor = Color.white;
            FogDistance = 1;
            FogDensity = 1f;
            FogHeightScale = 1;
            FogHeight = 1;
            FogColorInheritFromSkybox = true;
            CloudBrightness = 1;
            CloudDensity = 1f;
            CloudSharpness = 1f;
            CloudGlow = 1f;
            CloudShadowStrength = 1f;
            CloudColorDay = Color.white;
            CloudColorNight = Color.white;
            LightCloudColoring = 1;
            ExposureMultiplier = 1;
            SkyBrightnessOverride = 1f;
        }
    }


    /// <summary>
    /// Moves each live sky, fog and exposure setting the fraction amount of the way from its
    /// current value toward this frame. Mathf.Lerp and Color.Lerp clamp amount to 0..1. Calling it
    /// every frame with a small amount eases toward the target: from 1.0 toward 2.0 with amount
    /// 0.1, the value goes 1.1, then 1.19, then 1.271.
    /// </summary>
    public void LerpApply(TOD_Sky sky,DeluxeEyeAdaptation exposureControl, SkyboxManager manager, float amount)
    {
        // Each line reads the sky's current value as the lerp start, so the blend builds on
        // whatever earlier calls or other code left there.
        sky.Atmosphere.ScatteringColor = Color.Lerp(sky.Atmosphere.ScatteringColor, AtmosphereScatteringColor, amount);
        sky.Atmosphere.RayleighMultiplier = Mathf.Lerp(sky.Atmosphere.RayleighMultiplier, AtmosphereRayleighMultiplier, amount);
        sky.Atmosphere.Haziness = Mathf.Lerp(sky.Atmosphere.Haziness, AtmosphereHaziness, amount);
        sky.Atmosphere.Contrast = Mathf.Lerp(sky.Atmosphere.Contrast, AtmosphereContrast, amount);
        sky.Atmosphere.Brightness = Mathf.Lerp(sky.Atmosphere.Brightness, AtmosphereBrightness, amount);
        sky.Atmosphere.MieMultiplier = Mathf.Lerp(sky.Atmosphere.MieMultiplier, AtmosphereMieMultiplier, amount);
        sky.Atmosphere.Fogginess = Mathf.Lerp(sky.Atmosphere.Fogginess, AtmosphereFogginess, amount);

        sky.Day.AmbientColor = Color.Lerp(sky.Day.AmbientColor, DayAmbientColor, amount);
        sky.Sun.LightColor = Color.Lerp(sky.Sun.LightColor, DaySunlightColor, amount);
        sky.Sun.LightIntensity = Mathf.Lerp(sky.Sun.LightIntensity, DaySunLightIntensity, amount);
        sky.Sun.MeshBrightness = Mathf.Lerp(sky.Sun.MeshBrightness, DaySunMeshBrightness, amount);

        sky.Night.AmbientColor = Color.Lerp(sky.Night.AmbientColor, NightAmbientColor, amount);
        sky.Night.SkyMultiplier = Mathf.Lerp(sky.Night.SkyMultiplier, NightSkyMultiplier, amount);

        sky.Moon.LightIntensity = Mathf.Lerp(sky.Moon.LightIntensity, NightMoonLightIntensity, amount);

        // Fog goes through the manager with the raw target density, the derived fog colour and the
        // blend amount, instead of being lerped here. FogColorAmbient reads the SkyboxManager
        // singleton, not this manager parameter.
        manager.SetFog(FogDensity, FogColorAmbient, amount);

        sky.Clouds.Brightness = Mathf.Lerp(sky.Clouds.Brightness, CloudBrightness, amount);
        sky.Clouds.Sharpness = Mathf.Lerp(sky.Clouds.Sharpness, CloudSharpness, amount);
        sky.Clouds.Density = Mathf.Lerp(sky.Clouds.Density, CloudDensity, amount);
        sky.Clouds.Glow = Mathf.Lerp(sky.Clouds.Glow, CloudGlow, amount);
        sky.Clouds.ShadowStrength = Mathf.Lerp(sky.Clouds.ShadowStrength, CloudShadowStrength, amount);
        sky.Day.CloudColor = Color.Lerp(sky.Day.CloudColor, CloudColorDay, amount);
        sky.Night.CloudColor = Color.Lerp(sky.Night.CloudColor, CloudColorNight, amount);
        sky.Light.CloudColoring = Mathf.Lerp(sky.Light.CloudColoring, LightCloudColoring, amount);


        // Exposure values live on the eye adaptation component and its logic object, and are
        // blended the same way as the sky values.
        exposureControl.m_Logic.m_BrightnessMultiplier = Mathf.Lerp(exposureControl.m_Logic.m_BrightnessMultiplier, ExposureMultiplier, amount);
        exposureControl.m_SkyBrightness = Mathf.Lerp(exposureControl.m_SkyBrightness, SkyBrightnessOverride, amount);
    }

    /// <summary>
    /// Blends into baseEffector only the fields that overriderEffector marked through its Set
    /// methods, using weight as the lerp amount. Unflagged fields of the base stay as they are. For
    /// example, a base AtmosphereBrightness of 1.5 and a flagged override of 3.0 with weight 0.5
    /// give 2.25. The static _fieldInfos must already be filled, which any constructed argument
    /// guarantees.
    /// </summary>
    public static void ApplyOverride(EnvironmentEffectsFrame baseEffector, EnvironmentEffectsFrame overriderEffector, float weight)
    {
        // Apply our fields if they have been written to
        foreach (var f in _fieldInfos)
        {
            // The lookup is by reflected field name, so both frames' dictionaries must contain
            // that key.
            var write = overriderEffector._writeHistory[f.Name];
            // Only apply overrides if we overrode it
            if (write)
            {
                var typ = f.FieldType;
                // The branch is chosen by field type, because reflection returns boxed objects
                // that must be unboxed to the exact type before they can be lerped.
                if (typ == typeof(float))
                {
                    var baseFloat = (float)f.GetValue(baseEffector);
                    var overrideFloat = (float)f.GetValue(overriderEffector);
                    // Mathf.Lerp clamps weight, so weight 0 leaves the base value and weight 1 or
                    // more copies the override value exactly.
                    overrideFloat = Mathf.Lerp(baseFloat, overrideFloat, weight);
                    f.SetValue(baseEffector, overrideFloat);
                }
                else if (typ == typeof(Color))
                {
                    var baseColor = (Color)f.GetValue(baseEffector);
                    var overrideColor = (Color)f.GetValue(overriderEffector);
                    overrideColor = Color.Lerp(baseColor, overrideColor, weight);
                    f.SetValue(baseEffector, overrideColor);
                }
                else if (typ == typeof(bool))
                {
                    var unwritten = (bool)f.GetValue(overriderEffector);
                    f.SetValue(baseEffector, unwritten);
                }
                else
                    Debug.LogError($"Unsupported type {typ} in override");
            }
        }
    }

    /// <summary>
    /// Scales by f by dividing by its reciprocal. With f = 2 each value is divided by 0.5 and
    /// doubles. With f = 0 the reciprocal is positive infinity, so finite values become zero.
    /// </summary>
    public EnvironmentEffectsFrame Multiply(float f)
    {
        Divide(1f / f);
        return this;
    }


    /// <summary>
    /// Two frames are equal only when they are the same runtime type and every public field
    /// matches. Write flags are not compared.
    /// </summary>
    public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj))
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // Checks the exact type rather than assignability, so a subclass instance never equals a
        // base instance.
        if (obj.GetType() != GetType())
            return false;
        return Equals((EnvironmentEffectsFrame) obj);
    }

    /// <summary>
    /// float.Equals and Color.Equals compare exact values, so results that differ by rounding error
    /// are unequal. float.Equals treats NaN as equal to NaN.
    /// </summary>
    protected bool Equals(EnvironmentEffectsFrame other) {
        return AtmosphereBrightness.Equals(other.AtmosphereBrightness) && AtmosphereContrast.Equals(other.AtmosphereContrast) && AtmosphereFogginess.Equals(other.AtmosphereFogginess) && AtmosphereHaziness.Equals(other.AtmosphereHaziness) && AtmosphereMieMultiplier.Equals(other.AtmosphereMieMultiplier) && AtmosphereRayleighMultiplier.Equals(other.AtmosphereRayleighMultiplier) && AtmosphereScatteringColor.Equals(other.AtmosphereScatteringColor) && CloudBrightness.Equals(other.CloudBrightness) && CloudDensity.Equals(other.CloudDensity) && CloudGlow.Equals(other.CloudGlow) && CloudShadowStrength.Equals(other.CloudShadowStrength) && CloudSharpness.Equals(other.CloudSharpness) && CloudColorDay.Equals(other.CloudColorDay) && CloudColorNight.Equals(other.CloudColorNight) && DayAmbientColor.Equals(other.DayAmbientColor) && DaySunLightIntensity.Equals(other.DaySunLightIntensity) && DaySunMeshBrightness.Equals(other.DaySunMeshBrightness) && DaySunlightColor.Equals(other.DaySunlightColor) && FogColor.Equals(other.FogColor) && FogDensity.Equals(other.FogDensity) && FogDistance.Equals(other.FogDistance) && FogHeight.Equals(other.FogHeight) && FogHeightScale.Equals(other.FogHeightScale) && NightAmbientColor.Equals(other.NightAmbientColor) && NightSkyMultiplier.Equals(other.NightSkyMultiplier) && NightMoonLightIntensity.Equals(other.NightMoonLightIntensity) && LightCloudColoring.Equals(other.LightCloudColoring) && ExposureMultiplier.Equals(other.ExposureMultiplier) && SkyBrightnessOverride.Equals(other.SkyBrightnessOverride);
    }

    /// <summary>
    /// Returns true if any float field is NaN, for example after Divide(0) on a zero value. Colour
    /// fields are not inspected.
    /// </summary>
    public static bool IsNaN(EnvironmentEffectsFrame other)
    {
        return 
            float.IsNaN(other.AtmosphereBrightness) ||
            float.IsNaN(other.AtmosphereContrast) ||
            float.IsNaN(other.AtmosphereFogginess) ||
            float.IsNaN(other.AtmosphereHaziness) ||
            float.IsNaN(other.AtmosphereMieMultiplier) ||
            float.IsNaN(other.AtmosphereRayleighMultiplier) ||
            // skip color
            float.IsNaN(other.CloudBrightness) ||
            float.IsNaN(other.CloudDensity) ||
            float.IsNaN(other.CloudGlow) ||
            float.IsNaN(other.CloudShadowStrength) ||
            float.IsNaN(other.CloudSharpness) ||
            // skip color
            // skip color
            // skip color
            float.IsNaN(other.DaySunLightIntensity) ||
            float.IsNaN(other.DaySunMeshBrightness) ||
            // skip color
            // skip color
            // skip color
            float.IsNaN(other.FogDensity) ||
            float.IsNaN(other.FogDistance) ||
            float.IsNaN(other.FogHeight) ||
            float.IsNaN(other.FogHeightScale) ||
            // skip color
            float.IsNaN(other.NightSkyMultiplier) ||
            float.IsNaN(other.NightMoonLightIntensity) ||
            float.IsNaN(other.LightCloudColoring) ||
            float.IsNaN(other.ExposureMultiplier) ||
            float.IsNaN(other.SkyBrightnessOverride);
    }

    /// <summary>
    /// Clamps every float field of other to the range min..max in place and returns that same
    /// object. Colours are skipped. With min 0 and max 1, a FogDistance of 90 becomes 1 and a
    /// FogHeight of -100 becomes 0.
    /// </summary>
    public static EnvironmentEffectsFrame Clamp(EnvironmentEffectsFrame other, float min, float max)
    {
        other.AtmosphereBrightness = Mathf.Clamp(other.AtmosphereBrightness, min, max);
        other.AtmosphereContrast = Mathf.Clamp(other.AtmosphereContrast, min, max);
        other.AtmosphereFogginess = Mathf.Clamp(other.AtmosphereFogginess, min, max);
        other.AtmosphereHaziness = Mathf.Clamp(other.AtmosphereHaziness, min, max);
        other.AtmosphereMieMultiplier = Mathf.Clamp(other.AtmosphereMieMultiplier, min, max);
        other.AtmosphereRayleighMultiplier = Mathf.Clamp(other.AtmosphereRayleighMultiplier, min, max);
        // skip color
        other.CloudBrightness = Mathf.Clamp(other.CloudBrightness, min, max);
        other.CloudDensity = Mathf.Clamp(other.CloudDensity, min, max);
        other.CloudGlow = Mathf.Clamp(other.CloudGlow, min, max);
        other.CloudShadowStrength = Mathf.Clamp(other.CloudShadowStrength, min, max);
        other.CloudSharpness = Mathf.Clamp(other.CloudSharpness, min, max);
        // skip color
        // skip color
        // skip color
        other.DaySunLightIntensity = Mathf.Clamp(other.DaySunLightIntensity, min, max);
        other.DaySunMeshBrightness = Mathf.Clamp(other.DaySunMeshBrightness, min, max);
        // skip color
        // skip color
        // skip color
        other.FogDensity = Mathf.Clamp(other.FogDensity, min, max);
        other.FogDistance = Mathf.Clamp(other.FogDistance, min, max);
        // Clamping FogHeight with the same bounds as the 0..1-style values can lift the default of
        // -100 up to min.
        other.FogHeight = Mathf.Clamp(other.FogHeight, min, max);
        other.FogHeightScale = Mathf.Clamp(other.FogHeightScale, min, max);
        // skip color
        other.NightSkyMultiplier = Mathf.Clamp(other.NightSkyMultiplier, min, max);
        other.NightMoonLightIntensity = Mathf.Clamp(other.NightMoonLightIntensity, min, max);
        other.LightCloudColoring = Mathf.Clamp(other.LightCloudColoring, min, max);
        other.ExposureMultiplier = Mathf.Clamp(other.ExposureMultiplier, min, max);
        other.SkyBrightnessOverride = Mathf.Clamp(other.SkyBrightnessOverride, min, max);
        return other;
    }

    /// <summary>
    /// Combines the same fields that Equals compares, so equal frames hash equally. The unchecked
    /// block lets the repeated multiply by 397 wrap on overflow rather than throw.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            var hashCode = AtmosphereBrightness.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereContrast.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereFogginess.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereHaziness.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereMieMultiplier.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereRayleighMultiplier.GetHashCode();
            hashCode = (hashCode * 397) ^ AtmosphereScatteringColor.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudBrightness.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudDensity.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudGlow.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudShadowStrength.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudSharpness.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudColorDay.GetHashCode();
            hashCode = (hashCode * 397) ^ CloudColorNight.GetHashCode();
            hashCode = (hashCode * 397) ^ DayAmbientColor.GetHashCode();
            hashCode = (hashCode * 397) ^ DaySunLightIntensity.GetHashCode();
            hashCode = (hashCode * 397) ^ DaySunMeshBrightness.GetHashCode();
            hashCode = (hashCode * 397) ^ DaySunlightColor.GetHashCode();
            hashCode = (hashCode * 397) ^ FogColor.GetHashCode();
            hashCode = (hashCode * 397) ^ FogDensity.GetHashCode();
            hashCode = (hashCode * 397) ^ FogDistance.GetHashCode();
            hashCode = (hashCode * 397) ^ FogHeight.GetHashCode();
            hashCode = (hashCode * 397) ^ FogHeightScale.GetHashCode();
            hashCode = (hashCode * 397) ^ NightAmbientColor.GetHashCode();
            hashCode = (hashCode * 397) ^ NightSkyMultiplier.GetHashCode();
            hashCode = (hashCode * 397) ^ NightMoonLightIntensity.GetHashCode();
            hashCode = (hashCode * 397) ^ LightCloudColoring.GetHashCode();
            hashCode = (hashCode * 397) ^ ExposureMultiplier.GetHashCode();
            hashCode = (hashCode * 397) ^ SkyBrightnessOverride.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Adds other's values to this frame field by field in place and returns this for chaining.
    /// Write flags stay as they are and results are not clamped, so adding Default to itself
    /// doubles FogDistance to 180.
    /// </summary>
    public EnvironmentEffectsFrame Add(EnvironmentEffectsFrame other) {
        AtmosphereBrightness = AtmosphereBrightness + other.AtmosphereBrightness;
        AtmosphereContrast = AtmosphereContrast + other.AtmosphereContrast;
        AtmosphereFogginess = AtmosphereFogginess + other.AtmosphereFogginess;
        AtmosphereHaziness = AtmosphereHaziness + other.AtmosphereHaziness;
        AtmosphereMieMultiplier = AtmosphereMieMultiplier + other.AtmosphereMieMultiplier;
        AtmosphereRayleighMultiplier = AtmosphereRayleighMultiplier + other.AtmosphereRayleighMultiplier;
        // Unity's Color addition adds each component including alpha, so alphas can exceed one.
        AtmosphereScatteringColor = AtmosphereScatteringColor + other.AtmosphereScatteringColor;
        CloudBrightness = CloudBrightness + other.CloudBrightness;
        CloudDensity = CloudDensity + other.CloudDensity;
        CloudGlow = CloudGlow + other.CloudGlow;
        CloudShadowStrength = CloudShadowStrength + other.CloudShadowStrength;
        CloudSharpness = CloudSharpness + other.CloudSharpness;
        CloudColorDay = CloudColorDay + other.CloudColorDay;
        CloudColorNight = CloudColorNight + other.CloudColorNight;
        DayAmbientColor = DayAmbientColor + other.DayAmbientColor;
        DaySunLightIntensity = DaySunLightIntensity + other.DaySunLightIntensity;
        DaySunMeshBrightness = DaySunMeshBrightness + other.DaySunMeshBrightness;
        DaySunlightColor = DaySunlightColor + other.DaySunlightColor;
        FogColor = FogColor + other.FogColor;
        FogDensity = FogDensity + other.FogDensity;
        FogDistance = FogDistance + other.FogDistance;
        FogHeight = FogHeight + other.FogHeight;
        FogHeightScale = FogHeightScale + other.FogHeightScale;
        NightAmbientColor = NightAmbientColor + other.NightAmbientColor;
        NightSkyMultiplier = NightSkyMultiplier + other.NightSkyMultiplier;
        NightMoonLightIntensity = NightMoonLightIntensity + other.NightMoonLightIntensity;
        LightCloudColoring = LightCloudColoring + other.LightCloudColoring;
        ExposureMultiplier = ExposureMultiplier + other.ExposureMultiplier;
        SkyBrightnessOverride = SkyBrightnessOverride + other.SkyBrightnessOverride;
        return this;
    }

    /// <summary>
    /// Subtracts other's values from this frame in place and returns this. Colour components and
    /// floats can go negative. For example, Default minus Unit turns a FogHeight of -100 into -101.
    /// </summary>
    public EnvironmentEffectsFrame Subtract(EnvironmentEffectsFrame other) {
        AtmosphereBrightness = AtmosphereBrightness - other.AtmosphereBrightness;
        AtmosphereContrast = AtmosphereContrast - other.AtmosphereContrast;
        AtmosphereFogginess = AtmosphereFogginess - other.AtmosphereFogginess;
        AtmosphereHaziness = AtmosphereHaziness - other.AtmosphereHaziness;
        AtmosphereMieMultiplier = AtmosphereMieMultiplier - other.AtmosphereMieMultiplier;
        AtmosphereRayleighMultiplier = AtmosphereRayleighMultiplier - other.AtmosphereRayleighMultiplier;
        AtmosphereScatteringColor = AtmosphereScatteringColor - other.AtmosphereScatteringColor;
        CloudBrightness = CloudBrightness - other.CloudBrightness;
        CloudDensity = CloudDensity - other.CloudDensity;
        CloudGlow = CloudGlow - other.CloudGlow;
        CloudShadowStrength = CloudShadowStrength - other.CloudShadowStrength;
        CloudSharpness = CloudSharpness - other.CloudSharpness;
        CloudColorDay = CloudColorDay - other.CloudColorDay;
        CloudColorNight = CloudColorNight - other.CloudColorNight;
        DayAmbientColor = DayAmbientColor - other.DayAmbientColor;
        DaySunLightIntensity = DaySunLightIntensity - other.DaySunLightIntensity;
        DaySunMeshBrightness = DaySunMeshBrightness - other.DaySunMeshBrightness;
        DaySunlightColor = DaySunlightColor - other.DaySunlightColor;
        FogColor = FogColor - other.FogColor;
        FogDensity = FogDensity - other.FogDensity;
        FogDistance = FogDistance - other.FogDistance;
        FogHeight = FogHeight - other.FogHeight;
        FogHeightScale = FogHeightScale - other.FogHeightScale;
        NightAmbientColor = NightAmbientColor - other.NightAmbientColor;
        NightSkyMultiplier = NightSkyMultiplier - other.NightSkyMultiplier;
        NightMoonLightIntensity = NightMoonLightIntensity - other.NightMoonLightIntensity;
        LightCloudColoring = LightCloudColoring - other.LightCloudColoring;
        ExposureMultiplier = ExposureMultiplier - other.ExposureMultiplier;
        SkyBrightnessOverride = SkyBrightnessOverride - other.SkyBrightnessOverride;
        return this;
    }

    /// <summary>
    /// Makes this frame a copy of other, including other's write flags, and returns this. The
    /// existing flags are cleared without the warning Clear logs.
    /// </summary>
    public EnvironmentEffectsFrame Copy(EnvironmentEffectsFrame other)
    {
        // The dictionary is cleared and refilled rather than replaced, so this frame keeps its own
        // instance while taking other's keys and values.
        _writeHistory.Clear();
        foreach (var kvp in other._writeHistory)
        {
            _writeHistory.Add(kvp.Key, kvp.Value);
        }

        AtmosphereBrightness = other.AtmosphereBrightness;
        AtmosphereContrast = other.AtmosphereContrast;
        AtmosphereFogginess = other.AtmosphereFogginess;
        AtmosphereHaziness = other.AtmosphereHaziness;
        AtmosphereMieMultiplier = other.AtmosphereMieMultiplier;
        AtmosphereRayleighMultiplier = other.AtmosphereRayleighMultiplier;
        AtmosphereScatteringColor = other.AtmosphereScatteringColor;
        CloudBrightness = other.CloudBrightness;
        CloudDensity = other.CloudDensity;
        CloudGlow = other.CloudGlow;
        CloudShadowStrength = other.CloudShadowStrength;
        CloudSharpness = other.CloudSharpness;
        CloudColorDay = other.CloudColorDay;
        CloudColorNight = other.CloudColorNight;
        DayAmbientColor = other.DayAmbientColor;
        DaySunLightIntensity = other.DaySunLightIntensity;
        DaySunMeshBrightness = other.DaySunMeshBrightness;
        DaySunlightColor = other.DaySunlightColor;
        FogColor = other.FogColor;
        FogDensity = other.FogDensity;
        FogDistance = other.FogDistance;
        FogHeight = other.FogHeight;
        FogHeightScale = other.FogHeightScale;
        NightAmbientColor = other.NightAmbientColor;
        NightSkyMultiplier = other.NightSkyMultiplier;
        NightMoonLightIntensity = other.NightMoonLightIntensity;
        LightCloudColoring = other.LightCloudColoring;
        ExposureMultiplier = other.ExposureMultiplier;
        SkyBrightnessOverride = other.SkyBrightnessOverride;

        return this;
    }

    /// <summary>
    /// Divides every value by f in place and returns this. Colours divide each component including
    /// alpha. Division by zero gives infinities, or NaN for zero values, which IsNaN reports for
    /// floats.
    /// </summary>
    public EnvironmentEffectsFrame Divide(float f) {
        AtmosphereBrightness = AtmosphereBrightness / f;
        AtmosphereContrast = AtmosphereContrast / f;
        AtmosphereFogginess = AtmosphereFogginess / f;
        AtmosphereHaziness = AtmosphereHaziness / f;
        AtmosphereMieMultiplier = AtmosphereMieMultiplier / f;
        AtmosphereRayleighMultiplier = AtmosphereRayleighMultiplier / f;
        AtmosphereScatteringColor = AtmosphereScatteringColor / f;
        CloudBrightness = CloudBrightness / f;
        CloudDensity = CloudDensity / f;
        CloudGlow = CloudGlow / f;
        CloudShadowStrength = CloudShadowStrength / f;
        CloudSharpness = CloudSharpness / f;
        CloudColorDay = CloudColorDay / f;
        CloudColorNight = CloudColorNight / f;
        DayAmbientColor = DayAmbientColor / f;
        DaySunLightIntensity = DaySunLightIntensity / f;
        DaySunMeshBrightness = DaySunMeshBrightness / f;
        DaySunlightColor = DaySunlightColor / f;
        FogColor = FogColor / f;
        FogDensity = FogDensity / f;
        FogDistance = FogDistance / f;
        FogHeight = FogHeight / f;
        FogHeightScale = FogHeightScale / f;
        NightAmbientColor = NightAmbientColor / f;
        NightSkyMultiplier = NightSkyMultiplier / f;
        NightMoonLightIntensity = NightMoonLightIntensity / f;
        LightCloudColoring = LightCloudColoring / f;
        ExposureMultiplier = ExposureMultiplier / f;
        SkyBrightnessOverride = SkyBrightnessOverride / f;
        return this;
    }

    /// <summary>
    /// Multiplies this frame by other field by field in place and returns this. Multiplying by Unit
    /// changes nothing and multiplying by Empty zeroes everything.
    /// </summary>
    public EnvironmentEffectsFrame Multiply(EnvironmentEffectsFrame other) {
        AtmosphereBrightness = AtmosphereBrightness * other.AtmosphereBrightness;
        AtmosphereContrast = AtmosphereContrast * other.AtmosphereContrast;
        AtmosphereFogginess = AtmosphereFogginess * other.AtmosphereFogginess;
        AtmosphereHaziness = AtmosphereHaziness * other.AtmosphereHaziness;
        AtmosphereMieMultiplier = AtmosphereMieMultiplier * other.AtmosphereMieMultiplier;
        AtmosphereRayleighMultiplier = AtmosphereRayleighMultiplier * other.AtmosphereRayleighMultiplier;
        // Unity's Color multiplication here is component-wise, so each channel and the alpha are
        // scaled by the matching channel of the other colour.
        AtmosphereScatteringColor = AtmosphereScatteringColor * other.AtmosphereScatteringColor;
        CloudBrightness = CloudBrightness * other.CloudBrightness;
        CloudDensity = CloudDensity * other.CloudDensity;
        CloudGlow = CloudGlow * other.CloudGlow;
        CloudShadowStrength = CloudShadowStrength * other.CloudShadowStrength;
        CloudSharpness = CloudSharpness * other.CloudSharpness;
        CloudColorDay = CloudColorDay * other.CloudColorDay;
        CloudColorNight = CloudColorNight * other.CloudColorNight;
        DayAmbientColor = DayAmbientColor * other.DayAmbientColor;
        DaySunLightIntensity = DaySunLightIntensity * other.DaySunLightIntensity;
        DaySunMeshBrightness = DaySunMeshBrightness * other.DaySunMeshBrightness;
        DaySunlightColor = DaySunlightColor * other.DaySunlightColor;
        FogColor = FogColor * other.FogColor;
        FogDensity = FogDensity * other.FogDensity;
        FogDistance = FogDistance * other.FogDistance;
        FogHeight = FogHeight * other.FogHeight;
        FogHeightScale = FogHeightScale * other.FogHeightScale;
        NightAmbientColor = NightAmbientColor * other.NightAmbientColor;
        NightSkyMultiplier = NightSkyMultiplier * other.NightSkyMultiplier;
        NightMoonLightIntensity = NightMoonLightIntensity * other.NightMoonLightIntensity;
        LightCloudColoring = LightCloudColoring * other.LightCloudColoring;
        ExposureMultiplier = ExposureMultiplier * other.ExposureMultiplier;
        SkyBrightnessOverride = SkyBrightnessOverride * other.SkyBrightnessOverride;
        return this;
    }

    /// <summary>
    /// Writes the blend of c1 and c2 at amount into result and returns that same object, so result
    /// can be reused without allocating. Mathf.Lerp and Color.Lerp clamp amount, so amount 0 gives
    /// c1, amount 1 gives c2, and 0.25 between CloudDensity 0 and 1 gives 0.25. Result can be c1 or
    /// c2.
    /// </summary>
    public static EnvironmentEffectsFrame Lerp(EnvironmentEffectsFrame c1, EnvironmentEffectsFrame c2, float amount, ref EnvironmentEffectsFrame result, bool preserveWriteBuffer)
    {
        // When false, result's write flags are left unchanged, whatever the inputs had set.
        if (preserveWriteBuffer)
        {
            foreach (var s in _fieldNames)
            {
                // A field counts as written if either input wrote it, so a blended frame still
                // overrides everything either source overrode.
                result._writeHistory[s] = c1._writeHistory[s] || c2._writeHistory[s];
            }
        }

        // Every public field is blended whether or not it was flagged. The flags only decide what
        // ApplyOverride later copies.
        result.AtmosphereBrightness = Mathf.Lerp(c1.AtmosphereBrightness, c2.AtmosphereBrightness, amount);
        result.AtmosphereContrast = Mathf.Lerp(c1.AtmosphereContrast, c2.AtmosphereContrast, amount);
        result.AtmosphereFogginess = Mathf.Lerp(c1.AtmosphereFogginess, c2.AtmosphereFogginess, amount);
        result.AtmosphereHaziness = Mathf.Lerp(c1.AtmosphereHaziness, c2.AtmosphereHaziness, amount);
        result.AtmosphereMieMultiplier = Mathf.Lerp(c1.AtmosphereMieMultiplier, c2.AtmosphereMieMultiplier, amount);
        result.AtmosphereRayleighMultiplier = Mathf.Lerp(c1.AtmosphereRayleighMultiplier, c2.AtmosphereRayleighMultiplier, amount);
        result.AtmosphereScatteringColor = Color.Lerp(c1.AtmosphereScatteringColor, c2.AtmosphereScatteringColor, amount);
        result.CloudBrightness = Mathf.Lerp(c1.CloudBrightness, c2.CloudBrightness, amount);
        result.CloudDensity = Mathf.Lerp(c1.CloudDensity, c2.CloudDensity, amount);
        result.CloudGlow = Mathf.Lerp(c1.CloudGlow, c2.CloudGlow, amount);
        result.CloudShadowStrength = Mathf.Lerp(c1.CloudShadowStrength, c2.CloudShadowStrength, amount);
        result.CloudSharpness = Mathf.Lerp(c1.CloudSharpness, c2.CloudSharpness, amount);
        result.CloudColorDay = Color.Lerp(c1.CloudColorDay, c2.CloudColorDay, amount);
        result.CloudColorNight = Color.Lerp(c1.CloudColorNight, c2.CloudColorNight, amount);
        result.DayAmbientColor = Color.Lerp(c1.DayAmbientColor, c2.DayAmbientColor, amount);
        result.DaySunLightIntensity = Mathf.Lerp(c1.DaySunLightIntensity, c2.DaySunLightIntensity, amount);
        result.DaySunMeshBrightness = Mathf.Lerp(c1.DaySunMeshBrightness, c2.DaySunMeshBrightness, amount);
        result.DaySunlightColor = Color.Lerp(c1.DaySunlightColor, c2.DaySunlightColor, amount);
        result.FogColor = Color.Lerp(c1.FogColor, c2.FogColor, amount);
        result.FogDensity = Mathf.Lerp(c1.FogDensity, c2.FogDensity, amount);
        result.FogDistance = Mathf.Lerp(c1.FogDistance, c2.FogDistance, amount);
        result.FogHeight = Mathf.Lerp(c1.FogHeight, c2.FogHeight, amount);
        result.FogHeightScale = Mathf.Lerp(c1.FogHeightScale, c2.FogHeightScale, amount);
        result.NightAmbientColor = Color.Lerp(c1.NightAmbientColor, c2.NightAmbientColor, amount);
        result.NightSkyMultiplier = Mathf.Lerp(c1.NightSkyMultiplier, c2.NightSkyMultiplier, amount);
        result.NightMoonLightIntensity = Mathf.Lerp(c1.NightMoonLightIntensity, c2.NightMoonLightIntensity, amount);
        result.LightCloudColoring = Mathf.Lerp(c1.LightCloudColoring, c2.LightCloudColoring, amount);
        result.ExposureMultiplier = Mathf.Lerp(c1.ExposureMultiplier, c2.ExposureMultiplier, amount);
        result.SkyBrightnessOverride = Mathf.Lerp(c1.SkyBrightnessOverride, c2.SkyBrightnessOverride, amount);
        // Returns the ref argument itself, not a new frame.
        return result;
    }


    /// <summary>
    /// Each Set method assigns the field and marks its name in the write history, so ApplyOverride
    /// will blend it. A direct assignment to the public field leaves the flag false. Returning this
    /// allows chained calls such as SetFogDensity(0.02f).SetFogColor(c).
    /// </summary>
    public EnvironmentEffectsFrame SetAtmosphereBrightness(float val)
    {
        AtmosphereBrightness = val;
        // The key string must match the field name exactly, since the dictionary was filled from
        // reflected field names and the indexer throws for an unknown key.
        _writeHistory["AtmosphereBrightness"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetAtmosphereContrast(float val)
    {
        AtmosphereContrast = val;
        _writeHistory["AtmosphereContrast"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetAtmosphereFogginess(float val)
    {
        AtmosphereFogginess = val;
        _writeHistory["AtmosphereFogginess"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetAtmosphereHaziness(float val)
    {
        AtmosphereHaziness = val;
        _writeHistory["AtmosphereHaziness"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetAtmosphereMieMultiplier(float val)
    {
        AtmosphereMieMultiplier = val;
        _writeHistory["AtmosphereMieMultiplier"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetAtmosphereRayleighMultiplier(float val)
    {
        AtmosphereRayleighMultiplier = val;
        _writeHistory["AtmosphereRayleighMultiplier"] = true;
        return this;
    }

    /// <summary>
    /// Colour setters flag their field the same way, and ApplyOverride then blends it with
    /// Color.Lerp.
    /// </summary>
    public EnvironmentEffectsFrame SetAtmosphereScatteringColor(Color val)
    {
        AtmosphereScatteringColor = val;
        _writeHistory["AtmosphereScatteringColor"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudBrightness(float val)
    {
        CloudBrightness = val;
        _writeHistory["CloudBrightness"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudDensity(float val)
    {
        CloudDensity = val;
        _writeHistory["CloudDensity"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudGlow(float val)
    {
        CloudGlow = val;
        _writeHistory["CloudGlow"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudShadowStrength(float val)
    {
        CloudShadowStrength = val;
        _writeHistory["CloudShadowStrength"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudSharpness(float val)
    {
        CloudSharpness = val;
        _writeHistory["CloudSharpness"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudColorDay(Color val)
    {
        CloudColorDay = val;
        _writeHistory["CloudColorDay"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetCloudColorNight(Color val)
    {
        CloudColorNight = val;
        _writeHistory["CloudColorNight"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetDayAmbientColor(Color val)
    {
        DayAmbientColor = val;
        _writeHistory["DayAmbientColor"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetDaySunLightIntensity(float val)
    {
        DaySunLightIntensity = val;
        _writeHistory["DaySunLightIntensity"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetDaySunMeshBrightness(float val)
    {
        DaySunMeshBrightness = val;
        _writeHistory["DaySunMeshBrightness"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetDaySunlightColor(Color val)
    {
        DaySunlightColor = val;
        _writeHistory["DaySunlightColor"] = true;
        return this;
    }

    /// <summary>
    /// Marks FogColor as written. It affects the rendered fog only through FogColorAmbient when
    /// FogColorInheritFromSkybox is false.
    /// </summary>
    public EnvironmentEffectsFrame SetFogColor(Color val)
    {
        FogColor = val;
        _writeHistory["FogColor"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetFogDensity(float val)
    {
        FogDensity = val;
        _writeHistory["FogDensity"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetFogDistance(float val)
    {
        FogDistance = val;
        _writeHistory["FogDistance"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetFogHeight(float val)
    {
        FogHeight = val;
        _writeHistory["FogHeight"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetFogHeightScale(float val)
    {
        FogHeightScale = val;
        _writeHistory["FogHeightScale"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetNightAmbientColor(Color val)
    {
        NightAmbientColor = val;
        _writeHistory["NightAmbientColor"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetNightSkyMultiplier(float val)
    {
        NightSkyMultiplier = val;
        _writeHistory["NightSkyMultiplier"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetNightMoonLightIntensity(float val)
    {
        NightMoonLightIntensity = val;
        _writeHistory["NightMoonLightIntensity"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetLightCloudColoring(float val)
    {
        LightCloudColoring = val;
        _writeHistory["LightCloudColoring"] = true;
        return this;
    }

    public EnvironmentEffectsFrame SetExposureMultiplier(float val)
    {
        ExposureMultiplier = val;
        _writeHistory["ExposureMultiplier"] = true;
        return this;
    }

    /// <summary>
    /// This value is lerped into the eye adaptation's sky brightness by LerpApply, and is blended
    /// by ApplyOverride only after this setter has flagged it.
    /// </summary>
    public EnvironmentEffectsFrame SetSkyBrightnessOverride(float val)
    {
        SkyBrightnessOverride = val;
        _writeHistory["SkyBrightnessOverride"] = true;
        return this;
    }

}
