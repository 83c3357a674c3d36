using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Start
{
    public class J2_ConnectionFaultsTests
    {
        static InformationWindowOk Top()
        {
            return Assert.IsAssignableFrom<InformationWindowOk>(InformationWindowsManager.Instance.GetWindowOnTop());
        }

        [Fact]
        public void NewVersionLoginErrorShowsTheStoreLinkOtherFaultsTheReconnectWindowWhichConnectsAgain()
        {
            Game.Reset();
            GameServer.RefuseLogin(200, "market://details?id=new");
            Game.BuildStartScene();
            EngineLoop.Run(3);
            var link = Assert.IsType<InformationWindowLink>(Top());
            Assert.Equal("New version", link.Title.text);
            link.ButtonOkHandler.CallMouseUpEvent();
            Assert.Equal("market://details?id=new", Assert.Single(EngineLoop.OpenedUrls));
            Assert.Null(Game.Sent("RequestFullPlayerData"));

            Game.Reset();
            GameServer.RefuseLogin(2, "Bad login");
            Game.BuildStartScene();
            EngineLoop.Run(3);
            Assert.Equal("Connection lost", Assert.IsType<InformationWindowOk>(Top()).Title.text);

            Game.Reset();
            GameServer.RefuseConnect = true;
            Game.BuildStartScene();
            EngineLoop.Run(3);
            Assert.Null(GameServer.Login);
            GameServer.RefuseConnect = false;
            Top().ButtonOkHandler.CallMouseUpEvent();
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island"));
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, GameServer.Login.UserName);
            Assert.Equal(0, InformationWindowsManager.Instance.ShowedWindowsCount);
        }

        [Fact]
        public void LostConnectionShowsTheReloadWindowWhichClearsTheSingletonsAndLoadsTheStartLevel()
        {
            Game.StartGame();
            GameServer.Drop("timeout");
            EngineLoop.Run(1);
            Assert.Equal("Connection lost", Top().Title.text);

            Game.StartGame();
            GameServer.Drop("idle");
            EngineLoop.Run(1);
            Assert.Equal("Disconnected", Top().Title.text);
            Top().ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Run(1);
            Assert.Equal("0", EngineLoop.LoadedLevel);
            Assert.Null(GameObject.Find("GameSettingsGO"));
        }

        [Fact]
        public void KeepAliveGoesOutEvery30SecondsAndAnUnansweredOneDisconnectsAfter10()
        {
            PlayerData player = Game.StartGame();
            EngineLoop.Run(31, 1f);
            Assert.NotNull(Game.Sent("RequestKeepAlive"));
            Assert.Null(InformationWindowsManager.Instance.GetWindowOnTop());

            GameServer.DataFolder = null;
            GameServer.Requests.Clear();
            EngineLoop.Run(30, 1f);
            Assert.NotNull(Game.Sent("RequestKeepAlive"));
            Assert.True(player.IsConnected);
            EngineLoop.Run(11, 1f);
            Assert.False(player.IsConnected);
            Assert.Equal("Connection lost", Top().Title.text);
        }
    }
}
