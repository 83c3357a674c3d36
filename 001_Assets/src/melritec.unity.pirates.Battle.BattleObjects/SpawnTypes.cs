namespace melritec.unity.pirates.Battle.BattleObjects
{
    // Int "type" of a map object, indexes BattlePrefabsLibrary.SpawnPrefabs; order not readable from the code.
    public enum SpawnTypes
    {
        Squid,
        Whale
    }
}
