using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Battle
{
    public class J31_AutoControlTests
    {
        [Fact]
        public void AutoControlPlaysMyTurnAndTheEnemyAIPlaysItsOwn()
        {
            MissionCreateObjects mission = BattleScene.MyTurn();
            var ui = Object.FindObjectOfType<MainUIAutocontrol>();
            ui.ButtonAutoControl.CallMouseUpEvent();

            Assert.True(ui.PlayerAutoControl);
            Assert.Equal(1, PlayerPrefs.GetInt("autobattle"));
            Assert.Equal("Healing", Game.Sent("RequestUseSkill").GetUtfString("skillType"));
            Assert.Equal(1, Game.Sent("RequestUseSkill").GetInt("targetID"));

            GameServer.Push("ResponseStartNextRound", GameServer.FromJson("{\"id\": 100}"));
            EngineLoop.Run(10);
            Assert.Equal(new[] { 101 }, Game.Sent("RequestAttack").GetIntArray("attackerIDs"));
            Assert.Equal(1, Game.Sent("RequestAttack").GetInt("targetID"));
        }
    }
}
