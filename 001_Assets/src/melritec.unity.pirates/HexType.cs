namespace melritec.unity.pirates
{
    // Indexes HexGridController.selectionHexPrefab; ArrowsRight is prefab 8 (DefenceUnitPlacer), the rest's order is not readable.
    public enum HexType
    {
        Shoot,
        MoveShoot,
        Move,
        Select,
        EnemySelect,
        CanAttack,
        Tutorial,
        ArrowsRight = 8
    }
}
