namespace melritec.unity.pirates.Battle.BattleObjects
{
    // Effect ids of BattleObject.AddEffect: a skill's effect has the skill's id (BattleMission checks (int)SkillTypes.SelfDestroy),
    // the ships' passive effects start at 200 (BattlePrefabsLibrary.GetEffectPrefab; LightShip/Shark/Dragon add 200/201/202).
    public enum EffectTypes
    {
        Freeze = (int)SkillTypes.Freeze,
        WetPowder = (int)SkillTypes.WetPowder,
        Petrification = (int)SkillTypes.Petrification,
        Resurrection = (int)SkillTypes.Resurrection,
        SelfDestroy = (int)SkillTypes.SelfDestroy,
        Fire = 200,
        ShellHole,
        BreakCannons
    }
}
