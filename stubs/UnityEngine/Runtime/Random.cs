// Stand-in for UnityEngine.Random (Unity engine): random numbers.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_random = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }

        public static float Range(float min, float max) { return min + (max - min) * (float)s_random.Next(0, 1 << 24) / ((1 << 24) - 1); }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
