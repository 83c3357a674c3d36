using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J48_QuestsTests
    {
        internal static UIQuestItem ShownQuest()
        {
            return Object.FindObjectOfType<UIQuestItem>();
        }

        // Back from a battle that finished quest 1: the island asks for the progress and opens the quests window.
        internal static PlayerData QuestDoneInBattle()
        {
            PlayerData player = Game.StartGame();
            IslandManager.WasInBattle = true;
            GameServer.AnswerOnce("RequestQuestsProgress", GameServer.FromJson("{\"questsData\": [{\"questID\": 1, \"reachedValue\": 1}]}"));
            IslandScene.Load(null, () => IslandWindowsManager.Instance.GetWindowOnTop() is DailyLoginTabsManager);
            EngineLoop.Run(5);
            return player;
        }

        [Fact]
        public void QuestDoneInBattleOpensTheQuestsWindowAndClaimingGivesItsReward()
        {
            PlayerData player = QuestDoneInBattle();

            Assert.NotNull(Game.Sent("RequestQuestsProgress"));
            Assert.Equal(1, player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount);
            UIQuestItem quest = ShownQuest();
            Assert.Equal("100x", quest.RewardAmountLabel.text);
            Assert.True(quest.ClaimBtn.gameObject.activeSelf);
            Assert.False(quest.ShowBtn.gameObject.activeSelf);

            GameServer.AnswerOnce("RequestObtainQuestReward", GameServer.FromJson(
                "{\"questID\": 1, \"rewardAmount\": 100, \"rewardClass\": \"Resources\", \"rewardType\": \"Gold\"}"));
            quest.ClaimBtn.CallMouseUpEvent();
            EngineLoop.Run(20);

            Assert.Equal(1, Game.Sent("RequestObtainQuestReward").GetInt("questID"));
            Assert.Equal(1100, player.PlayerResources.Gold);
            Assert.Equal(0, player.PlayerQuests.PlayerQuestsController.NotifyCompleteQuestsCount);
            Assert.False(player.PlayerQuests.PlayerQuestsController.HasData());
            Assert.True(ShownQuest() == null);
        }
    }
}
