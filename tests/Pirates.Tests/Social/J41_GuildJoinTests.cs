using System.Linq;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J41_GuildJoinTests
    {
        internal const string Guild = "{'id': 5, 'name': 'Sea Wolves', 'description': 'Arr', 'type': 'Opened', 'playerCount': 1, 'levelReq': 1, "
            + "'raiting': 120, 'tournamentRaiting': 0, 'icon': 1, 'iconFG': 1, 'iconBG': 1}";

        internal static IslandGuildCreateFindManager OpenSearch()
        {
            IslandScene.Tap(Tavern.Instance.transform.position);
            IslandScene.MenuButton(IslandBuilding.MenuIconTypes.GuildInfo).CallMouseUpEvent();
            EngineLoop.Run(2);
            ((IslandGuild)IslandWindowsManager.Instance.GetWindowOnTop()).FindGuild.CallMouseUpEvent();
            EngineLoop.Run(2);
            return (IslandGuildCreateFindManager)IslandWindowsManager.Instance.GetWindowOnTop();
        }

        [Fact]
        public void RecommendedGuildShowsItsMembersAndThePlayerJoinsIt()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                SocialIsland.Tavern(d);
                GameServer.Answer("RequestRecomendedGuilds", SocialIsland.Json("{'guildsData': [" + Guild + "]}"));
                GameServer.Answer("RequestGuildMembers", SocialIsland.Json(
                    "{'membersData': [{'id': 42, 'heroName': 'Bart', 'trophy': 120, 'role': 'Leader', 'connected': 1}]}"));
            }, () => { SocialIsland.Guilds(); SocialIsland.Chat(); });
            IslandGuildCreateFindManager search = OpenSearch();
            Assert.NotNull(Game.Sent("RequestRecomendedGuilds"));
            ScoreItemGuild row = search.FindGuildData.FindGuildLoader.ParentObj.GetComponentInChildren<ScoreItemGuild>(true);
            Assert.Equal("Sea Wolves", row.Name.text);

            row.GetComponent<UIButtonClick>().CallMouseUpEvent();
            EngineLoop.Run(2);
            GuildTopPlayersController panel = search.FindGuildData.GuildPlayersController;
            Assert.Equal(5L, Game.Sent("RequestGuildMembers").GetLong("guildID"));
            Assert.Equal("Bart", panel.GuildPlayersLoader.ParentObj.GetComponentsInChildren<ScoreItem>(true).Single().Name.text);

            panel.EnterGuildButton.CallMouseUpEvent();
            Assert.Equal(5L, Game.Sent("RequestJoinToGuild").GetLong("guildId"));
            SocialIsland.ServerJoins("5");
            GameServer.Push("ResponseJoinToGuild", SocialIsland.Json("{'Joined': true}"));
            EngineLoop.Run(2);
            Assert.Equal("Sea Wolves", player.PlayerGuild.GuildName);
            Assert.Equal(ScoreDataGuild.PlayerTypes.Member, player.PlayerGuild.PlayerType);
            ChatMessageItem joined = ChatManager.Instance.TabGuildContent.ItemsParent.GetComponentsInChildren<ChatMessageItem>(true).Single();
            Assert.Equal(string.Format(LocalizationManager.GetText("GuildPlayerJoined"), "Captain"), joined.SenderMessage.text);
            Assert.True(Assert.IsType<PlayerGuildInfoManager>(IslandWindowsManager.Instance.GetWindowOnTop()).IsShowed);
        }
    }
}
