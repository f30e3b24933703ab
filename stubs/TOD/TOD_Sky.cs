// Stand-in for Time of Day (TOD_Sky with its parameter objects, TOD_Rays; sky asset, absent here): holds the values the game sets, draws nothing.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
    public static TOD_Sky Instance { get; private set; }

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();
    public TOD_WorldParameters World = new TOD_WorldParameters();
    public TOD_AtmosphereParameters Atmosphere = new TOD_AtmosphereParameters();
    public TOD_DayParameters Day = new TOD_DayParameters();
    public TOD_NightParameters Night = new TOD_NightParameters();
    public TOD_SunParameters Sun = new TOD_SunParameters();
    public TOD_MoonParameters Moon = new TOD_MoonParameters();
    public TOD_StarParameters Stars = new TOD_StarParameters();
    public TOD_CloudParameters Clouds = new TOD_CloudParameters();
    public TOD_LightParameters Light = new TOD_LightParameters();
    public TOD_Components Components = new TOD_Components();

    /// <summary>
    /// Always the day value, whatever Cycle.Hour is, where the asset blends day and night ambient
    /// by time.
    /// </summary>
    public Color AmbientColor
    {
        get { return Day.AmbientColor; }
    }

    private void Awake()
    {
        Instance = this;
        if (Components.Light == null)
        {
            Components.Light = new GameObject("Light");
            Components.Light.transform.SetParent(transform, false);
            Components.Light.AddComponent<UnityEngine.Light>();
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Returns the scattering colour unchanged and ignores directLight, where the asset samples the
    /// sky's current colour.
    /// </summary>
    public Color SampleFogColor(bool directLight = true)
    {
        return Atmosphere.ScatteringColor;
    }

    public void UpdateFog()
    {
    }

    public void UpdateAmbient()
    {
    }

    public void UpdateReflection()
    {
    }
}

public class TOD_CycleParameters
{
    public float Hour = 12f;
}

public class TOD_WorldParameters
{
    public float ZeroLevel;
}

public class TOD_AtmosphereParameters
{
    public Color ScatteringColor = Color.white;
    public float RayleighMultiplier = 1f;
    public float MieMultiplier = 1f;
    public float Brightness = 1.5f;
    public float Contrast = 1.5f;
    public float Haziness = 0.5f;
    public float Fogginess;
}

public class TOD_DayParameters
{
    public Color AmbientColor = Color.white;
    public Color CloudColor = Color.white;
}

public class TOD_NightParameters
{
    public Color AmbientColor = Color.black;
    public Color CloudColor = Color.black;
    public float SkyMultiplier = 0.1f;
}

public class TOD_SunParameters
{
    public Color LightColor = Color.white;
    public float LightIntensity = 1f;
    public float MeshBrightness = 1f;
}

public class TOD_MoonParameters
{
    public float LightIntensity = 0.1f;
}

public class TOD_StarParameters
{
    public float Brightness = 1f;
}

public class TOD_CloudParameters
{
    public float Brightness = 1.5f;
    public float Sharpness = 3f;
    public float Density = 1f;
    public float Glow = 1f;
    public float ShadowStrength;
}

public class TOD_LightParameters
{
    public float CloudColoring = 0.5f;
}

public class TOD_Components
{
    public GameObject Light;
}

public class TOD_Rays : MonoBehaviour
{
}
