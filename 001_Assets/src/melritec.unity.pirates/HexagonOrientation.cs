namespace melritec.unity.pirates
{
    public enum HexagonOrientation
    {
        Flat
    }
}
