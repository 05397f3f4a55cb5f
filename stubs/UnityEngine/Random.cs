// Stand-in of the Unity engine: Random, over one System.Random.
namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly object s_Lock = new object();
        private static readonly System.Random s_Rand = new System.Random(System.Environment.TickCount);

        // min and max both included.
        public static float Range(float min, float max)
        {
            double u;
            lock (s_Lock) { u = s_Rand.Next(0, 16777217) / 16777216.0; }
            return min + (max - min) * (float)u;
        }

        // min included, max excluded; Range(a, a) is a.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (s_Lock)
            {
                if (max > min) return min + (int)(s_Rand.NextDouble() * ((long)max - min));
                return max + 1 + (int)(s_Rand.NextDouble() * ((long)min - max));
            }
        }

        // A rotation drawn evenly over all rotations.
        public static Quaternion rotation
        {
            get
            {
                double u1, u2, u3;
                lock (s_Lock) { u1 = s_Rand.NextDouble(); u2 = s_Rand.NextDouble(); u3 = s_Rand.NextDouble(); }
                double a = System.Math.Sqrt(1 - u1), b = System.Math.Sqrt(u1), t2 = 2 * System.Math.PI * u2, t3 = 2 * System.Math.PI * u3;
                return new Quaternion((float)(a * System.Math.Sin(t2)), (float)(a * System.Math.Cos(t2)), (float)(b * System.Math.Sin(t3)), (float)(b * System.Math.Cos(t3)));
            }
        }
    }
}
