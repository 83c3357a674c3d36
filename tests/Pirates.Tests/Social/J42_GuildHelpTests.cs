using System.Linq;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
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
    }
}
