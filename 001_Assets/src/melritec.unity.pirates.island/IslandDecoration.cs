namespace melritec.unity.pirates.island
{
    public static class IslandDecoration
    {
        // Debris index for PrefabsLibrary.GetBuidlingDebris: 0 port, 1 shipyard, 2 small bomb, 4 buoy, 5 dock are passed as numbers.
        public static class DecorationType
        {
            public const int BigBombDebris = 3;
        }
    }
}
