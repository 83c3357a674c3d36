namespace melritec.unity.pirates.Battle.BattleObjects
{
    // Bonus ids start at 100 (BattlePrefabsLibrary.GetBonusPrefab); order as the bonuses' GettingBonusesSounds indexes.
    public enum BonusTypes
    {
        Heal = 100,
        Resurections,
        DoubleDamage,
        Nitro,
        Snuffout,
        Max
    }
}
