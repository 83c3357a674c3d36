namespace melritec.unity.pirates
{
    // Named by their number, as the sprites and texts League0..League4 are; the server's "league" must match.
    public enum LeagueTypes
    {
        League0,
        League1,
        League2,
        League3,
        League4,
        Max
    }
}
