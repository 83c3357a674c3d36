using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J42_GuildHelpTests
    {
        [Fact]
        public void ItemAskedForInTheGuildChatIsGivenToTheMember()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                SocialIsland.Member(d, "Member");
                GameServer.AnswerOnce("RequestPublicChatHistory", SocialIsland.Json("{'chatData': []}"));
                GameServer.AnswerOnce("RequestPublicChatHistory", SocialIsland.Json("{'chatData': ['Bart/3/Board/42/5']}"));
                GameServer.Answer("RequestSendItemToGuildMember", SocialIsland.Json("{'removeItemType': 'Board', 'itemCount': 1}"));
            }, () => { SocialIsland.GuildIcons(); SocialIsland.Chat(); });
            SocialIsland.ServerJoins("5");
            Assert.Equal("5", Game.Sent("RequestPublicChatHistory").GetUtfString("roomName"));
            GuildChatTab guild = ChatManager.Instance.TabGuildContent;
            var ask = guild.ItemsParent.GetComponentsInChildren<GuildAskItemChatMessageItem>(true).Single();

            ask.SendButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            var sent = Game.Sent("RequestSendItemToGuildMember");
            Assert.Equal(42, sent.GetInt("reciverID"));
            Assert.Equal("Board", sent.GetUtfString("itemType"));
            Assert.Equal(1, player.PlayerInventory.GetInventoryItem(InventoryItemType.Board).Count);
            Assert.NotEqual("", PlayerPrefs.GetString("give_time", ""));
            Assert.Equal("1/1", ask.ProgressLabel.text);
        }

        [Fact]
        public void ReinforcementAskedForComesBackFromTheGuildRoomAndAMemberSendsAShip()
        {
            IslandScene.Start(d =>
            {
                SocialIsland.Member(d, "Member");
                GameServer.Answer("RequestPublicChatHistory", SocialIsland.Json("{'chatData': []}"));
            }, () =>
            {
                SocialIsland.GuildIcons();
                SocialIsland.Chat();
                IslandWindowsManager.Instance.SendUnitWindowPrefab.PlayerUnitPrefab.gameObject.AddComponent<UIButtonClick>(); // clickable unit views
            });
            SocialIsland.ServerJoins("5");
            var smartFox = Object.FindObjectOfType<SFSResponseReciver>().SmartFoxObj;
            string written = null;
            smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, e => written = (string)e.Params["message"]);
            Island.VillaIsland.ClickMenu(Tavern.Instance, IslandBuilding.MenuIconTypes.GuildReinforcementRequest);
            IslandRequestReinforcement.Instance.SendButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            GuildChatTab guild = ChatManager.Instance.TabGuildContent;
            var mine = guild.ItemsParent.GetComponentsInChildren<GuildReinforcementChatMessageItem>(true).Single();
            Assert.False(mine.SendButton.gameObject.activeSelf);

            string[] fields = written.Split('/'); // the same request as member 42's game writes it (field 3: the sender's id)
            fields[3] = "42";
            smartFox.Send(new PublicMessageRequest(string.Join("/", fields), null, smartFox.GetRoomByName("5")));
            EngineLoop.Run(2);
            var help = guild.ItemsParent.GetComponentsInChildren<GuildReinforcementChatMessageItem>(true).Single(i => i != mine);
            help.SendButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            ((IslandSendUnitManager)IslandWindowsManager.Instance.GetWindowOnTop()).SendButton.CallMouseUpEvent();
            var sent = Game.Sent("RequestGiveGuildShip");
            Assert.Equal(42, sent.GetInt("player_id"));
            Assert.Equal(1, sent.GetInt("shipId"));
        }
    }
}
