using melritec.pirates.island.dailyreward.timelogin;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.tabs.dailyLogin;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Start
{
    public class J3_TimeLoginRewardTests
    {
        [Fact]
        public void CollectingAnEnabledTimeLoginRewardGivesItsGoldAndShowsTheRewardWindow()
        {
            PlayerData player = IslandScene.Start();
            TimeLoginItem item = TimeLoginController.Instance.GetItem(1);
            Assert.False(item.IsEnabled);
            EngineLoop.Run(61, 1f);
            Assert.True(item.IsEnabled);

            var tab = IslandScene.DailyTab<TabObjectTimeLogin>();
            GameServer.AnswerOnce("RequestGetTimeLoginReward", GameServer.FromJson(
                "{\"timeLogins\": [{\"id\": 1, \"expired\": 1800000000000, \"rewards\": [{\"rewardType\": \"Resource\", \"rewardID\": 1, \"amount\": 100}]}]}"));
            tab.CollectButton.CallMouseUpEvent();
            EngineLoop.Run(2);

            Assert.NotNull(Game.Sent("RequestGetTimeLoginReward"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.True(item.IsObtained);
            Assert.True(TimeLoginManager.IsRewardTaken(1));
            var window = Assert.IsType<UILoginRewardWindow>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("100", window.InstantiateRoot.GetComponentInChildren<UILoginReward>().Amount.text);
        }
    }
}
