using System.Linq;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J44_FriendsTests
    {
        [Fact]
        public void FoundPlayerInvitedFromTheChatBecomesAFriendWhenHeAccepts()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                d.PutSFSArray("player_friends", new SFSArray());
                d.PutSFSArray("player_friends_invites", new SFSArray());
                GameServer.Answer("RequestFindFriends", SocialIsland.Json("{'players': [{'id': 42, 'heroName': 'Bart', 'heroLevel': 5, 'trophy': 120}]}"));
                GameServer.Answer("RequestFriendInvite", SocialIsland.Json("{'friend': {'id': 42, 'senderID': 1, 'heroName': 'Bart', 'heroLevel': 5}}"));
            }, SocialIsland.Chat);
            ChatManager chat = ChatManager.Instance;
            FriendsChatTab friends = chat.TabFriendsContent;
            chat.ChatButton.CallMouseUpEvent();
            EngineLoop.Run(5);
            chat.TabFriends.CallMouseUpEvent();
            friends.gameObject.SetActive(true); // what the tab's toggle does in the scene
            EngineLoop.Run(1);

            friends.PlayerSearchInput.value = "Bart";
            friends.PlayerSearchButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal("Bart", Game.Sent("RequestFindFriends").GetUtfString("name"));
            FindFriendItem bart = friends.ItemsParent.GetComponentsInChildren<FindFriendItem>().Single();
            Assert.Equal("Bart", bart.PlayerName.text);

            bart.InviteFriendButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            Assert.Equal(42, Game.Sent("RequestFriendInvite").GetInt("targetID"));
            Assert.True(FriendsManager.IsFriendInviteSent(42));
            Assert.IsType<InboxDataInviteFriendSent>(Assert.Single(player.PlayerInboxData));

            GameServer.Push("ResponseAcceptFriend", SocialIsland.Json("{'targetID': 42}"));
            EngineLoop.Run(2);
            Assert.True(FriendsManager.IsFriendExists(42));
            Assert.False(FriendsManager.IsFriendInviteSent(42));
            Assert.Empty(player.PlayerInboxData);
        }

        [Fact]
        public void PushedGuildAndFriendInvitesShowInTheInboxAndItsButtonsAnswerThem()
        {
            PlayerData player = IslandScene.Start(d =>
            {
                d.PutSFSArray("player_friends", new SFSArray());
                d.PutSFSArray("player_friends_invites", new SFSArray());
                SocialIsland.Tavern(d);
            }, () => { SocialIsland.ReportPrefab(); SocialIsland.GuildIcons(); SocialIsland.Chat(); });
            GameServer.Push("ResponseInviteToGuildRequest", SocialIsland.Json(J41_GuildJoinTests.Guild));
            GameServer.Push("ResponseFriendInvite", SocialIsland.Json("{'friend': {'id': 7, 'senderID': 42, 'heroName': 'Bart', 'heroLevel': 5}}"));
            EngineLoop.Run(2);
            IslandUIManager.Instance.Report.CallMouseUpEvent();
            EngineLoop.Run(5);
            ((IslandReportManager)IslandWindowsManager.Instance.GetWindowOnTop()).TabInbox.CallMouseUpEvent();
            var items = IslandInboxManager.Instance.ItemParent.GetComponentsInChildren<IslandInboxWithOkAndCancell>();
            Assert.Equal(new[] { "Sea Wolves", "Bart" }, items.Select(i => i.Description.text));

            items[0].ButtonOK.CallMouseUpEvent();
            Assert.Equal(5L, Game.Sent("RequestJoinToGuild").GetLong("guildId"));
            SocialIsland.ServerJoins("5");
            GameServer.Push("ResponseJoinToGuild", SocialIsland.Json("{'Joined': true}"));
            EngineLoop.Run(2);
            Assert.Equal("Sea Wolves", player.PlayerGuild.GuildName);
            items[1].ButtonCancel.CallMouseUpEvent();
            Assert.Equal(42, Game.Sent("RequestDeclineFriend").GetInt("targetID"));
            Assert.Empty(player.PlayerInboxData);
        }
    }
}
