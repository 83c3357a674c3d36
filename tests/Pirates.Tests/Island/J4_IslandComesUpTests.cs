using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using Sfs2X.StandIn;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J4_IslandComesUpTests
    {
        [Fact]
        public void IslandAsksItsStateBuildsEachStructureAndRestoresTimers()
        {
            Game.StartGame();
            GameServer.Answer("RequestConstarctionStructures", GameServer.FromJson(
                "{\"constructionsStructures\": [{\"id\": 2, \"isBuild\": false, \"isUpgrade\": true, \"leftSeconds\": 30}]}"));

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
        }
    }
}
