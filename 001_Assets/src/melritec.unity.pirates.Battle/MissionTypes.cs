namespace melritec.unity.pirates.Battle
{
    // Order of the GameSettings battle_save_data switch (int "missionType").
    public enum MissionTypes
    {
        SinglePlayer,
        BonusMission,
        BossMission,
        PvPMission,
        MultiPlayer,
        MultiplayerAI,
        PvPTournament
    }
}
