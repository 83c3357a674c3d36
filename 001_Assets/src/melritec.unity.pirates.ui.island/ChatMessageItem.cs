/*
 * Shows one chat message row with sender name, level, rank icon, text and an age label, and keeps
 * its box collider sized to the text so taps can hit it. Display fills the row and must run before
 * the other members, since it fetches the collider and records either a history timestamp or the
 * local arrival time. UpdateMessageTime is called repeatedly to refresh the age label.
 * PlayAnimation starts a fade-in that Update runs over half a second before disabling the
 * component. Virtual hooks let subclasses supply guild data, mute and guild rights, and their own
 * collider math for the player-info popup that the visit button opens.
 */
using System;
using melritec.unity.analytics;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
	public class ChatMessageItem : MonoBehaviour
	{
		/// <summary>
		/// Together with the 50-unit step in Calculate, these offsets move the collider centre down
		/// 25 and grow its height 50 for each step of label height.
		/// </summary>
		protected const float m_COLLIDER_CENTER_OFFSET = 25;
		protected const float m_COLLIDER_SIZE_OFFSET = 50;
		
		/// <summary>
		/// These are static, so every item starts from the first collider's original centre and
		/// height. A centre of zero means the values are not yet captured, so a real centre y of 0
		/// is read again on each Display.
		/// </summary>
		protected static float m_ColliderCenterInit = 0;
		protected static float m_ColliderSizeInit;
		
		protected ScoreDataPlayer m_PlayerDataToShow;
		
		protected BoxCollider m_Collider;

		protected int m_playerID;

		protected bool m_IsMuted;

		protected bool m_ReceivedFromHistory;
		
		protected string m_Message = string.Empty;
		/// <summary>
		/// Height of the message label at the last collider recalculation; it starts at 50, one
		/// text step.
		/// </summary>
		protected int m_Size = 50;

        public UIButtonClick VisitButton;

		public UILabel SenderName;

		public UILabel SenderLevel;

		public UILabel SenderMessage;

		public UILabel MessageDate;

		public UISprite SenderRankIcon;

		public GameObject VisitMenuParent;

		private float m_TotalTime = 0.5f;
		private DateTime m_SavedTime;
		private bool m_IsRead;
		private bool m_CanShow = false;
        private bool m_CanPvPRequest;
		private float m_CurTime;
		/// <summary>
		/// Age of the message in seconds, as shown by the date label.
		/// </summary>
		private float m_SendDateSeconds;
		/// <summary>
		/// Server timestamp in milliseconds for history messages; the first time update converts it
		/// and then sets it back to 0.
		/// </summary>
		private long m_HistoryDate;

		private DeserializedChatMessage m_MessageData;
		
		public int PlayerID
		{
			get
			{
				return m_playerID;
			}
		}

		public int SizeY
		{
			get {
				return m_Size;
			}
		}

		public bool IsRead
		{
			get
			{
				return m_IsRead;
			}
		}

		public bool CanPvPRequest
		{
			set { m_CanPvPRequest = value; }
		}

		public DeserializedChatMessage MessageData
		{
			get
			{
				return m_MessageData;
			}
		}

		public Collider Collider
		{
			get {
				return m_Collider;
			}
		}
		
		public virtual void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory)
		{
			m_Message = deserializedChatMessage.Message;
			m_playerID = deserializedChatMessage.PlayerAccountID;
			m_IsMuted = playerIsMuted;
			m_ReceivedFromHistory = receivedFromHistory;
			
			m_MessageData = deserializedChatMessage;
			// A muted sender's text stays in m_Message, so Mute(false) can restore it.
			if (playerIsMuted)
			{
				SenderMessage.text = string.Empty;
			}
			else
			{
				SenderMessage.text = m_Message;
			}
			SenderName.text = deserializedChatMessage.SenderName;
			SenderLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("LevelShort"),  deserializedChatMessage.SenderCharacterLevel.ToString());
			SenderRankIcon.spriteName = Ranks.GetRank(deserializedChatMessage.SenderTrophyCount);
			MessageDate.text = string.Empty;
			
			VisitButton.AddCallback(VisitButtonHandler);
			
			m_Collider = GetComponent<BoxCollider>();

			if (m_ColliderCenterInit == 0)
			{
				m_ColliderCenterInit = m_Collider.center.y;
				m_ColliderSizeInit = m_Collider.size.y;
			}
			
			RecalculateColliderSizeAndPosition();
			
			m_IsRead = isRead;

			// A positive date marks a message from history, whose age is worked out later from
			// server time; a live message starts its age count from now.
			if (date > 0)
			{
				m_HistoryDate = date;
			}
			else
			{
				m_SavedTime = DateTime.Now;
			}

			// Shifts the anchor for the player-info popup 290 units to the right of where it is
			// now.
			VisitMenuParent.transform.localPosition += new Vector3(290, 0, 0);
		}

		public void UpdateMessageTime()
		{
			if (m_HistoryDate > 0)
			{
				// Integer division drops partial seconds. For example, a server time of 180000 ms
				// and a history date of 60000 ms give 120 seconds. The label is set only when the
				// age reaches 90% of the refresh step, so very recent history entries keep an
				// empty date.
				m_SendDateSeconds = (ChatManager.Instance.ServerTime - m_HistoryDate)/1000;
				m_SavedTime = DateTime.Now;
				m_HistoryDate = 0;
				
				if (m_SendDateSeconds >= 
				    ChatManager.Instance.TabFriendsContent.PlayerChatObj.UpdateTimeStepTime *.9f)
				{
					MessageDate.text = Utils.TimeToStringDaysNoSeconds(m_SendDateSeconds);
				}
			}
			else
			{
				// Each call whose wall-clock gap since m_SavedTime reaches 90% of the step adds a
				// fixed 60 seconds to the age, not the measured gap.
				double timeDiff = (DateTime.Now - m_SavedTime).TotalSeconds;
				if (timeDiff >= 
				    ChatManager.Instance.TabFriendsContent.PlayerChatObj.UpdateTimeStepTime *.9f)
				{
					m_SendDateSeconds += 60;
					MessageDate.text = Utils.TimeToStringDaysNoSeconds(m_SendDateSeconds);
				}
			}
		}

		/// <summary>
		/// Starts the fade-in only for an unread item and then marks it read, so repeated calls do
		/// nothing.
		/// </summary>
		public void PlayAnimation()
		{
			if (!m_IsRead)
			{
				m_IsRead = true;
				m_CanShow = true;
			}
		}
		
		public void VisitButtonHandler(object sender)
		{
			// The popup gets a player record with a 0 score field and the subclass's guild data.
			// The guild, mute and PvP flags come from the virtual hooks and fields, so subclasses
			// decide which popup buttons apply.
			ObjectInfoController.Instance.ShowPlayerInfo(
                new ScoreDataPlayer(m_playerID, SenderName.text, 0, CreateGuildData()), VisitMenuParent,
				CantViewGuild(), OnVisitPlayersGuild, ChatManager.Instance.BorderParent, ChatManager.Instance.BorderBottom, ChatManager.Instance.BorderTop,
                CanMutePlayer(), m_IsMuted, MuteButtonHandler, m_CanPvPRequest );
		}

		protected virtual ScoreDataGuild CreateGuildData()
		{
			return null;
		}

		protected virtual bool CantViewGuild()
		{
			return true;
		}

		protected virtual bool CanMutePlayer()
		{
			return false;
		}

		protected virtual bool CanInviteToGuild()
		{
			return false;
		}
		
		public void MuteButtonHandler(object sender)
		{
			// Account 0 is never muted, but the popup still closes.
			if (m_playerID != 0)
			{
				if (m_IsMuted)
				{
					// unmute
					m_IsMuted = false;
				}
				else
				{
					// mute
					m_IsMuted = true;
				}
				
				// The global chat tab applies the mute state by account; only muting is reported
				// to analytics, not unmuting.
				ChatManager.Instance.TabGlobalContent.MutePlayer(m_playerID, m_IsMuted);

				if (m_IsMuted)
				{
					Analytics.TrackAnalytics( AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.MutePlayerChat), m_playerID.ToString() ); 
				}
			}

			ObjectInfoController.Instance.HideWindow();
		}

		private void OnVisitPlayersGuild(ScoreDataPlayer data)
		{
			Debug.Log("VISIT PLAYER GUILD");
		}

		
		/// <summary>
		/// Clearing or restoring the text changes the label height, so the collider is recomputed
		/// afterward.
		/// </summary>
		public void Mute(bool state)
		{
			SenderMessage.text = state ? string.Empty : m_Message;
			m_IsMuted = state;
			RecalculateColliderSizeAndPosition();
		}

		public virtual void UpdateMessageState()
		{
		}

		public virtual void UpdateSendTime(long curTime)
		{
		}

		public virtual void UpdateOnlineStatus(bool state, int accountID)
		{
		}

		protected virtual void RecalculateColliderSizeAndPosition()
		{
			Calculate(0, 0, 0);
		}
		
		/// <summary>
		/// colliderSize is the label height in whole 50-unit steps plus sizeOffset. For example, a
		/// label 120 high gives 2 steps, so the centre y becomes init+25-50 (init-25) and the
		/// height becomes init-50+100 (init+50). The centre x is set to 50, not to the collider's
		/// original x.
		/// </summary>
		protected virtual void Calculate(int sizeOffset, float colCenterOffset, float colScaleOffset)
		{
			m_Size = (int)SenderMessage.localSize.y;
			int colliderSize = m_Size/50 + sizeOffset;
			m_Collider.center = new Vector3(m_COLLIDER_SIZE_OFFSET,
			                                m_ColliderCenterInit + m_COLLIDER_CENTER_OFFSET - 25 * colliderSize  + colCenterOffset, 0); 
			m_Collider.size = new Vector3(m_Collider.size.x,
			                              m_ColliderSizeInit - m_COLLIDER_SIZE_OFFSET  + 50 * colliderSize + colScaleOffset, m_Collider.size.z);
		}

		/// <summary>
		/// curTimeState rises from 0 past 1; Mathf.Lerp clamps it, so every alpha ends at exactly
		/// 1.
		/// </summary>
		protected virtual void UpdateLabels(float curTimeState)
		{
			SenderName.alpha = Mathf.Lerp(0, 1, curTimeState);
			SenderLevel.alpha = Mathf.Lerp(0, 1, curTimeState);
			SenderMessage.alpha = Mathf.Lerp(0, 1, curTimeState);
			SenderRankIcon.alpha = Mathf.Lerp(0, 1, curTimeState);
		}
		
		/// <summary>
		/// Once the fade finishes, the component disables itself, which also stops further Update
		/// calls.
		/// </summary>
		private void Update()
		{
			if (m_CanShow)
			{
				m_CurTime += Time.deltaTime;
				UpdateLabels(m_CurTime / m_TotalTime);
			
				if (m_CurTime >= m_TotalTime)
				{
					m_CanShow = false;
					m_CurTime = 0;
					enabled = false;
				}
			}
		}

	    public virtual string Key()
	    {
	        return ("1");
	    }
	    
	}
} // namespace melritec.unity.pirates.ui.island
