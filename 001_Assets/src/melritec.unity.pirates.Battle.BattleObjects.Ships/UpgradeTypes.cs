namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    public enum UpgradeTypes
    {
        Body,
        GunPowder,
        Cannons,
        Sail,
        HealPower,
        Max
    }
}
