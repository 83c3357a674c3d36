using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J4_IslandComesUpTests
    {
        [Fact]
        public void IslandAsksItsStateBuildsEachStructureAndRestoresTimersAndPurchases()
        {
            PlayerData player = Game.StartGame();
            GameServer.Answer("RequestConstarctionStructures", GameServer.FromJson(
                "{\"constructionsStructures\": [{\"id\": 2, \"isBuild\": false, \"isUpgrade\": true, \"leftSeconds\": 30}]}"));
            GameServer.Answer("RequestObtainBuyedItems", GameServer.FromJson("{\"order1\": {\"addedCrystals\": 100}}"));
            int crystals = player.PlayerResources.CrystalMoney;

            IslandScene.Load();

            Assert.Equal(new[] { "RequestConstarctionStructures", "RequestGuildInviteRequests", "RequestRepairingStructures",
                "RequestRepairingShipsInOrder", "RequestStructuresCollectedResources", "RequestObtainBuyedItems", "RequestChatHistory" },
                GameServer.Requests.Select(r => r.Name).SkipWhile(n => n != "RequestConstarctionStructures")
                    .Where(n => n != "RequestUpAchivementValue" && n != "RequestKeepAlive").ToArray());
            IslandBuilding port = IslandManager.Instance.BuildingsInScene[1];
            Assert.IsType<Port>(port);
            Assert.Equal(new Point(10, 10), port.MapPosition);
            Assert.Equal(ObstacleType.Hill, MapManager.Instance.GetCellObstacleType(port.MapPosition));
            IslandBuilding shipyard = IslandManager.Instance.BuildingsInScene[2];
            Assert.True(shipyard.BuildingIsUpgrading);
            Assert.True(shipyard.StructureTimer.CurTime > 0 && shipyard.StructureTimer.CurTime <= 30);
            Assert.Equal(crystals + 100, player.PlayerResources.CrystalMoney);
        }
    }
}
