using System.Linq;
using melritec.unity;
using melritec.unity.pirates.ui.island;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Social
{
    public class J43_ChatTests
    {
        [Fact]
        public void GlobalChatShowsTheHistorySendsToTheRoomAndMutesAPlayer()
        {
            Game.StartGame();
            GameServer.Answer("RequestPublicChatHistory", SocialIsland.Json("{'chatData': ['Ahoy|Bart/120/5/42/0/1700000000/0']}"));
            IslandScene.Load(SocialIsland.Chat);
            ChatManager chat = ChatManager.Instance;
            GlobalChatTab tab = chat.TabGlobalContent;
            Assert.Equal("english", Game.Sent("RequestPublicChatHistory").GetUtfString("roomName"));
            ChatMessageItem bart = tab.ItemsParent.GetComponentsInChildren<ChatMessageItem>(true).Single();
            Assert.Equal("Ahoy", bart.SenderMessage.text);

            EngineLoop.Run(5);   // the chat slides aside while the island's windows come and go
            chat.ChatButton.CallMouseUpEvent();
            EngineLoop.Run(5);
            Assert.True(chat.ChatIsActive);
            tab.MessageInput.value = "Fair winds";
            tab.SendMessageButton.CallMouseUpEvent();
            EngineLoop.Run(2);
            ChatMessageItem mine = tab.ItemsParent.GetComponentsInChildren<ChatMessageItem>(true).Single(m => m != bart);
            Assert.Equal("Fair winds", mine.SenderMessage.text);
            Assert.Equal(LocalizationManager.GetText("ChatSelfMessage"), mine.SenderName.text);

            bart.VisitButton.CallMouseUpEvent();
            SocialIsland.PopupButton("ChatItemMute").CallMouseUpEvent();
            Assert.Equal("", bart.SenderMessage.text);
            chat.ChatButton.CallMouseUpEvent();
            Assert.Equal("42", PlayerPrefs.GetString("mutted_id", ""));
        }
    }
}
