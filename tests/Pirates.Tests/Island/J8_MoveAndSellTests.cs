using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J8_MoveAndSellTests
    {
        [Fact]
        public void DraggingTheShipyardPlacesItOnTheServerAndABannerSellsForGold()
        {
            PlayerData player = IslandScene.Start(data =>
            {
                data.GetSFSArray("info_structures").AddSFSObject(GameServer.FromJson("{\"structureType\": \"Banner\", \"buildCost\": 100, "
                    + "\"buildTimeSeconds\": 0, \"portLevel\": 1, \"buildAvailableCount\": 5, \"buildResourceType\": \"Gold\"}"));
                data.GetSFSArray("structures").AddSFSObject(GameServer.FromJson("{\"id\": 4, \"structureType\": \"Banner\", \"level\": 1, "
                    + "\"currentHealth\": 10, \"health\": 10, \"pointX\": 9, \"pointY\": 12, \"isBuild\": 0, \"isUpgrade\": 0}"));
            });
            IslandBuilding shipyard = IslandManager.Instance.BuildingsInScene[2];
            Vector3 target = MapManager.Instance.GetPositionByCellIndex(new Point(12, 8));
            GameServer.AnswerOnce("RequestPlaceStructure", GameServer.FromJson("{\"pointX\": 12, \"pointY\": 8}"));
            IslandScene.Tap(shipyard.transform.position);
            IslandScene.Touch(shipyard.transform.position, TouchPhase.Began);
            IslandScene.Touch(target, TouchPhase.Moved);
            IslandScene.Touch(target, TouchPhase.Ended);
            EngineLoop.Run(2);

            Assert.Equal(new[] { 2, 12, 8 }, new[] { Game.Sent("RequestPlaceStructure").GetInt("structureId"),
                Game.Sent("RequestPlaceStructure").GetInt("pointX"), Game.Sent("RequestPlaceStructure").GetInt("pointY") });
            Assert.Equal(new Point(12, 8), shipyard.MapPosition);
            Assert.Equal(ObstacleType.Build, MapManager.Instance.GetCellObstacleType(new Point(14, 10)));

            VillaIsland.ClickMenu(IslandManager.Instance.BuildingsInScene[4], IslandBuilding.MenuIconTypes.SellBuilding);
            GameServer.AnswerOnce("RequestSellStructure", GameServer.FromJson("{\"sellSuccessful\": true, \"resourceType\": \"Gold\", \"recourceCount\": 1100}"));
            ((IslandConfirm)IslandWindowsManager.Instance.GetWindowOnTop()).OK.CallMouseUpEvent();
            EngineLoop.Run(5);
            Assert.Equal(4, Game.Sent("RequestSellStructure").GetInt("structureId"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.False(IslandManager.Instance.BuildingsInScene.ContainsKey(4));
        }
    }
}
