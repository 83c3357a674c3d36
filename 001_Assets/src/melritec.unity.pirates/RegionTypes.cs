namespace melritec.unity.pirates
{
    public enum RegionTypes
    {
        Tropics,
        Glacier,
        Max
    }
}
