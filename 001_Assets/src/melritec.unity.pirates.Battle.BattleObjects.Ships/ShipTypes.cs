namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
    // Order of CustomPlacement and the ShipCustomizer switches; ShipWhite (tutorial ship) is not a player ship: after Max.
    public enum ShipTypes
    {
        Scout,
        Light,
        Heavy,
        Support,
        Assault,
        Artillery,
        Shark,
        BlackPearl,
        Dragon,
        Vampire,
        Berserk,
        Phoenix,
        Max,
        ShipWhite
    }
}
