namespace melritec.unity.pirates.Battle.BattleObjects
{
    // Order not readable from the code (int "objectType"); the server data must follow it.
    public enum ObjectTypes
    {
        Ship,
        Structure,
        Bomb,
        Tower,
        NotDestroyable,
        Island
    }
}
