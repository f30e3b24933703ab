// Stand-in for the Colorful image effects (Levels, Vintage/VintageFast, Technicolor, AnalogTV, BrightnessContrastGamma; absent here): components holding their settings, drawing nothing.
using UnityEngine;

namespace Colorful
{
    /// <summary>
    /// Each class keeps only public setting fields with their defaults. VintageFast reuses
    /// Vintage's filter enum, and ColorfulCommon contains only an empty internal class.
    /// </summary>
    public class Levels : MonoBehaviour
    {
        public Vector3 InputL = new Vector3(0f, 255f, 1f);
        public Vector3 InputR = new Vector3(0f, 255f, 1f);
        public Vector3 InputG = new Vector3(0f, 255f, 1f);
        public Vector3 InputB = new Vector3(0f, 255f, 1f);
        public Vector2 OutputL = new Vector2(0f, 255f);
        public Vector2 OutputR = new Vector2(0f, 255f);
        public Vector2 OutputG = new Vector2(0f, 255f);
        public Vector2 OutputB = new Vector2(0f, 255f);
    }

    public class Vintage : MonoBehaviour
    {
        public enum InstragramFilter
        {
            None,
            F1977,
            Amaro,
            Brannan,
            Earlybird,
            Hefe,
            Hudson,
            Inkwell,
            Kelvin,
            LoFi,
            Nashville,
            Rise,
            Sierra,
            Sutro,
            Toaster,
            Valencia,
            Walden,
            XProII
        }

        public InstragramFilter Filter;
        public float Amount = 1f;
    }

    public class VintageFast : MonoBehaviour
    {
        public Vintage.InstragramFilter Filter;
        public float Amount = 1f;
    }

    public class Technicolor : MonoBehaviour
    {
        public float Exposure = 4f;
        public Vector3 Balance = new Vector3(0.25f, 0.25f, 0.25f);
        public float Amount = 0.5f;
    }

    public class AnalogTV : MonoBehaviour
    {
        public float NoiseIntensity = 0.5f;
        public float ScanlinesIntensity = 2f;
        public int ScanlinesCount = 768;
        public float Distortion = 0.2f;
        public float CubicDistortion = 0.6f;
        public float Scale = 0.8f;
    }

    public class BrightnessContrastGamma : MonoBehaviour
    {
        public float Brightness;
        public float Contrast;
        public Vector3 ContrastCoeff = new Vector3(0.5f, 0.5f, 0.5f);
        public float Gamma = 1f;
    }
}

namespace ColorfulCommon
{
    internal static class NamespacePlaceholder
    {
    }
}
