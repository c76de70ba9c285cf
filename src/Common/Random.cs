namespace Common.Assets.Scripts.Common
{
    /// <summary>The game's shared random numbers.</summary>
    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>A number from minInclusive up to but not including maxExclusive.</summary>
        public static int Next(int minInclusive, int maxExclusive)
        {
            return Generator.Next(minInclusive, maxExclusive);
        }
    }
}
