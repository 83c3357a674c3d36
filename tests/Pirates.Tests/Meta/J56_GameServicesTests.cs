using System;
using System.Linq;
using melritec.unity;
using melritec.unity.gameservices;
using melritec.unity.localnotifications;
using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J56_GameServicesTests
    {
        [Fact]
        public void DeviceIdLogsThePlayerInServicesConnectRemindersAreScheduledAndNoPushIdWithoutAPushService()
        {
            PlayerData player = IslandScene.Start();

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameServiceManager.DeviceID());
            Assert.Equal(GameServiceManager.DeviceID(), GameServer.Login.UserName);
            Assert.Equal(GameServiceManager.DeviceID(), player.PlayerID);
            Assert.True(GameServiceManager.IsConnected());
            var reminder = LocalNotificationManager.Instance.Scheduled.Single(n => n.Type == NotificationTypes.FewHours);
            Assert.Equal("Captain", reminder.TitleParam);
            Assert.InRange(reminder.FireDate, DateTime.Now.AddHours(3.9), DateTime.Now.AddHours(4));
            Assert.Contains(LocalNotificationManager.Instance.Scheduled, n => n.Type == NotificationTypes.ThreeWeeks);
            Assert.Null(Game.Sent("RequestRegisterNotificationsID"));
        }
    }
}
