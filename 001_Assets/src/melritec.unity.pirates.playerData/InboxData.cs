/*
 * Defines the inbox entry kinds: a base holding InboxType, and subclasses whose constructors set
 * it to MessageWithOK, MessageWithOKAndCancel or Gift and add their own payload. Deeper subclasses
 * inherit the kind from the constructor they chain to. Guild donation, guild item and sent-invite
 * entries are therefore OK messages, while guild requests, PvP invites and received friend invites
 * are OK-and-cancel messages. Within one kind, the nested MessageType tells entries apart.
 */
using Assets.Scripts.Utils;
using Facebook.Unity;
using melritec.unity.pirates.i18n;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.playerData
{
	/// <summary>
	/// The base constructor leaves InboxType at its default value; each subclass constructor
	/// assigns it.
	/// </summary>
	public class InboxData
	{
        public InboxTypes InboxType;
	    public InboxData()
	    {
	        
	    }
      
	}

    public class InboxDataWithOK : InboxData
    {
       
        /// <summary>
        /// Both message classes declare their own nested MessageTypes, and each subclass's
        /// constructor takes the enum of the base it chains to.
        /// </summary>
        public enum MessageTypes
        {
            ShipWasBack,
            ShipWasReceived,
            GuildItem,
            InviteSent
        }

        public MessageTypes MessageType;
        public string Message;
        public InboxDataWithOK(MessageTypes messageTypes, string message)
        {
            InboxType = InboxTypes.MessageWithOK;
            MessageType = messageTypes;
            Message = message;
        }
    }

    public class InboxDataWithOKGuildDonations : InboxDataWithOK
    {
        /// <summary>
        /// The unit this donation entry refers to, set through the constructor.
        /// </summary>
        public UnitData TargetUnitData;

        public InboxDataWithOKGuildDonations(MessageTypes messageTypes, string message, UnitData unitData) : base(messageTypes, message)
        {
            TargetUnitData = unitData;
        }
    }

    public class InboxDataGuildItem : InboxDataWithOK
    {
        public InventoryItemType SendedItemType;
        /// <summary>
        /// A 64-bit identifier passed in with the item type.
        /// </summary>
        public long ID;
        public InboxDataGuildItem(MessageTypes messageTypes, string message, InventoryItemType itemType, long id) : base(messageTypes, message)
        {
            SendedItemType = itemType;
            ID = id;
        }
    }
    public class InboxDataWithOKAndCancell : InboxData
	{
	   

	    public enum MessageTypes
	    {
	        GuildRequest,
	        GuildInvite,
	        PvPRequest,
	        InviteRecived,
	    }
        public MessageTypes MessageType;
        public string Message;
        public InboxDataWithOKAndCancell(MessageTypes messageTypes, string message)
        {
            InboxType = InboxTypes.MessageWithOKAndCancel;
            MessageType = messageTypes;
            Message = message;
        }
    }

    /// <summary>
    /// The two constructors fill different fields. The first builds GuildData from the server
    /// object and leaves the player fields at their defaults, with FacebookID empty. The second
    /// sets the player fields and leaves GuildData null.
    /// </summary>
    public class InboxDataWithOKAndCancellGuildRequests : InboxDataWithOKAndCancell
    {
        public ScoreDataGuild GuildData;
        public int AccountID;
        public int Level;
        public int Avatar;
        public string FacebookID = string.Empty;
        public InboxDataWithOKAndCancellGuildRequests(MessageTypes messageTypes, string message, SFSObject guildData ) : base(messageTypes, message)
        {
            GuildData = new ScoreDataGuild(guildData);
        }

        public InboxDataWithOKAndCancellGuildRequests(MessageTypes messageTypes, string message,int playerLevel, int avatar, int accountID, string facebookID) : base(messageTypes, message)
        {
            Level = playerLevel;
            Avatar = avatar;
            AccountID = accountID;
            FacebookID = facebookID;
        }
    }    
    
    public class InboxGiftsData : InboxData
    {
        /// <summary>
        /// PlayerName is not set by the constructor and stays null until assigned.
        /// </summary>
        public string PlayerName;
        public string SenderID;
        public string RequestID;
        public string GiftType;
        public string Data;
        public string RecepientID;
        public string GetRumRequestID;

        public InboxGiftsData(string senderID, string requestID, string giftType, string data, string recepientID, string getRumRequestID)
        {
            InboxType = InboxTypes.Gift;
            SenderID = senderID;
            RequestID = requestID;
            GiftType = giftType;
            Data = data;
            RecepientID = recepientID;
            GetRumRequestID = getRumRequestID;
        }
        
    }
    
    public class InboxDataPvPInvite : InboxDataWithOKAndCancell
    {
        /// <summary>
        /// Carries the battle id, the ids of the players involved and a Facebook id alongside the
        /// message.
        /// </summary>
        public long BattleID;
        public string FacebookID;
        public int[] PlayerIDs;
        public InboxDataPvPInvite(MessageTypes messageTypes, string message, long battleID, int[] playerIDs, string facebookID) : base(messageTypes, message)
        {
            BattleID = battleID;
            PlayerIDs = playerIDs;
            FacebookID = facebookID;
        }
    }    
    
    /// <summary>
    /// A received friend invite, shown with OK and cancel; the sent counterpart below derives from
    /// the OK-only class.
    /// </summary>
    public class InboxDataInviteFriend : InboxDataWithOKAndCancell
    {
        public int SenderID;
        public string HeroName;
        public int HeroLevel;

        public InboxDataInviteFriend(MessageTypes messageTypes, string message, int senderID, string hName, int hLevel) : base(messageTypes, message)
        {
            SenderID = senderID;
            HeroName = hName;
            HeroLevel = hLevel;
        }
    }
    
    public class InboxDataInviteFriendSent : InboxDataWithOK
    {
        public int AccountID;
        public string HeroName;
        public int HeroLevel;

        public InboxDataInviteFriendSent(MessageTypes messageTypes, string message, int accountID, string hName, int hLevel) : base(messageTypes, message)
        {
            AccountID = accountID;
            HeroName = hName;
            HeroLevel = hLevel;
        }
    }
}
