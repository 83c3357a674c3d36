namespace melritec.unity.pirates
{
    public static class PowerUps
    {
        public enum RuneTypes
        {
            RuneOfWealth,
            RuneOfWisdom,
            RuneOfPower,
            RuneOfProtection,
            RuneStrengthen
        }
    }
}
