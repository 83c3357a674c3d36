namespace melritec.unity.pirates.Battle.BattleObjects
{
    // An effect id no current effect adds (ids: see EffectTypes); the value is not readable from the code.
    public enum EffectType
    {
        ParalizeMe = 300
    }
}
