using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J13_UpgradeRepairSellShipTests
    {
        [Fact]
        public void AnUpgradeFinishedForCrystalsRaisesTheShipAndSellingItGivesGold()
        {
            PlayerData player = ShipIsland.Start(d => ShipIsland.AddShips(d, 4));
            UIShipUpgrade window = ShipIsland.ShipUpgrade();
            Assert.Equal(1, window.SelectedUnit.id);

            window.UpgradeButtons[(int)UpgradeTypes.Body].ClickHandler.CallMouseUpEvent();
            Assert.Equal("300", window.UpgradeMoneyCost.text);
            GameServer.AnswerOnce("RequestUpgradeShip", GameServer.FromJson(
                "{\"currency\": 0, \"gold\": 700, \"shipId\": 1, \"upgradeType\": \"Body\", \"upgradeLevel\": 1, \"leftSeconds\": 60}"));
            window.UpgradeButtonMoney.CallMouseUpEvent();
            EngineLoop.Run(2);
            ISFSObject sent = Game.Sent("RequestUpgradeShip");
            Assert.Equal(1, sent.GetInt("shipId"));
            Assert.Equal("Body", sent.GetUtfString("upgradeType"));
            Assert.Equal((int)ResourceTypes.Gold, sent.GetInt("currency"));
            Assert.Equal(UnitStatus.Upgrade, player.GetUnit(1).status);
            Assert.Equal(700, player.PlayerResources.Gold);

            GameServer.AnswerOnce("RequestConvertResToCrystal", GameServer.FromJson("{\"convertResult\": 2}"));
            window.FinishButtonCrystal.CallMouseUpEvent();
            EngineLoop.Run(2);
            GameServer.AnswerOnce("RequestFinishUpgradingShip", GameServer.FromJson("{\"crystals\": 48, \"shipId\": 1}"));
            window.ConfirmFinishScreen.ButtonOk.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(1, Game.Sent("RequestFinishUpgradingShip").GetInt("shipId"));
            Assert.Equal(1, player.GetUnit(1).bodyUpgradeLvl);
            Assert.Equal(UnitStatus.Available, player.GetUnit(1).status);
            Assert.Equal(48, player.PlayerResources.CrystalMoney);

            window.SellButton.CallMouseUpEvent();
            var sell = Assert.IsType<InformationWindowOkClose>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("Sell this ship for 116 gold?", sell.Description.text); // a level 1 Scout: 500 * (20 % + 3.2 %)
            GameServer.AnswerOnce("RequestSellShip", GameServer.FromJson("{\"shipId\": 1, \"gold\": 816}"));
            sell.ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(1, Game.Sent("RequestSellShip").GetInt("shipId"));
            Assert.Null(player.GetUnit(1));
            Assert.Equal(816, player.PlayerResources.Gold);
        }
    }
}
