using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.ui.island
{
	public class ChatFriendItem : MonoBehaviour
	{
		public UILabel PlayerName;
		public UILabel PlayerLevel;
		public UILabel PlayerRank;
		public UISprite Icon;
		public UITexture PlayerFacebookIcon;
		public IslandNotification MessageNotification;
		public UIButtonClick OpenChatButton;

		private FriendData m_FriendData;
		private List<ReceivedMessageData> m_Messages = new List<ReceivedMessageData>();

		private void Awake()
		{
			OpenChatButton.AddCallback(OpenChatHandler);
		}

		public void Init(FriendData friend)
		{
			m_FriendData = friend;
			string rank = Ranks.GetRank(friend.Trophy);
			PlayerName.text = friend.HeroName;
			PlayerLevel.text = string.Format("{0}{1}", LocalizationManager.GetText("LevelShort"), friend.HeroLevel);
			PlayerRank.text = LocalizationManager.GetText(rank);
			Icon.spriteName = rank;
			UpdateNotification();
		}

		public void AddMessage(DeserializedChatMessage deserializedChatMessage, long date, bool isRead)
		{
			m_Messages.Add(new ReceivedMessageData(deserializedChatMessage, date, isRead));
			UpdateNotification();
		}

		public void ReadAllMessages()
		{
			foreach (ReceivedMessageData message in m_Messages)
			{
				message.IsRead = true;
			}
			UpdateNotification();
		}

		private void UpdateNotification()
		{
			int unread = m_Messages.FindAll(m => !m.IsRead).Count;
			MessageNotification.gameObject.SetActive(unread > 0);
			MessageNotification.Text.text = unread.ToString();
		}

		private void OpenChatHandler(object sender)
		{
			ChatManager.Instance.TabFriendsContent.ShowPrivateMessageChat(m_Messages, m_FriendData, PlayerFacebookIcon.mainTexture);
		}
	}
}
