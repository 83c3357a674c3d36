using System.Linq;
using melritec.unity.advertising;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.adspawner;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J54_AdsTests
    {
        [Fact]
        public void AdChestOnTheIslandOffersARewardedVideoAndWithNoVideoAvailableThePlayerIsTold()
        {
            Game.StartGame();
            AdSpawner spawner = null;
            IslandScene.Load(() => spawner = SceneSetup.Add<AdSpawner>(), () => Object.FindObjectOfType<AdObject>() != null);
            Assert.Equal(AdvertisingManager.TimeBound.TO_INFINITE, AdvertisingManager.Instance.TimeBoundOtherLanguages.Bound[0].StopAtMinute);
            Assert.Equal(300, AdvertisingManager.Instance.TimeBoundOtherLanguages.Bound[0].RepeatPeriod);

            Object.FindObjectOfType<AdObject>().SendMessage("OnMouseUpAsButton");
            EngineLoop.Run(5);
            Assert.True(spawner.LauchFromSpawner);
            var approve = Assert.IsType<WindowApproveRewardedVideo>(IslandWindowsManager.Instance.GetWindowOnTop());
            int asked = GameServer.Requests.Count(r => r.Name == "RequestGetMysteryBoxReward");
            approve.AcceptButton.CallMouseUpEvent();
            EngineLoop.Run(20);

            Assert.False(AdvertisingManager.Instance.VideoInitialized);
            Assert.True(IslandScene.Shows("RewardedVideoFailed"));
            Assert.Equal(asked, GameServer.Requests.Count(r => r.Name == "RequestGetMysteryBoxReward"));
        }
    }
}
