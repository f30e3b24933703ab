// Stand-in for image-effect assets (SSAOPro, SENaturalBloomAndDirtyLens, DeluxeEyeAdaptation, LegacyGlobalFog, Standard Assets Antialiasing/ScreenOverlay; absent here): components holding their settings, drawing nothing.
using UnityEngine;

/// <summary>
/// The classes hold only setting fields with defaults, and SSAOPro, SENaturalBloomAndDirtyLens and
/// Antialiasing have no members at all.
/// </summary>
public class SSAOPro : MonoBehaviour
{
}

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}

public class DeluxeEyeAdaptation : MonoBehaviour
{
    public DeluxeEyeAdaptationLogic m_Logic = new DeluxeEyeAdaptationLogic();
    public float m_SkyBrightness = 1f;
}

public class DeluxeEyeAdaptationLogic
{
    public float m_BrightnessMultiplier = 1f;
}

public class LegacyGlobalFog : MonoBehaviour
{
    public bool distanceFog = true;
    public bool UseRadialDistance;
    public bool heightFog = true;
    public float height = 1f;
    public float heightDensity = 2f;
    public float startDistance;
    public Color FogColor = Color.grey;
}

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour
    {
    }

    public class ScreenOverlay : MonoBehaviour
    {
        public enum OverlayBlendMode
        {
            Additive = 0,
            ScreenBlend = 1,
            Multiply = 2,
            Overlay = 3,
            AlphaBlend = 4
        }

        public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;
        public float intensity = 1f;
        public Texture texture;
    }
}
