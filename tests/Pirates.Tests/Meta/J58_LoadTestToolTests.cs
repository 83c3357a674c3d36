using System.Linq;
using System.Reflection;
using melritec.unity.pirates;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J58_LoadTestToolTests
    {
        [Fact]
        public void ToolConnectsItsPlayersOneAfterAnotherAndEachSendsRandomRequests_TheGamesOwnConnectionIsStillAnswered()
        {
            Game.StartGame();
            int sent = GameServer.Requests.Count;
            var tool = SceneSetup.Add<TestRequests>("TestRequests", t => t.PlayerCount = 3);
            EngineLoop.Run(50);

            string shown = (string)typeof(TestRequests).GetField("m_Text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            Assert.Equal("Connected: 1\nConnected: 2\nConnected: 3\n", shown);
            Assert.Equal("request_test2", GameServer.Login.UserName);
            Assert.True(GameServer.Requests.Skip(sent).Select(r => r.Name).Distinct().Count() > 5);

            bool answered = false;
            GameSettings.Instance.Player.RequestServerTime(data => answered = true);
            EngineLoop.Run(2);
            Assert.True(answered);
        }
    }
}
