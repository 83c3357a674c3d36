using melritec.unity;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.UI.UIInfo;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.BattleModes
{
    public class J35_PvPTournamentTests
    {
        [Fact]
        public void TournamentBattleShowsNoRewardAndEndsWithTheResultOnly()
        {
            PvPTournamentMission mission = Modes.Start<PvPTournamentMission>("PvPTournament_map", Modes.Data("PvPTournament"), typeof(UIPvPTournamentInfo), typeof(MainUIAttackSelection));
            var info = Object.FindObjectOfType<UIPvPTournamentInfo>();
            EngineLoop.Run(2);
            Assert.False(info.RewardMoney.gameObject.activeSelf);
            Assert.Equal("00:30", info.TimerLabel.text);

            GameServer.Push("ResponseFinishBattle", GameServer.FromJson(@"{""finishResult"": 0, ""finishReason"": 5,
                ""playersData"": [{""id"": 1, ""experience"": 30, ""level"": 1, ""ships"": []}, {""id"": 8, ""experience"": 0, ""level"": 4, ""ships"": []}]}"));
            EngineLoop.Run(15);

            UIResultScreen result = Object.FindObjectOfType<UIResultScreen>();
            Assert.Equal(LocalizationManager.GetText("FinishReasonOtherPlayerLeaveBattle"), result.CapturedText.text);
            Assert.False(result.GoldRoot.activeSelf || result.TrophyRoot.activeSelf || result.RumRoot.activeSelf);
            Assert.Equal(30, melritec.unity.pirates.GameSettings.Instance.Player.PlayerCharacter.experience);
            Assert.DoesNotContain(EngineLoop.Logs, l => l.StartsWith("Exception"));
        }
    }
}
