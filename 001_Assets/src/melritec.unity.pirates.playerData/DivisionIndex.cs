namespace melritec.unity.pirates.playerData
{
    // Three divisions a league (LeagueData reads 3 a league); index 0 has the lowest hero levels and shows as division Max - 0.
    public enum DivisionIndex
    {
        Third = 0,
        Second,
        First,
        Max
    }
}
