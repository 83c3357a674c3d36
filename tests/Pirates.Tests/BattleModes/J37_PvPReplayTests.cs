using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J37_PvPReplayTests
    {
        // The log: create at 0 s, the raider enters at 2 s, the battle begins at 3 s, the raider moves at 5 s, finish at 9 s.
        [Fact]
        public void ReplayPlaysTheLogInOrderAndTimeThenGoesBackToTheIsland()
        {
            PvPMissionReplay replay = Modes.Start<PvPMissionReplay>("Enemy_Island_replay", Modes.Data("PvPReplay"), typeof(UIPvPReplayInfo), typeof(PvPReplayUI));
            float start = Time.time;
            var ui = Object.FindObjectOfType<PvPReplayUI>();
            var info = Object.FindObjectOfType<UIPvPReplayInfo>();
            Assert.Equal("00:09", ui.ReplayDurationTime.text);
            Assert.Empty(replay.Battle.GetPlayer(7).GetShips());

            Assert.True(EngineLoop.RunUntil(() => replay.Battle.GetPlayer(7).GetShips().Count > 0, 40));
            Assert.InRange(Time.time - start, 1.9f, 2.3f);
            Ship raider = replay.Battle.GetPlayer(7).GetShip(72);
            Assert.Equal(new Point(1, 4), raider.MapPosition);
            Assert.StartsWith("00:2", info.TimerLabel.text);
            Assert.True(EngineLoop.RunUntil(() => info.TimerLabel.text == "03:00", 40));
            Assert.InRange(Time.time - start, 2.9f, 3.5f);
            Assert.True(EngineLoop.RunUntil(() => raider.MapPosition == new Point(3, 4), 60));
            Assert.InRange(Time.time - start, 5f, 8f);

            ui.ButtonToIsland.CallMouseUpEvent();
            Object.FindObjectOfType<InformationWindowOkClose>().ButtonOkHandler.CallMouseUpEvent();
            EngineLoop.Step();
            Assert.Equal("Player_island", EngineLoop.LoadedLevel);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }

        // The log is the raider's: a raid lost (all its ships) is shown to me, the defender, as my win; Replay plays it again.
        [Fact]
        public void ReplayEndsWithTheDefendersResultAndCanBeWatchedAgain()
        {
            Modes.Start<PvPMissionReplay>("Enemy_Island_replay", Modes.Data("PvPReplay"), typeof(UIPvPReplayInfo), typeof(PvPReplayUI));
            PvPMissionReplay.REPLAY_ID = 42;
            UIResultScreen prefab = BattleWindowsManager.Instance.ResultScreenPrefab;
            prefab.ButtonOkText.transform.SetParent(prefab.OkButton.transform, false);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<UIResultScreen>() != null, 150));
            UIResultScreen result = Object.FindObjectOfType<UIResultScreen>();
            Assert.Equal((LocalizationManager.GetText("FinishResultBattleWin"), LocalizationManager.GetText("FinishReasonObjectivesComplete"), "7"), (result.WindowTitle.text, result.CapturedText.text, result.TrophyCount.text));
            var replay = System.Array.Find(result.GetComponentsInChildren<UIButtonClick>(), b => b.GetComponentInChildren<UILabel>()?.text == "Replay");
            replay.CallMouseUpEvent();
            Assert.Equal(42, Game.Sent("RequestBattleReplay").GetInt("reportID"));
            GameServer.Push("ResponseBattleReplay", Modes.Data("PvPReplay"));
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Enemy_Island_replay" && MissionCreateObjects.BattleData != null, 5));
        }
    }
}
