namespace melritec.unity.pirates
{
    public enum UnitInfoParams
    {
        Health,
        Damage,
        AttackRange,
        MoveRange,
        RestoreHP
    }
}
