// Stand-in for UnityEngine.Time (Unity engine, absent here): frame and fixed-step clocks advanced by the PlayerLoop.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;

        public static float time
        {
            get { return (float)(s_InFixedUpdate ? s_FixedTime : s_Time); }
        }

        public static float deltaTime
        {
            get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedUpdate = false;
            fixedDeltaTime = 0.02f;
        }
    }
}
