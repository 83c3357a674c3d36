using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J5_BuildStructureTests
    {
        [Fact]
        public void ShopItemPlacesTheNewBuildingAndOkAsksTheServerToBuildIt()
        {
            PlayerData player = VillaIsland.Start();
            IslandBuilding villa = VillaIsland.BuyFromShop(StructureTypes.Villa);
            Assert.IsType<Villa>(villa);
            Assert.True(villa.BuildingIsNew);

            GameServer.AnswerOnce("RequestBuildStructure", GameServer.FromJson("{\"currency\": 0, \"playerGold\": 500, \"playerCrystals\": 50, "
                + "\"buildedStructure\": {\"id\": 4, \"structureType\": \"Villa\", \"level\": 1, \"currentHealth\": 100, \"health\": 100, "
                + "\"pointX\": 8, \"pointY\": 10, \"isBuild\": 1, \"isUpgrade\": 0, \"leftSeconds\": 60}}"));
            villa.BuildingPlaceMenu.OK.CallMouseUpEvent();
            EngineLoop.Run(5);

            ISFSObject sent = Game.Sent("RequestBuildStructure");
            Assert.Equal("Villa", sent.GetUtfString("structureType"));
            Assert.Equal(villa.MapPosition, new Point(sent.GetInt("pointX"), sent.GetInt("pointY")));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Same(villa, IslandManager.Instance.BuildingsInScene[4]);
            Assert.Equal((int)StructureTypes.Villa, player.PlayerBuildings[4].StructureType);
            Assert.Equal(500, player.PlayerResources.Gold);
            Assert.True(villa.BuildingIsConstructing);
            Assert.InRange(villa.StructureTimer.CurTime, 55, 60);
        }
    }
}
