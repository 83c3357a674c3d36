namespace melritec.unity.pirates
{
    public enum UnitShootType
    {
        Ground,
        Artillery
    }
}
