namespace melritec.unity.pirates
{
    // Indexes MapManager.ObscaleMaterials.
    public enum TileType
    {
        Passable,
        Unpassable,
        Build,
        DefenceUnit,
        Flyable
    }
}
