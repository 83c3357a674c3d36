using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island.shipShop;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J12_BuyShipTests
    {
        [Fact]
        public void BuyingAShipForGoldStartsItsConstructionAndCrystalsFinishIt()
        {
            PlayerData player = ShipIsland.Start();
            UIShipShop shop = ShipIsland.ShipShop();
            Assert.Equal("500", shop.BuidMoneyCost.text);

            GameServer.AnswerOnce("RequestBuildShip", GameServer.FromJson("{\"currency\": 0, \"gold\": 500, \"buildedShip\": "
                + "{\"id\": 3, \"shipName\": \"ShipName1\", \"shipType\": \"Scout\", \"health\": 100, \"currentHealth\": 100, \"leftSeconds\": 60}}"));
            shop.BuildMoneyButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestBuildShip");
            Assert.Equal("Scout", sent.GetUtfString("shipType"));
            Assert.Equal("ShipName1", sent.GetUtfString("shipName"));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Equal(500, player.PlayerResources.Gold);
            Assert.Equal(UnitStatus.Build, player.GetUnit(3).status);
            Assert.Equal("00:01:00", shop.TimerInfoObj.TimerText.text);

            GameServer.AnswerOnce("RequestConvertResToCrystal", GameServer.FromJson("{\"convertResult\": 2}"));
            shop.FinishCrystalButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("Time", Game.Sent("RequestConvertResToCrystal").GetUtfString("resType"));
            Assert.Equal(60, Game.Sent("RequestConvertResToCrystal").GetInt("value"));
            Assert.Equal("2", shop.ConfirmWindow.ButtonOkText.text);

            GameServer.AnswerOnce("RequestFinishBuildingShip", GameServer.FromJson("{\"crystals\": 48, \"id\": 3}"));
            shop.ConfirmWindow.ButtonOk.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(3, Game.Sent("RequestFinishBuildingShip").GetInt("shipId"));
            Assert.Equal(UnitStatus.Available, player.GetUnit(3).status);
            Assert.Equal(48, player.PlayerResources.CrystalMoney);
            Assert.False(ShipBuilder.Instance.IsAnyShipBuilding);
        }
    }
}
