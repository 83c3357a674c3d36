using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J30_BattleTimeTests
    {
        [Fact]
        public void BoughtTimeExtendsTheBattleAndTheElapsedTimerAsksToFinish()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            var timer = Object.FindObjectOfType<UITimerInfoBuyTime>();
            Assert.InRange(timer.LeftSeoconds, 595, 600);
            timer.BuyTimeButton.CallMouseUpEvent();
            ((InformationWindowOkClose)BattleWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.CallMouseUpEvent();

            Assert.NotNull(Game.Sent("RequestTimeUp"));
            GameServer.Push("ResponseTimeUp", GameServer.FromJson("{\"playerID\": 1, \"leftTime\": 660, \"useAmountLeft\": 0, \"crystalCost\": 5}"));
            EngineLoop.Run(20);
            Assert.Equal(45, GameSettings.Instance.Player.PlayerResources.CrystalMoney);
            Assert.False(timer.BuyTimeButton.GetComponent<Collider>().enabled);
            Assert.InRange(timer.LeftSeoconds, 600, 660);

            Assert.Null(Game.Sent("RequestFinishBattle"));
            EngineLoop.Run(700, 1f);
            Assert.NotNull(Game.Sent("RequestFinishBattle"));
        }
    }
}
