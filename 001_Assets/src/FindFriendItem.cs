/*
 * Shows one player from a friend search as a row with name, level, rank text and rank icon, and
 * lets the user send or withdraw a friend invite, or accept or decline one from that player. Awake
 * wires the four buttons, and Init must then fill the row. Init picks the visible buttons from
 * whether the friends manager already holds an invite from or to this account. Invite and remove
 * toggle m_RequestInviteAlreadySent, so one press sends at most one request. Accept and decline
 * send their request and then raise OnItemRemoved so the owning list can rebuild itself.
 */
using UnityEngine;

using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.island;

using Sfs2X.Entities.Data;

public class FindFriendItem : MonoBehaviour
{
	public UILabel PlayerName;
	public UILabel PlayerLevel;
	public UILabel PlayerRank;
	public UISprite Icon;
	public UITexture PlayerFacebookIcon;
	public UIButtonClick InviteFriendButton;
	public UIButtonClick RemoveInviteFriendButton;
	public UIButtonClick AcceptFriendButton;
	public UIButtonClick DeclineFriendButton;
	
	/// <summary>
	/// Account that the invite, withdraw, accept and decline requests are sent for; only Init sets
	/// it.
	/// </summary>
	private int m_AccountID;
	private string m_HeroName;
	private int m_HeroLevel;
	private int m_Trophty;
	
	/// <summary>
	/// True while an outgoing invite is pending, either found in Init or sent from this row; it
	/// blocks a second invite request until the invite is withdrawn.
	/// </summary>
	private bool m_RequestInviteAlreadySent;
	
	public delegate void ItemRemovedHandler(FindFriendItem sender);
	/// <summary>
	/// Raised after accept or decline so the owner can drop this row; FriendsChatTab responds by
	/// clearing the search and refilling the friend list.
	/// </summary>
	public event ItemRemovedHandler OnItemRemoved;
	
	private void Awake()
	{
		InviteFriendButton.AddCallback(InviteFriendButton_OnMouseDownClick);
		RemoveInviteFriendButton.AddCallback(RemoveInviteFriendButton_OnMouseDownClick);
		AcceptFriendButton.AddCallback(AcceptFriendButton_OnMouseDownClick);
		DeclineFriendButton.AddCallback(DeclineFriendButton_OnMouseDownClick);
	}
	
	
	public void Init(int account_id, string heroName, int heroLevel, int trophy)
	{
		m_AccountID = account_id;
		m_HeroName = heroName;
		m_HeroLevel = heroLevel;
		m_Trophty = trophy;

		string rank = Ranks.GetRank(trophy);
		
		PlayerName.text = heroName;
		// The localized short level text is joined directly to the number, with no space between
		// them.
		PlayerLevel.text = string.Format("{0}{1}", LocalizationManager.GetText("LevelShort"), heroLevel);
		PlayerRank.text = LocalizationManager.GetText(rank);
		Icon.spriteName = rank;
		
		// An incoming invite takes precedence: if both an incoming and an outgoing invite exist,
		// only accept and decline are shown.
		if (FriendsManager.IsFriendInviteExists(account_id))
		{
			InviteFriendButton.gameObject.SetActive(false);
			RemoveInviteFriendButton.gameObject.SetActive(false);
			AcceptFriendButton.gameObject.SetActive(true);
			DeclineFriendButton.gameObject.SetActive(true);
		}
		else if (FriendsManager.IsFriendInviteSent(account_id))
		{
			m_RequestInviteAlreadySent = true;
			InviteFriendButton.gameObject.SetActive(false);
			RemoveInviteFriendButton.gameObject.SetActive(true);
			AcceptFriendButton.gameObject.SetActive(false);
			DeclineFriendButton.gameObject.SetActive(false);
		}
		else
		{
			InviteFriendButton.gameObject.SetActive(true);
		}
	}
	
	
	private void InviteFriendButton_OnMouseDownClick (object sender)
	{
		if (!m_RequestInviteAlreadySent)
		{
			GameSettings.Instance.Player.RequestFriendInvite(m_AccountID);
			m_RequestInviteAlreadySent = true;
			
			InviteFriendButton.gameObject.SetActive(false);
			RemoveInviteFriendButton.gameObject.SetActive(true);
		}
	}
	
	private void RemoveInviteFriendButton_OnMouseDownClick (object sender)
	{
		GameSettings.Instance.Player.RequestRemoveFriendInvite(m_AccountID);
		RemoveInviteFriendButton.gameObject.SetActive(false);
		InviteFriendButton.gameObject.SetActive(true);
		m_RequestInviteAlreadySent = false;
	}
	
	private void AcceptFriendButton_OnMouseDownClick(object sender)
	{
		GameSettings.Instance.Player.RequestAcceptFriend(m_AccountID);
		AcceptFriendButton.gameObject.SetActive(false);
		DeclineFriendButton.gameObject.SetActive(false);
		RemoveItem();
	}
	
	private void DeclineFriendButton_OnMouseDownClick(object sender)
	{
		GameSettings.Instance.Player.RequestDeclineFriend(m_AccountID);
		
		AcceptFriendButton.gameObject.SetActive(false);
		DeclineFriendButton.gameObject.SetActive(false);
		
		RemoveItem();
	}
	
	private void RemoveItem()
	{
		if (OnItemRemoved != null)
		{
			OnItemRemoved(this);
		}
	}
	
}
