namespace melritec.unity.pirates
{
    // Gold, Rum, Crystals as QuestsData.RewardType; the rest not readable (int "currency"); the server data must follow it.
    public enum ResourceTypes
    {
        Gold,
        Rum,
        Crystals,
        Time,
        None
    }
}
