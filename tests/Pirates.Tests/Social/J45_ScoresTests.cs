using System.Linq;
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

            score.TabPlayer.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.NotNull(Game.Sent("RequestTopPlayers"));
            ScoreItem[] rows = score.UIElement_TopPlayers.TopPlayersLoader.ParentObj.GetComponentsInChildren<ScoreItem>(true);
            Assert.Equal(new[] { "Bart", "Captain" }, rows.Select(r => r.Name.text).OrderBy(n => n));
        }
    }
}
