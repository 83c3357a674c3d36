/*
 * Runs the friends tab of the chat window, which shows a list of friend rows, a list of player
 * search results, or a private conversation with one friend. Init activates the tab and builds the
 * friend list once. A search clears the friend rows, asks the server for matches and builds
 * FindFriendItem rows. Emptying the search box, or accepting or declining an invite, rebuilds the
 * friend list. m_CurrentPlayerID is 0 while lists are shown and holds the friend's account while
 * their conversation is open, which decides where incoming private messages go and whether a
 * message can be sent. Both row kinds share one parent, start position and spacing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using melritec.unity.pirates.playerData;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.analytics;

using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.ui.island
{
	public class FriendsChatTab : GlobalChatTab, IFacebookIconLoader
	{
		
		public UIScrollView ViewPanel;
		public GameObject PanelParent;
		
		public GameObject PlayerListObj;
		public PlayerChat PlayerChatObj;
		
		public UIInput PlayerSearchInput;
		public UIButtonClick PlayerSearchButton;
		
		/// <summary>
		/// Guards FillFriends so the friend rows are built only once, until ClearFriendList resets
		/// it.
		/// </summary>
		private bool m_ChatItemsAreLoaded;
		private bool m_FindItemsAreLoaded;
		private bool m_FacebookIconsAreLoaded;

		private int m_CurrentPlayerID;
		
		private FacebookStates m_CurrentState = FacebookStates.Default;
		
		/// <summary>
		/// At this many rows or fewer, the scroll view is disabled so the list cannot be dragged.
		/// </summary>
		private short m_PlayersToActivateDrag = 5;

		/// <summary>
		/// Rows are placed from the top down: row n sits at 335 - 195n, so the third row (n = 2) is
		/// at -55.
		/// </summary>
		private float m_ItemStartPosition = 335;
		private float m_ItemOffset = 195;
		
		/// <summary>
		/// Keyed by account ID; FillFriends adds a null entry for each friend so the icon callback
		/// finds a slot to fill.
		/// </summary>
		private Dictionary<int, Texture2D> m_PlayerFacebookTextures = new Dictionary<int, Texture2D>();
		private Dictionary<int, ChatFriendItem> m_FriendItems = new Dictionary<int, ChatFriendItem>();
		private Dictionary<int, FindFriendItem> m_FindFriendItems = new Dictionary<int, FindFriendItem>();
		
		private const string m_INVITE_TEXTURE_RPATH = "Textures/Island/UI/invite_to_chat";

		public bool ShowPlayerIcons = true;

		public bool ChatItemsAreLoaded
		{
			get{
				return m_ChatItemsAreLoaded;
			}
		}

		public int CurrentPlayerID
		{
			get {
				return m_CurrentPlayerID;
			}
		}
		
		protected override void Start()
		{
			base.Start();
			
			// The conversation view starts hidden, so the tab opens on the friend list.
			if(PlayerChatObj.gameObject.activeSelf)
			{
				PlayerChatObj.gameObject.SetActive(false);
			}
			PlayerSearchInput.defaultText = LocalizationManager.GetText("InputFindPlayerDefault");
			PlayerSearchButton.AddCallback(SearchPlayerButtonPress);
			EventDelegate.Add(PlayerSearchInput.onChange, OnPlayerSearchInputChange);
		}
		
		public override void Init()
		{
			TabIsActive = true;
			for(int i = 0; i < OtherTabs.Length; i++)
			{
				OtherTabs[i].TabIsActive = false;
			}
			// Reopening the tab drops leftover search results and clears the search box.
			if (m_FindItemsAreLoaded)
			{
				ClearFindFriends();
				PlayerSearchInput.value = null;
			}
			
			PlayAnimation();
			// FillFriends returns at once if the rows already exist, so repeated Init calls keep
			// them.
			FillFriends();

			MessageInputLabel.text = m_LabelDefaultText;
		}

		public override void PrivateMessageReceived(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, int friendIDChat)
		{
			// friendIDChat is the friend whose conversation the message belongs to. With no
			// conversation open, the message only goes to that friend's row, and a notification
			// shows if the tab is inactive and the message is unread. With that friend's
			// conversation open, the message is shown there too and all of that friend's messages
			// are marked read. A message for any other friend shows a notification when it is
			// unread.
			if (m_CurrentPlayerID == 0)
			{
				if (!TabIsActive && !isRead)
				{
					ShowMessageNotification();
				}

				if (m_FriendItems.ContainsKey(friendIDChat))
				{
					m_FriendItems[friendIDChat].AddMessage(deserializedChatMessage, date, isRead);
				}
			}
			else
			{
				if (friendIDChat == m_CurrentPlayerID)
				{
					if (m_FriendItems.ContainsKey(friendIDChat))
					{
						PlayerChatObj.MessageReceived(deserializedChatMessage, date, isRead);
						m_FriendItems[friendIDChat].AddMessage(deserializedChatMessage, date, isRead);

						m_FriendItems[friendIDChat].ReadAllMessages();
					}
					else
					{
						Debug.LogError("ERROR: No item in the dictionary with the key " + friendIDChat);
						// for some reason the friend list was not sent
						// we need to clear notification because we are here instead of chat friends tab
						ClearMessageNotification();
					}
				}
				else
				{
					if (!isRead)
					{
						ShowMessageNotification();
					}

					if (m_FriendItems.ContainsKey(friendIDChat))
					{
						m_FriendItems[friendIDChat].AddMessage(deserializedChatMessage, date, isRead);
					}
				}
			}
		}

		public void FillFriends()
		{
			if (m_ChatItemsAreLoaded)
				return;

			int curFriend = 0;
			foreach (var friend in FriendsManager.GetFriends())
			{
				// skip himself
				if (friend.AccountID == GameSettings.Instance.Player.PlayerCharacter.ID)
					continue;
				
				ChatFriendItem chatTabItem = Instantiate(ChatManager.Instance.ChatFriendItemPrefab) as ChatFriendItem;
				chatTabItem.transform.parent = ItemsParent.transform;
				chatTabItem.transform.localScale = Vector3.one;
				chatTabItem.transform.localPosition = new Vector3(0, m_ItemStartPosition - curFriend * m_ItemOffset, 0);
				chatTabItem.Init(friend);
				
				// Add throws if the same account appears twice, so each friend must be listed
				// once.
				m_FriendItems.Add(friend.AccountID, chatTabItem);
				m_PlayerFacebookTextures.Add(friend.AccountID, null);
				
				curFriend++;
			}
			// This runs after every row is in m_FriendItems; PrivateMessageReceived adds no
			// message for an account without a row.
			ChatManager.Instance.ReceivePrivateChatHistory(GameSettings.Instance.Player.ChatHistory.GetPrivateChatHistory());
			ViewPanel.ResetPosition();
			if(m_FriendItems.Count <= m_PlayersToActivateDrag)
			{
				ViewPanel.enabled = false;
			}
			else
			{
				ViewPanel.enabled = true;
			}
			m_ChatItemsAreLoaded = true;
		}
		
		// Call to delete all ChatFriendItem
		private void ClearFriendList()
		{
			foreach (var _friend in m_FriendItems.Values)
			{
				Destroy(_friend.gameObject);
			}
			
			m_FriendItems.Clear();
			m_PlayerFacebookTextures.Clear();
			// Clearing the flag lets the next FillFriends rebuild the rows from the friends
			// manager.
			m_ChatItemsAreLoaded = false;
		}

		private void SearchPlayerButtonPress(object sender)
		{
			SearchPlayers();
		}

		public void SearchPlayers()
		{
			// An empty search box does nothing. Otherwise the current messages and friend rows are
			// removed before the server request, and the results arrive in
			// FindFriendRecivedHandler.
			if (PlayerSearchInput.value.Length > 0)
			{
				ClearMessages();
				ClearFriendList();
				GameSettings.Instance.Player.RequestFindFriends(FindFriendRecivedHandler, PlayerSearchInput.value);
			}
		}
		
		private void FindFriendRecivedHandler(ISFSObject data)
		{
			// Old results are removed first, so a repeated search replaces them.
			ClearFindFriends();
			
			ISFSArray players = data.GetSFSArray("players");

			int curFriend = 0;
			// Each result carries id, heroName, heroLevel and trophy. The local player's own
			// account is skipped and takes no row position.
			foreach (SFSObject p in players)
			{
				var id = p.GetInt("id");
				var heroName = p.GetUtfString("heroName");
				var heroLevel = p.GetInt("heroLevel");
				var trophy = p.GetInt("trophy");
				
				if (id == GameSettings.Instance.Player.PlayerCharacter.ID)
					continue;
				
				FindFriendItem item = Instantiate(ChatManager.Instance.FindFriendItemPrefab) as FindFriendItem;
				item.transform.parent = ItemsParent.transform;
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = new Vector3(0, m_ItemStartPosition - curFriend * m_ItemOffset, 0);
				// The removal handler is attached before Init, so any later accept or decline on
				// this row reaches the tab.
				item.OnItemRemoved += FindFrinds_OnItemRemoved;
				item.Init(id, heroName, heroLevel, trophy);
				// Add throws if the server returns the same id twice.
				m_FindFriendItems.Add(id, item);

				curFriend++;
			}
			
			ViewPanel.ResetPosition();
			if(m_FindFriendItems.Count <= m_PlayersToActivateDrag)
			{
				ViewPanel.enabled = false;
			}
			else
			{
				ViewPanel.enabled = true;
			}
			m_FindItemsAreLoaded = true;
		}
		
		private void ClearFindFriends()
		{
			foreach (var _friend in m_FindFriendItems.Values)
			{
				Destroy(_friend.gameObject);
			}
			
			m_FindFriendItems.Clear();
			m_PlayerFacebookTextures.Clear();
			m_FindItemsAreLoaded = false;
		}
		
		private void FindFrinds_OnItemRemoved(FindFriendItem sender)
		{
			// An accept or decline ends the search: the box is cleared, the results are destroyed
			// and the friend list is built again.
			PlayerSearchInput.value = null;
			ClearFindFriends();
			FillFriends();
		}

		private void OnPlayerSearchInputChange()
		{
			// Only emptying the box while results are shown switches back to the friend list;
			// typing alone never starts a search.
			if (PlayerSearchInput.value.Length <= 0)
			{
				if (m_FindItemsAreLoaded)
				{
					ClearFindFriends();
					FillFriends();
				}
			}
		}
		
		// Call to show PlayerChat window	
		public void ShowPrivateMessageChat(List<ReceivedMessageData> messagesData, FriendData playerData, Texture playerFacebookIcon)
		{
			// Opening a conversation hides the list, enables the send button's collider and sets
			// m_CurrentPlayerID, so sends and incoming messages target this friend.
			PlayerListObj.SetActive(false);
			SendMessageButton.GetComponent<Collider>().enabled = true;
			m_CurrentPlayerID = playerData.AccountID;
			PlayerChatObj.LoadChat(messagesData, playerData, playerFacebookIcon);
			ViewPanel.ResetPosition();
		}
		
		protected override ChatMessageItem GetMessageHitOrNull(Collider collider)
		{
			// if playerChat is active
			if (PlayerChatObj.isActiveAndEnabled)
			{
				// return PlayerChat message if collider matched else return null
				return PlayerChatObj.GetMessages().Find(message => message.Collider.Equals(collider));
			}
			else
			{
				return base.GetMessageHitOrNull(collider);
			}
		}

		public void SetAllMessagesRead()
		{
			// Needs an open conversation with a friend who has a row, since the indexer throws
			// KeyNotFoundException for a missing key.
			m_FriendItems[m_CurrentPlayerID].ReadAllMessages();
		}
		
		// Call to send a message
		public override void OnSubmitMessage()
		{
			// Sending needs text, sending enabled by the chat manager, and an open conversation
			// (m_CurrentPlayerID above 0). The placeholder is then dimmed to half alpha and reset.
			if(MessageInput.value.Length > 0 && ChatManager.Instance.SendMessageEnabled && m_CurrentPlayerID > 0)
			{
				ChatManager.Instance.SendPrivateChatMessage(MessageInput.value, m_CurrentPlayerID);
				MessageInput.value = string.Empty;
				
				MessageInputLabel.color = new Color(MessageInputLabel.color.r,
				                                           MessageInputLabel.color.g,
				                                           MessageInputLabel.color.b,
				                                           0.5f);
				MessageInputLabel.text = m_LabelDefaultText;
				
				Analytics.TrackAnalytics( AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.SendMessageChat), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.OpenChatFriends) );
			}
		}
		
		private void FacebookActionHandler(object sender)
		{
			if (FacebookUtils.IsLoggedIn())
			{
				ChatManager.Instance.HideWhenShowDropDownWindow();
				FacebookUtils.CallAppRequestAsFriendSelector(FacebookUtils.InviteTitle);
			}
			else
			{
				// Input is blocked while login runs; both the success handler and the cancel
				// handler unblock it.
				IslandUIManager.Instance.DisableInputForButtons = true;
				melritec.unity.pirates.island.IslandManager.Instance.DisableInput = true;
				FacebookUtils.Login(SocialLoginReceivedHandler, SocialLoginCancelHandler);
			}
		}

		private void SocialLoginReceivedHandler()
		{
			IslandUIManager.Instance.DisableInputForButtons = false;
			melritec.unity.pirates.island.IslandManager.Instance.DisableInput = false;
		}
		
		private void SocialLoginCancelHandler()
		{
			IslandUIManager.Instance.DisableInputForButtons = false;
			melritec.unity.pirates.island.IslandManager.Instance.DisableInput = false;
		}
		
		// Call to load facebook icons
		public void LoadFacebookFriendsIcon()
		{
			if (!ShowPlayerIcons)
			{
				return;
			}
			if (m_FacebookIconsAreLoaded)
				return;
			
			m_FacebookIconsAreLoaded = true;
		}
		
		public void LoadIcon(string playerID, int index)
		{
			StartCoroutine(FacebookIconLoader.Instance.LoadFacebookIcon(playerID, index, LoadIconCallback));
		}
		
		public void LoadIconCallback(Texture2D texture, int index, string playerID)
		{
			// index is the account ID used as the key. The texture is stored and applied to the
			// friend row only when both dictionaries hold that key; otherwise an error is logged.
			if(m_PlayerFacebookTextures.ContainsKey(index))
			{
				m_PlayerFacebookTextures[index] = texture;
				if(m_FriendItems.ContainsKey(index))
				{
					m_FriendItems[index].PlayerFacebookIcon.mainTexture = m_PlayerFacebookTextures[index];
				}
				else
				{
					Debug.LogError("ERROR: Cant load texture. No key in the players dictionary");
				}
			}
			else
			{
				Debug.LogError("ERROR: Cant load texture. No key in the texture dictionary");
			}
		}
		
		// Call to clear all facebook icon textures
		public void ClearTextures()
		{
			// Each texture is detached from its friend row before it is destroyed, and then the
			// loader clears its own textures.
			foreach(int id in m_PlayerFacebookTextures.Keys)
			{
				m_FriendItems[id].PlayerFacebookIcon.mainTexture = null;
				Destroy(m_PlayerFacebookTextures[id]);
			}
			m_FacebookIconsAreLoaded = false;
			FacebookIconLoader.Instance.ClearTextures();
		}

		public void ShowPlayersList()
		{
			// Leaving a conversation tears down both row lists and closes the chat; the friend
			// rows are rebuilt by the next FillFriends call, not here.
			ClearFriendList();
			ClearFindFriends();
			PlayerSearchInput.value = null;
			PlayerChatObj.CloseChat();
			PlayerChatObj.gameObject.SetActive(false);
			PlayerListObj.SetActive(true);

			// Back in list mode, OnSubmitMessage refuses to send until a conversation is opened
			// again.
			m_CurrentPlayerID = 0;
			MessageInputLabel.color = new Color(MessageInputLabel.color.r, MessageInputLabel.color.g, MessageInputLabel.color.b, 0.5f);
			MessageInputLabel.text = m_LabelDefaultText;
			MessageInput.value = string.Empty;
		}

		
		public override void SelectInputHandler()
		{
			// A focused input shows the placeholder at full alpha; losing focus dims it to half
			// and restores the default text.
			MessageInputLabel.color = new Color(MessageInputLabel.color.r, 
			                                       MessageInputLabel.color.g,
			                                       MessageInputLabel.color.b,
			                                       1f);
		}
		
		public override void UnselectInputHandler()
		{
			MessageInputLabel.color = new Color(MessageInputLabel.color.r,
			                                             MessageInputLabel.color.g,
			                                             MessageInputLabel.color.b,
			                                             0.5f);
			MessageInputLabel.text = m_LabelDefaultText;
		}

		private enum FacebookStates
		{
			Connect,
			Invite,
			Default
		}
	}
} // namespace melritec.unity.pirates.ui.island
