namespace melritec.unity.pirates
{
    public enum UnitClassType
    {
        Heavy
    }
}
