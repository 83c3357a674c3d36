namespace melritec.unity.pirates.Battle
{
    public enum MissionObjectiveStatus
    {
        Succeeded,
        Failed,
        CantComplete
    }
}
