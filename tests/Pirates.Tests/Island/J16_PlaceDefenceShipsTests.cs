using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.shipManager;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J16_PlaceDefenceShipsTests
    {
        [Fact]
        public void AShipDraggedFromItsCellOntoADefencePlaceGuardsTheIslandUntilTheShipsAreCollected()
        {
            PlayerData player = ShipIsland.Start();
            UIDefenceUnitSelection selection = ShipIsland.DefenceSelection();
            UIShipManagerCell cell = selection.CellsList[0];
            Assert.Equal(1, cell.UnitInCell.UnitID);
            Point place = MapManager.Instance.GetCellsListOfType(ObstacleType.UnitPlacement)[0];

            GameServer.AnswerOnce("RequestPlaceDefenceShip", GameServer.FromJson(string.Format("{{\"shipId\": 1, \"pointX\": {0}, \"pointY\": {1}}}", place.X, place.Y)));
            Input.mousePosition = IslandUIManager.Instance.cam.WorldToScreenPoint(cell.transform.position);
            Input.MouseButtonsDown.Add(0);
            Input.MouseButtons.Add(0);
            EngineLoop.Run(1);
            Input.MouseButtonsDown.Clear();
            Input.mousePosition = Camera.main.WorldToScreenPoint(MapManager.Instance.GetPositionByCellIndex(place));
            EngineLoop.Run(2);
            Input.MouseButtons.Clear();
            Input.MouseButtonsUp.Add(0);
            EngineLoop.Run(1);
            Input.MouseButtonsUp.Clear();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestPlaceDefenceShip");
            Assert.Equal(new[] { 1, place.X, place.Y }, new[] { sent.GetInt("shipId"), sent.GetInt("pointX"), sent.GetInt("pointY") });
            Assert.True(player.GetUnit(1).isDefence);
            Assert.Equal(place, player.GetUnit(1).MapPosition);
            Assert.Equal(1, DefenceUnitPlacer.Instance.PlacedUnits[0].ID);

            GameServer.AnswerOnce("RequestCollectAllShips", GameServer.FromJson("{\"ships\": [1]}"));
            selection.CollectShipsButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.NotNull(Game.Sent("RequestCollectAllShips"));
            Assert.False(player.GetUnit(1).isDefence);
            Assert.Empty(DefenceUnitPlacer.Instance.PlacedUnits);
        }
    }
}
