namespace melritec.unity.pirates
{
    // Parsed from the server's "objective" strings (names as in the missions' switches); the server's names must match.
    public enum MissionObjectiveTypes
    {
        KillAllUnits,
        SaveAllUnits,
        DestroyBuilding,
        KillAllUnitsProgress
    }
}
