using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J50_AchievementsTests
    {
        // The achievements window's row prefab: "Title", "Progress" and "Collect".
        internal static void AchievementsPrefab()
        {
            GameObject row = IslandWindowsManager.Instance.AchivementWindowPrefab.ItemPrefab;
            foreach (string name in new[] { "Title", "Progress" })
                SceneSetup.Prefab<UILabel>(name).transform.SetParent(row.transform, false);
            SceneSetup.Prefab<UIButtonClick>("Collect").transform.SetParent(row.transform, false);
        }

        [Fact]
        public void CollectingAReachedAchievementLevelSendsItsTypeAndTakesTheServersCrystals()
        {
            // A new session: the values an earlier test left unanswered sit in AchivementData's static send queue.
            ((System.Collections.Generic.Queue<AchivementToServer>)typeof(AchivementData).GetField("m_AchivementsToServer",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            PlayerData player = Game.StartGame(d => d.PutSFSArray("player_achivemtnts", GameServer.FromJson(
                "{\"a\": [{\"achivementType\": \"Progressive\", \"value\": 1, \"rewardTakenLevel\": 0}]}").GetSFSArray("a")));
            IslandScene.Load(AchievementsPrefab);
            IslandUIManager.Instance.Achievements.CallMouseUpEvent();
            EngineLoop.Run(2);
            var screen = Assert.IsType<IslandAchievementsScreen>(IslandWindowsManager.Instance.GetWindowOnTop());
            Transform row = screen.ItemsGrid.transform.GetChild(0);
            Assert.Equal("1/5", row.Find("Progress").GetComponent<UILabel>().text);
            UIButtonClick collect = row.Find("Collect").GetComponent<UIButtonClick>();
            Assert.True(collect.gameObject.activeSelf);

            GameServer.AnswerOnce("RequestGetAchivementReward", GameServer.FromJson("{\"crystals\": 100}"));
            collect.CallMouseUpEvent();
            EngineLoop.Run(2);

            Assert.Equal("Progressive", Game.Sent("RequestGetAchivementReward").GetUtfString("achivementType"));
            Assert.Equal(100, player.PlayerResources.CrystalMoney);
            Assert.Equal(0, player.PlayerAchivements[0].ClaimReward);
            Assert.False(screen.ItemsGrid.transform.GetChild(0).Find("Collect").gameObject.activeSelf);

            AchivementData.SetProgressToAchivement(AchivementTypes.Progressive, 5);
            EngineLoop.Run(2);
            Assert.Equal(5, Game.Sent("RequestUpAchivementValue").GetInt("value"));
            Assert.Equal(2, player.PlayerAchivements[0].Level);
            Assert.Equal(1, player.PlayerAchivements[0].ClaimReward);
        }
    }
}
