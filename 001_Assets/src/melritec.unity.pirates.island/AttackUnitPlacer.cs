/*
 * Places ships for an attack, marking obstacles as unit placement after base setup; each placed
 * ship refreshes the placement grid and plays its placement animation and sound.
 */
namespace melritec.unity.pirates.island
{
    public class AttackUnitPlacer : SceneUnitPlacer
    {
        protected override void Start()
        {
            base.Start();

            m_ObstaleType = ObstacleType.UnitPlacement;
        }

        protected override void SetUnit(Battle.BattleObjects.Ships.Ship u, Point mapPoint)
        {
            base.SetUnit(u, mapPoint);
            // The grid is cleared and redrawn after the base call has placed the ship.
            ClearPlacementGrid();
            ShowPlacementGrid();
            u.GetShipAnimManager().PlayPlaced();
            AudioManager.Instance.Play(AudioManager.Instance.ShipWaterPlaceSound);
        }
    }
}
