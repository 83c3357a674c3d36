namespace melritec.unity.pirates
{
    // The league names come from the server ("league" of info_league, in this order); the code names none: they go before Max and must match the server's.
    public enum LeagueTypes
    {
        Max
    }
}
