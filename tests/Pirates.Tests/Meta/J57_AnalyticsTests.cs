using melritec.unity.analytics;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using UnityEngine;
using Xunit;
using Tracked = SA.AndroidNative.Firebase.Analytics;

namespace Pirates.Tests.Meta
{
    public class J57_AnalyticsTests
    {
        [Fact]
        public void ReturningPlayerIsTrackedThroughFirebaseWithHisIdAndEventsKeepTheirParams()
        {
            Game.Reset();
            PlayerPrefs.SetInt("player_connected_first_time", 1);
            Tracked.Events.Clear();
            Game.BuildStartScene();
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island", 600));
            PlayerData player = GameSettings.Instance.Player;

            Assert.Equal(player.PlayerID, Tracked.UserId);
            Assert.Equal(player.PlayerCharacter.level.ToString(), Tracked.UserProperties["_" + player.PlayerCharacter.ID]);
            Assert.Contains("player_connected", Tracked.Events);

            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), "fill_gold", "5", "45");
            Analytics.TrackCurrencyAccrualAnalytics(100, "gold", Analytics.AccuralTypes.Earned);
            Assert.Contains("use_crystals param1=fill_gold param2=5 param3=45", Tracked.Events);
            Assert.Contains("CurrencyAccrual amount=100 currencyName=gold accuralType=1", Tracked.Events);
        }
    }
}
