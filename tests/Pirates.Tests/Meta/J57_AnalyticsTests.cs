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
            PlayerData player = Game.StartGame(d =>
            {
                PlayerPrefs.SetInt("player_connected_first_time", 1);
                Tracked.Events.Clear();
            });

            Assert.Equal(player.PlayerID, Tracked.UserId);
            Assert.Equal(player.PlayerCharacter.level.ToString(), Tracked.UserProperties["_" + player.PlayerCharacter.ID]);
            Assert.Contains("player_connected", Tracked.Events);
        }
    }
}
