namespace melritec.unity.pirates.Battle
{
    // Int "type" of a round event; order not readable from the code.
    public enum EventTypes
    {
        ActiveSkill,
        PassiveSkill,
        Bonus
    }
}
