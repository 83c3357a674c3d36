namespace melritec.unity.pirates.Battle.BattleObjects
{
    // Same order as activeSkills.ActiveSkillType (both index ActiveSkillsData's table).
    public enum SkillTypes
    {
        Healing,
        Meteorite,
        Freeze,
        Luck,
        Lightning,
        WetPowder,
        Recovery,
        Kraken,
        Petrification,
        Influence,
        DevilFish,
        Resurrection,
        SelfDestroy,
        FireStorm,
        Max
    }
}
