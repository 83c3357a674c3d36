namespace melritec.unity.pirates
{
    public enum UnitMoveType
    {
        Ground,
        Fly,
        GroundButIgnoreUnits,
        FlyButIgnoreUnits
    }
}
