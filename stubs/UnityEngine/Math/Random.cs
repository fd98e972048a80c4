// Stand-in for Unity's Random (UnityEngine).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random(0);

        // A float in [0, 1], both ends included, as Unity's.
        private static float value
        {
            get { return s_Random.Next(0, 16777217) / 16777216f; }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min included, max excluded; max == min gives min; max < min gives a value in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return s_Random.Next(min, max);
            }
            if (min == max)
            {
                return min;
            }
            return max + 1 + s_Random.Next(min - max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_Random.NextDouble() * 2.0 * System.Math.PI;
                double r = System.Math.Sqrt(value);
                return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
            }
        }

        public static void ResetStub()
        {
            s_Random = new System.Random(0);
        }
    }
}
