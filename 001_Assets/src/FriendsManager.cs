/*
 * Keeps three static tables of friend records keyed by integer id: accepted friends, received
 * invites and sent invites. SetFriendsData and SetFriendInvitesData clear and refill them from
 * server arrays of SFSObject rows. The invite loader also adds one inbox message per row to the
 * local player. The Add methods use Dictionary.Add, so a repeated key throws ArgumentException.
 * The Get methods use the indexer, so a missing key throws KeyNotFoundException unless the
 * matching Is check is made first.
 */
using System.Collections.Generic;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;

public class FriendData {
	public int AccountID;
	
	public string HeroName;
	
	public int HeroLevel;
	
	public int Trophy;
	
	public FriendData(int account_id,  string heroName,  int heroLevel,  int trophy) {
		AccountID = account_id;
		HeroName = heroName;
		HeroLevel = heroLevel;
		Trophy = trophy;
	}
}
public class FriendInviteData : FriendData {
	public int SenderID;
	/// <summary>
	/// Parameter order differs from FriendData: name, level and trophy come first, then account id
	/// and sender id.
	/// </summary>
	public FriendInviteData(string heroName, int heroLevel, int trophy, int account_id, int sender_id) : base(account_id, heroName, heroLevel, trophy) {
		SenderID = sender_id;
	}
}

public class FriendsManager {
	
	private static Dictionary<int, FriendData> m_Friends = new Dictionary<int, FriendData>();
	private static Dictionary<int, FriendInviteData> m_FriendInvites = new Dictionary<int, FriendInviteData>();
	private static Dictionary<int, FriendInviteData> m_FriendInviteSents = new Dictionary<int, FriendInviteData>();
	
	public static void AddFriend(int account_id,  string heroName,  int heroLevel,  int trophy) {
		m_Friends.Add(account_id, new FriendData(account_id, heroName, heroLevel, trophy));
	}
	
	public static void RemoveFriend(int account_id) {
		m_Friends.Remove(account_id);
	}

	public static bool IsFriendExists(int account_id) {
		return m_Friends.ContainsKey(account_id);
	}

	public static FriendData GetFriendData(int account_id) {
		return m_Friends[account_id];
	}
	
	/// <summary>
	/// Received invites are keyed by sender_id, so the Remove, Is and Get methods for them must be
	/// given that sender id even though their parameter is named account_id.
	/// </summary>
	public static void AddFriendInvite(string heroName, int heroLevel, int trophy, int account_id, int sender_id) {
		m_FriendInvites.Add(sender_id, new FriendInviteData(heroName, heroLevel, trophy, account_id, sender_id));
	}

	public static void RemoveFriendInvite(int account_id) {
		m_FriendInvites.Remove(account_id);
	}

	public static bool IsFriendInviteExists(int account_id) {
		return m_FriendInvites.ContainsKey(account_id);
	}

	public static FriendInviteData GetFriendInviteData(int account_id) {
		return m_FriendInvites[account_id];
	}
	
	public static void AddFriendInviteSent(string heroName, int heroLevel, int trophy, int account_id, int sender_id) {
		// Sent invites are keyed by account_id instead.
		m_FriendInviteSents.Add(account_id, new FriendInviteData(heroName, heroLevel, trophy, account_id, sender_id));
	}
	
	public static void RemoveFriendInviteSent(int account_id) {
		m_FriendInviteSents.Remove(account_id);
	}

	public static bool IsFriendInviteSent(int account_id) {
		return m_FriendInviteSents.ContainsKey(account_id);
	}

	public static FriendInviteData GetFriendInviteSentData(int account_id) {
		return m_FriendInviteSents[account_id];
	}

	public static void SetFriendsData(ISFSArray data)
	{
		// Clearing first lets a reload repeat ids without AddFriend throwing; a duplicate id
		// within one array still throws.
		m_Friends.Clear();
		foreach (SFSObject friend in data) {
			int account_id = friend.GetInt("id");
			string heroName = friend.GetUtfString("heroName");
			int heroLevel = friend.GetInt("heroLevel");
			int trophy = friend.GetInt("trophy");
			AddFriend(account_id, heroName, heroLevel, trophy);
		}
	}
	
	public static void SetFriendInvitesData(ISFSArray data)
	{
		// Both invite tables are cleared here because this one array refills both of them.
		m_FriendInvites.Clear();
		m_FriendInviteSents.Clear();
		foreach (SFSObject friend in data) {
			int account_id = friend.GetInt("account_id");
			int target_id = friend.GetInt("target_id");
			string heroName = friend.GetUtfString("heroName");
			int heroLevel = friend.GetInt("heroLevel");
			int trophy = friend.GetInt("trophy");
			
			// A row whose target_id equals the local character ID goes to the sent table and a
			// sent-invite inbox message carrying account_id. Any other row goes to the received
			// table, with target_id as its sender id, dictionary key and inbox id.
			if (target_id == GameSettings.Instance.Player.PlayerCharacter.ID) {
				AddFriendInviteSent(heroName, heroLevel, trophy, account_id, target_id);
				GameSettings.Instance.Player.AddInboxMessage(new InboxDataInviteFriendSent(InboxDataWithOK.MessageTypes.InviteSent, "AAAAA", account_id, heroName, heroLevel));
			}
			else {
				AddFriendInvite(heroName, heroLevel, trophy, account_id, target_id);
				GameSettings.Instance.Player.AddInboxMessage(new InboxDataInviteFriend(InboxDataWithOKAndCancell.MessageTypes.InviteRecived, "AAAAA", target_id, heroName, heroLevel));
			}
		} 
	}

	/// <summary>
	/// Returns a live view of the dictionary's values, so later adds and removes show through, and
	/// changing the table while enumerating it throws.
	/// </summary>
	public static Dictionary<int, FriendData>.ValueCollection GetFriends(){
		return m_Friends.Values;
	}
	
	public static Dictionary<int, FriendInviteData>.ValueCollection GetFriendInvites(){
		return m_FriendInvites.Values;
	}
	
	public static Dictionary<int, FriendInviteData>.ValueCollection GetFriendInvitesSent(){
		return m_FriendInviteSents.Values;
	}
	
}
