namespace melritec.unity.pirates
{
    // Order not readable from the code beyond None (the empty cell) first.
    public enum ObstacleType
    {
        None,
        Build,
        Hole,
        Hill,
        UnitPlacement,
        Free,
        Empty
    }
}
