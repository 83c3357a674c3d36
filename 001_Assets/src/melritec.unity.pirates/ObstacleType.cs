namespace melritec.unity.pirates
{
    // Order not readable from the code beyond None (the empty cell) first. Free and Empty are the names other
    // callers give the empty (open water) cell: HexGridController's range and IslandInputManager's water moves.
    public enum ObstacleType
    {
        None,
        Build,
        Hole,
        Hill,
        UnitPlacement,
        Free = None,
        Empty = None
    }
}
