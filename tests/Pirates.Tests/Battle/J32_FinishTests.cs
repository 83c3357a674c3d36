using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J32_FinishTests
    {
        [Fact]
        public void FinishShowsTheResultAndRewardsThenOkGoesHome()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            PlayerData player = GameSettings.Instance.Player;
            int gold = player.PlayerResources.Gold;
            GameServer.Push("ResponseFinishBattle", GameServer.FromJson("{\"finishResult\": 0, \"finishReason\": 0, \"winReward\": {\"gold\": 100}, \"mission\": 2," +
                "\"playersData\": [{\"id\": 1, \"experience\": 40, \"level\": 1, \"skillPoints\": 0, \"ships\": [" +
                "{\"id\": 1, \"health\": 100, \"currentHealth\": 60, \"experience\": 20, \"level\": 1}, {\"id\": 2, \"health\": 150, \"currentHealth\": 150, \"experience\": 20, \"level\": 1}]}," +
                "{\"id\": 100, \"experience\": 0, \"level\": 1, \"ships\": [{\"id\": 101, \"health\": 100, \"currentHealth\": 0}]}]}"));
            EngineLoop.Run(20);

            var result = Object.FindObjectOfType<UIResultScreen>();
            Assert.Equal("100", result.GoldCount.text);
            Assert.Equal(gold + 100, player.PlayerResources.Gold);
            Assert.Equal(2, player.PlayerMissionsData.SingleMissionsOpen);
            Assert.Equal(20, player.GetUnit(1).experience);
            Assert.Equal(40, player.PlayerCharacter.experience);
            result.OkButton.CallMouseUpEvent();
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island", 50));
        }
    }
}
