// Stand-in for UnityEngine.Random (one shared seedable generator; int Range excludes max).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rnd = new System.Random();

        public static void InitState(int seed) { _rnd = new System.Random(seed); }

        public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : _rnd.Next(minInclusive, maxExclusive);
    }
}
