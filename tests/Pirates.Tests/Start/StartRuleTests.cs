using System.Linq;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Start
{
    public class StartRuleTests
    {
        static bool LevelLoaded()
        {
            return EngineLoop.RunUntil(() => EngineLoop.LoadedLevel != null, 600);
        }

        [Fact]
        public void SavedBattleLoadsTheBattleSceneOfItsMissionType()
        {
            Game.StartGame(d => d.PutSFSObject("battle_save_data", GameServer.FromJson("{\"missionType\": 3}")), () => EngineLoop.LoadedLevel != null);
            Assert.Equal("Enemy_island", EngineLoop.LoadedLevel);
            Assert.Equal((int)MissionTypes.PvPMission, MissionCreateObjects.BattleData.GetInt("missionType"));
        }

        [Fact]
        public void PlayerUnderAttackSeesTheTimerWindowAndTheDataIsAskedAgain()
        {
            Game.Reset();
            GameServer.AnswerOnce("RequestFullPlayerData", GameServer.FromJson("{\"PlayerOnAttack\": true, \"leftSeconds\": 20}"));
            Game.BuildStartScene();
            EngineLoop.RunUntil(() => InformationWindowsManager.Instance.GetWindowOnTop() is InformationWindowTimer);
            var wnd = (InformationWindowTimer)InformationWindowsManager.Instance.GetWindowOnTop();
            Assert.Equal("Your island is under attack", wnd.Title.text);
            Assert.Equal("00:00:20", wnd.TimerLabel.text);
            Assert.True(LevelLoaded());
            Assert.Equal("Player_island", EngineLoop.LoadedLevel);
            Assert.Equal(2, GameServer.Requests.Count(r => r.Name == "RequestFullPlayerData"));
            Assert.True(Time.time >= 25f);
        }

        [Fact]
        public void LowMemoryWindowComesFirstAndTheStartGoesOnAfterOk()
        {
            Game.Reset();
            SystemInfo.systemMemorySize = 512;
            Game.BuildStartScene();
            EngineLoop.Run(5);
            var wnd = Assert.IsAssignableFrom<InformationWindowOk>(InformationWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("Low memory", wnd.Title.text);
            Assert.Null(GameServer.Login);
            Assert.Equal(1, PlayerPrefs.GetInt("lmshow", 0));
            wnd.ButtonOkHandler.CallMouseUpEvent();
            Assert.True(LevelLoaded());
            Assert.Equal("Player_island", EngineLoop.LoadedLevel);
        }
    }
}
