using System;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.tabs.dailyLogin;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J49_DailyRewardsTests
    {
        [Fact]
        public void TakingTodaysMonthlyRewardCreditsItMarksTheDayAndShowsTheRewardWindow()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            PlayerData player = IslandScene.Start();
            TabObjectMonthlyLogin tab = IslandScene.DailyTab<TabObjectMonthlyLogin>();
            Assert.True(tab.IsShowing);
            Assert.True(tab.ButtonActiveEffect.activeSelf);

            GameServer.AnswerOnce("RequestGetMonthlyLoginReward", GameServer.FromJson(
                "{\"takeCount\": 1, \"rewards\": [{\"rewardType\": \"Resource\", \"rewardID\": 1, \"amount\": 100}]}"));
            tab.Button_TakeReward.CallMouseUpEvent();
            EngineLoop.Run(2);

            Assert.NotNull(Game.Sent("RequestGetMonthlyLoginReward"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.Equal(1, player.PlayerCharacter.MonthlyLogin);
            Assert.InRange(player.PlayerCharacter.MonthlyRewardDate, now, now + 3600000L);
            Assert.False(tab.IsActionAvailable());
            Assert.False(tab.ButtonActiveEffect.activeSelf);
            var window = Assert.IsType<UILoginRewardWindow>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("100", window.InstantiateRoot.GetComponentInChildren<UILoginReward>().Amount.text);
        }
    }
}
