// Stand-in for UnityEngine.Random (Unity engine, absent here): seedable random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static int s_Seed = System.Environment.TickCount;
        private static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                lock (s_Lock)
                {
                    s_Seed = value;
                    s_Random = new System.Random(value);
                }
            }
        }

        public static float value
        {
            get
            {
                lock (s_Lock)
                {
                    // The value comes from NextDouble, so it always stays below 1 and the float
                    // Range never returns max. Unity, by contrast, documents value and the float
                    // Range as including their upper bound.
                    return (float)s_Random.NextDouble();
                }
            }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (s_Lock)
            {
                return s_Random.Next(min, max);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
