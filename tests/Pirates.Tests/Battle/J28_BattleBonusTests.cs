using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.UI.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J28_BattleBonusTests
    {
        [Fact]
        public void ConfirmedBonusIsBoughtForCrystalsAndUsedOnTheSelectedShip()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            Ship scout = mission.Battle.GetPlayer(1).GetShip(1);
            var info = Object.FindObjectOfType<UIShipInfoBonuses>();
            info.BonusButtons[0].BuyButton.CallMouseUpEvent();
            ((InformationWindowOkClose)BattleWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();

            Assert.Equal("Heal", Game.Sent("RequestUseBonus").GetUtfString("bonusType"));
            Assert.Equal(1, Game.Sent("RequestUseBonus").GetInt("targetID"));
            GameServer.Push("ResponseUseBonus", GameServer.FromJson("{\"effectType\": 100, \"targetID\": 1, \"crystalCost\": 5, \"restoreData\": {\"restoredHP\": 40}}"));
            EngineLoop.Run(5);
            Assert.Equal(100, scout.CurrentHealth);
            Assert.Equal(45, GameSettings.Instance.Player.PlayerResources.CrystalMoney);
            Assert.Equal(45, mission.Battle.GetPlayer(1).Crystals);
        }
    }
}
