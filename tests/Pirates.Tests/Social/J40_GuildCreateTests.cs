using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J40_GuildCreateTests
    {
        [Fact]
        public void GuildCreatedFromTheTavernMakesThePlayerItsLeader()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                SocialIsland.Tavern(d);
                GameServer.Answer("RequestCreateGuild", SocialIsland.Json("{'gold': 700, 'guildID': 5}"));
                GameServer.Answer("RequestGuildMembers", SocialIsland.Json("{'membersData': [{'id': 1, 'heroName': 'Captain', 'trophy': 0, 'role': 'Leader'}]}"));
            }, SocialIsland.Guilds);
            IslandScene.Tap(Tavern.Instance.transform.position);
            IslandScene.MenuButton(IslandBuilding.MenuIconTypes.GuildInfo).CallMouseUpEvent();
            EngineLoop.Run(2);
            var guild = Assert.IsType<IslandGuild>(IslandWindowsManager.Instance.GetWindowOnTop());
            guild.CreateGuild.CallMouseUpEvent();
            var create = Assert.IsType<IslandGuildCreateFindManager>(IslandWindowsManager.Instance.GetWindowOnTop());
            EngineLoop.Run(2);

            create.CreateGuildData.GuildNameInput.value = "Sea Wolves";
            create.CreateGuildData.CreateGuildButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            var sent = Game.Sent("RequestCreateGuild");
            Assert.Equal("Sea Wolves", sent.GetUtfString("name"));
            Assert.Equal(2, sent.GetInt("levelRequired"));
            Assert.Equal(1, sent.GetInt("icon"));
            Assert.Equal(700, player.PlayerResources.Gold);
            Assert.Equal(5L, player.PlayerGuild.ID);
            Assert.Equal(ScoreDataGuild.PlayerTypes.Leader, player.PlayerGuild.PlayerType);
            Assert.NotNull(Tavern.Instance.GetComponentInChildren<GuildIconController>());
            var info = Assert.IsType<PlayerGuildInfoManager>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("Sea Wolves", info.GuildController.GuildName.text);
        }
    }
}
