// Stand-in for UnityEngine.Screen, Display, Resolution, Cursor and Input (Unity engine, absent here): a fixed virtual display; nothing is pressed unless a test sets it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }

        /// <summary>
        /// This is a fixed list of four 60 Hz modes, unlike Unity, which lists the modes the
        /// connected monitor supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1024, height = 768, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public sealed class Input
    {
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            lock (Axes)
            {
                return Axes.TryGetValue(axisName, out float value) ? value : 0f;
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            lock (Axes)
            {
                Axes[axisName] = value;
            }
        }
    }
}
