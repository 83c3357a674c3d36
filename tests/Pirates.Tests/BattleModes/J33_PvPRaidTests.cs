using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J33_PvPRaidTests
    {
        [Fact]
        public void RaidLooksAroundThenBeginsAndPaysTheWinReward()
        {
            PvPMission mission = Modes.Start<PvPMission>("Enemy_island", Modes.Data("PvPMission"), typeof(UIPvPInfo), typeof(PvPUI));
            var info = Object.FindObjectOfType<UIPvPInfo>();
            var ui = Object.FindObjectOfType<PvPUI>();
            Assert.Equal(("200", "12", "(-7)"), (info.RumRewardText.text, info.TrophyText.text, info.TrophyLostText.text));
            Assert.True(ui.EnableButtonNextEnemy);

            float start = Time.time;   // 30 s to look around the island
            Assert.True(EngineLoop.RunUntil(() => Game.Sent("RequestBeginBattle") != null, 310));
            Assert.InRange(Time.time - start, 29.5f, 30.5f);
            GameServer.Push("ResponseBeginBattle", GameServer.FromJson("{\"endBattleDate\": 0}"));
            EngineLoop.Step();
            Assert.True(mission.Battle.IsBattleBegun);
            Assert.False(ui.EnableButtonNextEnemy);

            GameServer.Push("ResponseFinishBattle", GameServer.FromJson(@"{""finishResult"": 0, ""finishReason"": 0, ""takenStars"": 2,
                ""winReward"": {""gold"": 300, ""rum"": 200, ""trophy"": 12},
                ""playersData"": [{""id"": 1, ""experience"": 5, ""level"": 1, ""ships"": []}, {""id"": 7, ""experience"": 0, ""level"": 3, ""ships"": []}]}"));
            EngineLoop.Run(15);

            var player = GameSettings.Instance.Player;
            Assert.Equal((1300, 650, 12, 1), (player.PlayerResources.Gold, player.PlayerResources.Rum, player.PlayerResources.Trophy, player.PlayerMissionsData.PvPMissionOpen));
            UIResultScreen result = Object.FindObjectOfType<UIResultScreen>();
            Assert.Equal(("300", "200", "12"), (result.GoldCount.text, result.RumCount.text, result.TrophyCount.text));
            Assert.Equal(2, result.Stars.Count(s => s.activeSelf));
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void NextEnemyLooksForAnotherIslandBeforeTheBattleBegins()
        {
            Modes.Start<PvPMission>("Enemy_island", Modes.Data("PvPMission"), typeof(UIPvPInfo), typeof(PvPUI));
            var ui = Object.FindObjectOfType<PvPUI>();
            ui.ButtonNextEnemy.CallMouseUpEvent();
            Assert.Equal((int)ResourceTypes.Rum, Game.Sent("RequestStartNextPvPBattle").GetInt("currency"));

            ISFSObject next = Modes.Data("PvPMission");
            next.GetSFSObject("resources").PutInt("rum", 400);
            GameServer.Push("ResponseStartBattle", next);
            EngineLoop.Step();
            Assert.Null(Object.FindObjectOfType<PvPMission>());   // Enemy_island loaded again, for the next island
            Assert.Same(next, MissionCreateObjects.BattleData);
            Assert.Equal(400, GameSettings.Instance.Player.PlayerResources.Rum);
        }
    }
}
