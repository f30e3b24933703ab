// Stand-in for UnityEngine.Profiler (Unity 5 engine, absent here): memory figure from the .NET heap; sampling settings are held only.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }

        public static uint usedHeapSize
        {
            get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
        }
    }
}
