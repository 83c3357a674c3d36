using melritec.unity.pirates.Battle;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J46_ReportsTests
    {
        internal const string Report = "{'id': 9, 'attacker_id': 42, 'attackerName': 'Bart', 'result': 1, 'attackerTrophyCount': 120, "
            + "'attackerTakenTrophy': 5, 'attackerTakenStars': 2, 'attackerTakenAwards': 300, 'attackerTakenRum': 100, 'wasVisit': 0, "
            + "'revanged': 0, 'attackDate': 1699999000000, 'log': 77, 'attackerShips': ''}";

        static IslandReportItem OpenReport()
        {
            IslandUIManager.Instance.Report.CallMouseUpEvent();
            EngineLoop.Run(5);
            var report = (IslandReportManager)IslandWindowsManager.Instance.GetWindowOnTop();
            return report.ReportList[0];
        }

        [Fact]
        public void DefenceReportIsMarkedViewedAndItsRevengeStartsTheBattle()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                d.GetSFSArray("player_reports").AddSFSObject(SocialIsland.Json(Report));
                GameServer.Answer("RequestSetViewedDefenceReports", SocialIsland.Json("{}"));
            }, SocialIsland.ReportPrefab);
            IslandReportItem item = OpenReport();
            Assert.Equal("Bart", item.UserName.text);
            Assert.Equal("300", item.Gold.text);
            Assert.NotNull(Game.Sent("RequestSetViewedDefenceReports"));
            Assert.Equal(0, ReportData.IsUnvisitedReports);

            item.MenuButton.CallMouseUpEvent();
            SocialIsland.PopupButton("Revenge").CallMouseUpEvent();
            Assert.Equal(42, Game.Sent("RequestStartPVPRevange").GetInt("enemyId"));
            GameServer.Push("ResponseStartBattle", SocialIsland.Json("{'missionType': 3}"));
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Enemy_island"));
            Assert.True(player.PlayerReportData[0].WasRevanged);
            Assert.Equal(3, MissionCreateObjects.BattleData.GetInt("missionType"));
        }
    }
}
