using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J45_ScoresTests
    {
        [Fact]
        public void ScoreWindowAsksTheLeagueAndShowsTheTopPlayersTab()
        {
            IslandScene.Start(d =>
            {
                d.GetSFSObject("account_data").PutInt("heroLevel", 2);
                PlayerPrefs.SetInt("heroLevel", 2);
                GameServer.Answer("RequestPlayerLeague", SocialIsland.Json("{'playerNotInLeague': true}"));
                GameServer.Answer("RequestTopPlayers", SocialIsland.Json("{'top_players_data': [{'id': 42, 'heroName': 'Bart', 'trophy': 120, 'rank': 1}, "
                    + "{'id': 1, 'heroName': 'Captain', 'trophy': 0, 'rank': 2}]}"));
            }, SocialIsland.Scores);
            IslandUIManager.Instance.Score.CallMouseUpEvent();
            Assert.True(IslandScene.RunTapping(() => IslandWindowsManager.Instance.GetWindowOnTop() is IslandScoreManager));
            Assert.NotNull(Game.Sent("RequestPlayerLeague"));
            var score = Assert.IsType<IslandScoreManager>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.True(score.IsShowed);
            Assert.Equal(LeagueTypes.Max, score.PlayerLeague);
            Assert.Equal(0f, score.LeagueObj.transform.localPosition.z); // not in a league: the panels come back from their -500 start depth

            score.TabPlayer.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.NotNull(Game.Sent("RequestTopPlayers"));
            ScoreItem[] rows = score.UIElement_TopPlayers.TopPlayersLoader.ParentObj.GetComponentsInChildren<ScoreItem>(true);
            Assert.Equal(new[] { "Bart", "Captain" }, rows.Select(r => r.Name.text).OrderBy(n => n));
        }

        [Fact]
        public void PvPTournamentTabListsTheLeaguesAndParticipateInALeagueAsksForTheBattle()
        {
            IslandScene.Start(d =>
            {
                d.GetSFSObject("account_data").PutInt("heroLevel", 5);
                PlayerPrefs.SetInt("heroLevel", 5);
                d.GetSFSArray("ships").AddSFSObject(SocialIsland.Json("{'id': 3, 'shipName': 'Wind', 'shipType': 'Scout', 'experience': 0, 'level': 1, "
                    + "'health': 100, 'currentHealth': 100, 'isDefence': 0, 'pointX': 0, 'pointY': 0}"));
                GameServer.Answer("RequestPlayerLeague", SocialIsland.Json("{'playerNotInLeague': true}"));
                GameServer.Answer("RequestTopPvPTournament", SocialIsland.Json("{'players': [{'n': 1, 'raiting': 30, 'id': 42, 'heroLevel': 4, 'heroName': 'Bart'}]}"));
            }, SocialIsland.Scores);
            IslandUIManager.Instance.PvPTournamentButton.CallMouseUpEvent();
            Assert.True(IslandScene.RunTapping(() => Object.FindObjectOfType<ScoreItemLeagueInfo>() != null));
            Assert.NotNull(Game.Sent("RequestTopPvPTournament"));
            var pvp = Object.FindObjectOfType<UIElement_Score_PvPTournamentInfo>();
            ScoreItemLeagueInfo[] leagues = pvp.LeaguesLoader.ParentObj.GetComponentsInChildren<ScoreItemLeagueInfo>(true);
            Assert.Equal(15, leagues.Length);
            Assert.Equal(LocalizationManager.GetText("Level") + "\n43 - 45", leagues[0].Name.text);
            Assert.Equal("League0", leagues[13].LeagueIcon.spriteName);
            Assert.Equal(LocalizationManager.GetText("Level") + "\n4 - 6", leagues[13].Name.text);
            Assert.True(leagues[13].Selection.activeSelf);
            Assert.Equal(new[] { "22", "20", "18" }, pvp.BonusReward.Select(r => r.Reward.text)); // League0's 2nd division: places 40-42
            Assert.Equal("Bart", pvp.TopPlayersLoader.ParentObj.GetComponentInChildren<ScoreItem>(true).Name.text);

            pvp.Button_Participate.CallMouseUpEvent();
            Assert.NotNull(Game.Sent("RequestStartPvPTournamentBattle"));
        }
    }
}
