/*
 * Holds one player's client-side game state and sends all of that player's server requests. Units,
 * buildings, resources, inventory, guild, quests, chat, inbox, reports and news sit in public
 * fields that other code fills and reads. Most methods follow one pattern: store a callback in a
 * slot on the ResponseReciver, then forward the request to the IPlayerData controller. The
 * two-argument constructor links the three objects by handing this instance to the controller
 * through SetPlayer and taking the receiver from it. Most slots are assigned with "=", so a later
 * call replaces the earlier callback, while a few use "+=" and collect callbacks. Set...Handler
 * methods only store a callback, and Request methods without a handler parameter only send.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using System.Runtime.CompilerServices;

namespace melritec.unity.pirates.playerData
{
    public class PlayerData {
		/// <summary>
		/// Neither constructor creates this, so it stays null until other code assigns it.
		/// </summary>
		public CharacterData PlayerCharacter;
        /// <summary>
        /// Keyed by UnitData.id, as AddUnit shows. GetUnit, AddUnit and RemoveUnit are the only
        /// methods here that touch it.
        /// </summary>
        public Dictionary<int, UnitData> PlayerUnits;
        /// <summary>
        /// Created empty by the default constructor. Nothing in this class adds to or removes from
        /// it.
        /// </summary>
        public Dictionary<int, BuildingData> PlayerBuildings;
        /// <summary>
        /// The inline initializer runs before either constructor body, so this dictionary exists
        /// even on a default-constructed instance.
        /// </summary>
        public Dictionary<int, ScoreDataPlayer> PlayerFacebookFriends = new Dictionary<int, ScoreDataPlayer>();

        /// <summary>
        /// Created empty by the default constructor, so it is never null after construction unless
        /// other code replaces it.
        /// </summary>
        public RegionData PlayerMissionsData;

        /// <summary>
        /// This field and the next two are not created here and stay null until assigned.
        /// PlayerHighScore, below them, is created in the default constructor.
        /// </summary>
        public Resources PlayerResources;
        public MaxResourcesAmount MaxPlayerResourcesAmount;
        public Inventory PlayerInventory;
        public ScoreData PlayerHighScore;

        /// <summary>
        /// ChatHistory and LeagueData are both created in the default constructor.
        /// </summary>
        public ChatHistoryData ChatHistory;
        public LeagueData LeagueData;
        /// <summary>
        /// IsInGuild reads only this field, so a null value here is what makes the player count as
        /// not in a guild.
        /// </summary>
        public ScoreDataGuild PlayerGuild;
        /// <summary>
        /// Only the two-argument constructor creates this. AddUnit and RemoveUnit dereference it.
        /// </summary>
        public PlayerSortedUnitsManager SortedUnitsManager;

        /// <summary>
        /// Created in the default constructor, so it is non-null on every instance.
        /// </summary>
        public melritec.unity.pirates.quests.QuestsData PlayerQuests;

        /// <summary>
        /// Starts null. AddInboxMessage creates it on the first message, and RemoveInboxMessage
        /// accepts the null case.
        /// </summary>
        public List<InboxData> PlayerInboxData;

        /// <summary>
        /// Created in the default constructor. Nothing in this class changes its contents.
        /// </summary>
        public List<AchivementData> PlayerAchivements;

        /// <summary>
        /// This list and PlayerNews below are never created here and stay null until other code
        /// assigns them.
        /// </summary>
        public List<ReportData> PlayerReportData;

        public List<NewData> PlayerNews;

		/// <summary>
		/// Controller that every Request, Send and Disconnect method forwards to, and that answers
		/// IsConnected and IsModerator. Only the two-argument constructor assigns it.
		/// </summary>
		private IPlayerData m_PlayerData;
        /// <summary>
        /// Holds the deviceID given to the two-argument constructor and is exposed through
        /// PlayerID.
        /// </summary>
        private string m_PlayerID;
		/// <summary>
		/// Receiver taken from the controller. Its slots are where every Request and Set...Handler
		/// method stores its callback.
		/// </summary>
		private ResponseReciver m_Reciver;

        /// <summary>
        /// Creates the collections and data objects but not the controller, the receiver or
        /// SortedUnitsManager. Request methods, the IsConnected and IsModerator checks, RemoveUnit
        /// and AddUnit with addOnStart false therefore need the two-argument constructor.
        /// </summary>
        public PlayerData(){
            PlayerUnits = new Dictionary<int, UnitData> ();
            PlayerBuildings = new Dictionary<int, BuildingData> ();
            PlayerAchivements = new List<AchivementData> ();
            PlayerMissionsData = new RegionData();
            PlayerHighScore = new ScoreData ();
            ChatHistory = new ChatHistoryData();
            this.LeagueData = new LeagueData();
            PlayerQuests = new melritec.unity.pirates.quests.QuestsData();
        }

        /// <summary>
        /// this() runs before the body, so the collections already exist when SetPlayer receives
        /// this instance. SortedUnitsManager is created last and is still null during SetPlayer.
        /// </summary>
        public PlayerData(string deviceID, IPlayerData playerController):this()
        {
            m_PlayerID = deviceID;

            // The controller is stored first so that both of the next calls go through it.
            m_PlayerData = playerController;
            // SetPlayer is called before GetResponseReciver, so the controller already holds this
            // player when it hands back the receiver.
            m_PlayerData.SetPlayer(this);
            m_Reciver = m_PlayerData.GetResponseReciver();

            // Created only here. AddUnit and RemoveUnit read SortedUnitsCount from it.
            SortedUnitsManager = new PlayerSortedUnitsManager();
        }

		/// <summary>
		/// Returns the device id passed at construction, or null on an instance built with the
		/// default constructor.
		/// </summary>
		public string PlayerID {
			get { return m_PlayerID; }
		}

        /// <summary>
        /// No separate membership flag is kept. Assigning or clearing PlayerGuild alone changes
        /// this result.
        /// </summary>
        public bool IsInGuild
        {
            get { return (PlayerGuild != null); }
        }

		/// <summary>
		/// Exposes the same receiver the Request methods write into, so outside code sees and can
		/// change the same callback slots.
		/// </summary>
		public ResponseReciver Reciver {
			get { return m_Reciver; }
		}

		/// <summary>
		/// Asks the controller on every read and keeps no cached state. It needs the two-argument
		/// constructor.
		/// </summary>
		public bool IsConnected
		{
			get { return m_PlayerData.IsConnected(); }
		}

        /// <summary>
        /// Also queried fresh from the controller on each read, with the same constructor
        /// requirement as IsConnected.
        /// </summary>
        public bool IsModerator
        {
            get { return m_PlayerData.IsModerator(); }
        }

        /// <summary>
        /// The ContainsKey check turns a missing id into null instead of the KeyNotFoundException
        /// the indexer would throw. For example, GetUnit(5) with no key 5 returns null.
        /// </summary>
        public UnitData GetUnit(int shipId){
            if (PlayerUnits.ContainsKey (shipId)) {
                return PlayerUnits[shipId];
            }
            return null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate id before the sorted list is
        /// touched, so a failed add changes nothing. With addOnStart true, the unit goes only into
        /// PlayerUnits and the sorted list is left as it is.
        /// </summary>
        public void AddUnit(UnitData uData, bool addOnStart = false, bool addAtBegin = false){
            PlayerUnits.Add (uData.id, uData);

            if (!addOnStart)
            {
                // An empty sorted list is refilled rather than extended, and addAtBegin is ignored
                // in that case. For example, adding unit 3 while SortedUnitsCount is 0 calls
                // FillDefaultSortedUnits and never calls AddUnit(3, addAtBegin).
                if (SortedUnitsManager.SortedUnitsCount == 0)
                {
                    SortedUnitsManager.FillDefaultSortedUnits();
                }
                else
                {
                    // With a non-empty sorted list, only the new id is inserted, and addAtBegin is
                    // passed through unchanged.
                    SortedUnitsManager.AddUnit(uData.id, addAtBegin);
                }
            }
        }

        /// <summary>
        /// Dictionary.Remove returns false for an unknown id instead of throwing, and that result
        /// is ignored. The sorted list is touched only when it holds entries, so removing from an
        /// empty list calls nothing on the manager.
        /// </summary>
        public void RemoveUnit(int shipId){
            PlayerUnits.Remove (shipId);

            if (SortedUnitsManager.SortedUnitsCount > 0)
            {
                SortedUnitsManager.RemoveUnit(shipId);
            }
        }

        /// <summary>
        /// The list is created lazily, so it exists only once at least one message has been added
        /// this way or assigned from outside.
        /// </summary>
        public void AddInboxMessage(InboxData msg){
            if (PlayerInboxData == null) {
                PlayerInboxData = new List<InboxData> ();
            }
            PlayerInboxData.Add (msg);
        }

        /// <summary>
        /// A null list makes this a no-op. List.Remove drops only the first element equal to msg
        /// and quietly returns false if there is none.
        /// </summary>
        public void RemoveInboxMessage(InboxData msg){
            if (PlayerInboxData != null) {
                PlayerInboxData.Remove (msg);
            }
        }

        /// <summary>
        /// Forwards only to the controller. Every local field keeps its value after disconnecting.
        /// </summary>
        public void Disconnect(){
            m_PlayerData.Disconnect ();
		}
			
		/// <summary>
		/// Uses "+=", so each call adds another subscriber. Calling it twice with the same handler
		/// makes that handler run twice whenever the slot fires, unless other code removes it.
		/// </summary>
		public void RequestServerTime(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnServerTimeRecive += reciveHandler;
            m_PlayerData.RequestServerTime ();
		}

        /// <summary>
        /// Sends without storing any callback, so no receiver slot changes.
        /// </summary>
        public void RequestKeepAlive(){
            m_PlayerData.RequestKeepAlive ();
        }

		/// <summary>
		/// The handler is stored before the request is sent, so a reply delivered during the send
		/// call still finds it. "=" drops any earlier callback in this slot.
		/// </summary>
		public void RequestFullPlayerData(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnFullPlayerDataRecive = reciveHandler;
            m_PlayerData.RequestFullPlayerData ();
		}

        /// <summary>
        /// The resource type and amount go to the controller unchecked, so a zero or negative value
        /// is passed on as it is.
        /// </summary>
        public void RequestConvertResToCrystal(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes resType, int value){
            m_Reciver.OnConvertResToCrystalRecive = reciveHandler;
            m_PlayerData.RequestConvertResToCrystal (resType, value);
        }

        /// <summary>
        /// The GDPR confirmation takes no arguments. Only the callback slot and the send are
        /// involved.
        /// </summary>
        public void RequestSetConfirmGDPR(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnSetConfirmGDPRRecive = reciveHandler;
            m_PlayerData.RequestSetConfirmGDPR();
        }

        /// <summary>
        /// Sends without storing a callback. The message-handler setters below are the only methods
        /// here that fill the message slots.
        /// </summary>
        public void SendMessage(string message){
            m_PlayerData.SendMessage (message);
        }

        /// <summary>
        /// Takes the same form as SendMessage but goes through the controller's guild channel, with
        /// no guild check made here.
        /// </summary>
        public void SendGuildMessage(string message)
        {
            m_PlayerData.SendGuildMessage(message);
        }

        /// <summary>
        /// This and the next four setters use the MessagesRecivedHadler delegate type rather than
        /// DataRecivedHandler. Each one replaces its slot's previous callback.
        /// </summary>
        public void SetPublicMessageHandler(ResponseReciver.MessagesRecivedHadler reciveHandler){
            m_Reciver.OnPublicMessagesRecive = reciveHandler;
	    }
	
	    public void SetPrivateMessageHandler(ResponseReciver.MessagesRecivedHadler reciveHandler){
            m_Reciver.OnPrivateMessagesRecive = reciveHandler;
	    }

        public void SetGuildMessageHandler(ResponseReciver.MessagesRecivedHadler reciveHandler){
            m_Reciver.OnGuildMessagesRecive = reciveHandler;
        }

        public void SetModeratorMessageHandler(ResponseReciver.MessagesRecivedHadler reciveHandler)
        {
            m_Reciver.OnModeratorMessageRecive = reciveHandler;
        }

        public void SetAdminMessageHandler(ResponseReciver.MessagesRecivedHadler reciveHandler)
        {
            m_Reciver.OnAdminMessageRecive = reciveHandler;
        }

        /// <summary>
        /// The room enter and exit setters use a third delegate type, RoomPlayerEventHandler,
        /// stored in two separate slots.
        /// </summary>
        public void SetPlayerRoomEnterHandler(ResponseReciver.RoomPlayerEventHandler reciveHandler){
            m_Reciver.OnPlayerRoomEnterRecive = reciveHandler;
	    }

	    public void SetPlayerRoomExitHandler(ResponseReciver.RoomPlayerEventHandler reciveHandler){
            m_Reciver.OnPlayerRoomExitRecive = reciveHandler;
	    }

        /// <summary>
        /// player_id is forwarded as given. The reply goes to OnShowPlayerIslandRecive, replacing
        /// any earlier callback there.
        /// </summary>
        public void RequestShowPlayerIsland(ResponseReciver.DataRecivedHandler reciveHandler, int player_id){
            m_Reciver.OnShowPlayerIslandRecive = reciveHandler;
            m_PlayerData.RequestShowPlayerIsland (player_id);
        }

        public void RequestWatchVideoReward(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnWatchVideoRewardRecive = reciveHandler;
            m_PlayerData.RequestWatchVideoReward ();
        }

        /// <summary>
        /// The notification id and language are both forwarded as plain strings, with no validation
        /// here.
        /// </summary>
        public void RequestRegisterNotificationsID(ResponseReciver.DataRecivedHandler reciveHandler, string id, string language){
            m_Reciver.OnRegisterNotificationsIDRecive = reciveHandler;
            m_PlayerData.RequestRegisterNotificationsID (id, language);
        }

        /// <summary>
        /// Takes no arguments. Only the callback slot and the send are involved.
        /// </summary>
        public void RequestClearWasAttack(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnClearWasAttackRecive = reciveHandler;
            m_PlayerData.RequestClearWasAttack ();
        }

        /// <summary>
        /// One of the few slots filled with "+=", so repeated calls stack callbacks rather than
        /// replacing them.
        /// </summary>
        public void RequestSetViewedDefenceReports(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnSetViewedDefenceReportsRecive += reciveHandler;
            m_PlayerData.RequestSetViewedDefenceReports();
        }

        public void RequestGetMysteryBoxReward(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnGetMysteryBoxRewardRecive = reciveHandler;
            m_PlayerData.RequestGetMysteryBoxReward();
        }

        /// <summary>
        /// Only stores the callback. Nothing in this class sends a request that pairs with it.
        /// </summary>
        public void SetInviteToBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnInviteToBattleRecive = reciveHandler;
        }

        public void RequestRegisterPlayerID(ResponseReciver.DataRecivedHandler reciveHandler, string playerID){
            m_Reciver.OnRegisterPlayerIDRecive = reciveHandler;
            m_PlayerData.RequestRegisterPlayerID (playerID);
        }

        public void RequestTopPlayers(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTopPlayersRecive = reciveHandler;
            m_PlayerData.RequestTopPlayers ();
        }

        public void RequestPlayerLeague(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnPlayerLeagueRecive = reciveHandler;
            m_PlayerData.RequestPlayerLeague();
        }

        public void RequestTopPvPTournament(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTopPvPTournamentRecive = reciveHandler;
            m_PlayerData.RequestTopPvPTournament ();
        }

        /// <summary>
        /// Fills OnBanPlayerChatRecive. RequestBanPlayerChat sends without a handler, so call this
        /// first if a callback is wanted.
        /// </summary>
        public void SetBatPlayerChatHandler(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnBanPlayerChatRecive = reciveHandler;
        }

        /// <summary>
        /// targetID and minutes are forwarded unchecked. A zero or negative duration is passed on
        /// unchanged.
        /// </summary>
        public void RequestBanPlayerChat(int targetID, int minutes)
        {
            m_PlayerData.RequestBanPlayerChat(targetID, minutes);
        }

        /// <summary>
        /// Paired with RequestAssessmentPlayer below, which sends without storing a callback, so
        /// this setter is the only way to fill OnAssessmentPlayerRecive here.
        /// </summary>
        public void SetAssessmentPlayerHandler(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnAssessmentPlayerRecive = reciveHandler;
        }

        public void RequestAssessmentPlayer(int targetID, int AssessmentTypeID)
        {
            m_PlayerData.RequestAssessmentPlayer(targetID, AssessmentTypeID);
        }

        /// <summary>
        /// socialID and type are forwarded as given. The reply slot is separate from the ones used
        /// by the two account requests below.
        /// </summary>
        public void RequestSocialLogin(ResponseReciver.DataRecivedHandler reciveHandler, string socialID, string type){
            m_Reciver.OnSocialLoginRecive = reciveHandler;
            m_PlayerData.RequestSocialLogin (socialID, type);
        }

        /// <summary>
        /// This request and RequestReassignAccount both take an existing id but use different
        /// slots, so their callbacks do not replace each other.
        /// </summary>
        public void RequestLeaveCurrentAccount(ResponseReciver.DataRecivedHandler reciveHandler, string existID){
            m_Reciver.OnLeaveCurrentAccountRecive = reciveHandler;
            m_PlayerData.RequestLeaveCurrentAccount (existID);
        }

        public void RequestReassignAccount(ResponseReciver.DataRecivedHandler reciveHandler, string existID){
            m_Reciver.OnReassignAccountRecive = reciveHandler;
            m_PlayerData.RequestReassignAccount (existID);
        }

        /// <summary>
        /// The friend id array is handed to the controller as the same reference, with no check
        /// here for null or empty.
        /// </summary>
        public void RequestFriendList(ResponseReciver.DataRecivedHandler reciveHandler, string[] friendsIDs){
            m_Reciver.OnFriendListRecive = reciveHandler;
            m_PlayerData.RequestFriendList (friendsIDs);
        }

        /// <summary>
        /// All four identifiers are forwarded in this order. playerID is taken as a parameter
        /// rather than read from m_PlayerID.
        /// </summary>
        public void RequestSendGiftToFriends(ResponseReciver.DataRecivedHandler reciveHandler, string giftType, string playerID, string[] friendIDs, string requestID){
            m_Reciver.OnSendGiftToFriendsRecive = reciveHandler;
            m_PlayerData.RequestSendGiftToFriends (giftType, playerID, friendIDs, requestID);
        }

        /// <summary>
        /// This also takes playerID explicitly rather than using PlayerID.
        /// </summary>
        public void RequestGetGiftFromFriend(ResponseReciver.DataRecivedHandler reciveHandler, string playerID, string friendID, string requestID){
            m_Reciver.OnGetGiftFromFriendRecive = reciveHandler;
            m_PlayerData.RequestGetGiftFromFriend (playerID, friendID, requestID);
        }

        /// <summary>
        /// recipientIDs is forwarded as the same array reference. An empty array is passed on
        /// unchanged.
        /// </summary>
        public void RequestSendPrivateMessages(ResponseReciver.DataRecivedHandler reciveHandler, int[] recipientIDs, string message){
            m_Reciver.OnSendPrivateMessagesRecive = reciveHandler;
            m_PlayerData.RequestSendPrivateMessages (recipientIDs, message);
        }

        /// <summary>
        /// The room name selects which public history is requested. There is one slot for all
        /// rooms, so overlapping requests share the latest callback.
        /// </summary>
        public void RequestPublicChatHistory(ResponseReciver.DataRecivedHandler reciveHandler, string roomName){
            m_Reciver.OnPublicChatHistoryRecive = reciveHandler;
            m_PlayerData.RequestPublicChatHistory (roomName);
        }

        /// <summary>
        /// Fills OnChatHistoryRecive and calls RequestChatHistory, whose names differ from this
        /// method's. It does not use the public-history slot.
        /// </summary>
        public void RequestPrivateChatHistory(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnChatHistoryRecive = reciveHandler;
            m_PlayerData.RequestChatHistory ();
        }

        /// <summary>
        /// senderID is forwarded as given, with its own reply slot.
        /// </summary>
        public void RequestVisitChat(ResponseReciver.DataRecivedHandler reciveHandler, int senderID){
            m_Reciver.OnVisitChatRecive = reciveHandler;
            m_PlayerData.RequestVisitChat (senderID);
        }

		/// <summary>
		/// Sends without a callback. SetFriendInviteHandler is the only method here that fills
		/// OnFriendInviteRecive.
		/// </summary>
		public void RequestFriendInvite(int target_id){
            m_PlayerData.RequestFriendInvite (target_id);
		}

		public void SetFriendInviteHandler(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnFriendInviteRecive = reciveHandler;
		}

		/// <summary>
		/// Follows the same send-only pattern. SetRemoveFriendInviteHandler fills the matching
		/// slot.
		/// </summary>
		public void RequestRemoveFriendInvite(int target_id){
            m_PlayerData.RequestRemoveFriendInvite (target_id);
		}

		public void SetRemoveFriendInviteHandler(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnRemoveFriendInviteRecive = reciveHandler;
		}

		/// <summary>
		/// Sends only. SetAcceptFriendHandler is the matching setter.
		/// </summary>
		public void RequestAcceptFriend(int target_id){
            m_PlayerData.RequestAcceptFriend (target_id);
		}

		public void SetAcceptFriendHandler(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnAcceptFriendRecive = reciveHandler;
		}

		/// <summary>
		/// Sends only. SetDeclineFriendHandler is the matching setter.
		/// </summary>
		public void RequestDeclineFriend(int target_id){
            m_PlayerData.RequestDeclineFriend (target_id);
		}

		public void SetDeclineFriendHandler(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnDeclineFriendRecive = reciveHandler;
		}

		/// <summary>
		/// Sends only. SetRemoveFriendHandler is the matching setter.
		/// </summary>
		public void RequestRemoveFriend(int target_id){
            m_PlayerData.RequestRemoveFriend (target_id);
		}

		public void SetRemoveFriendHandler(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnRemoveFriendRecive = reciveHandler;
		}

		/// <summary>
		/// Unlike the other friend calls, this one takes its callback directly. The name string is
		/// forwarded unchecked.
		/// </summary>
		public void RequestFindFriends(ResponseReciver.DataRecivedHandler reciveHandler, string name){
			m_Reciver.OnFindFriendsRecive = reciveHandler;
            m_PlayerData.RequestFindFriends (name);
		}

        /// <summary>
        /// The unit type travels as a string. currency is passed through to the controller with the
        /// type and name.
        /// </summary>
        public void RequestBuildShip(ResponseReciver.DataRecivedHandler reciveHandler, string unitTypeStr, string unitName,  ResourceTypes currency){
            m_Reciver.OnBuildShipRecive = reciveHandler;
            m_PlayerData.RequestBuildShip (unitTypeStr, unitName, currency);
        }

		/// <summary>
		/// Takes no arguments and has a slot separate from both RequestBuildShip and
		/// RequestFinishBuildingShip.
		/// </summary>
		public void RequestBuildingShip(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnBuildingShipRecive = reciveHandler;
            m_PlayerData.RequestBuildingShip ();
		}

        /// <summary>
        /// shipId is not checked against PlayerUnits here, and the local collections are not
        /// changed.
        /// </summary>
        public void RequestFinishBuildingShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
            m_Reciver.OnFinishBuildingShipRecive = reciveHandler;
            m_PlayerData.RequestFinishBuildingShip (shipId);
        }

        /// <summary>
        /// The upgrade type is a string. Ship id and currency are forwarded unchanged.
        /// </summary>
        public void RequestUpgradeShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId, string upgradeTypeStr, ResourceTypes currency){
            m_Reciver.OnUpgradeShipRecive = reciveHandler;
            m_PlayerData.RequestUpgradeShip (shipId, upgradeTypeStr, currency);
        }

		public void RequestUpgradingShip(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnUpgradingShipRecive = reciveHandler;
            m_PlayerData.RequestUpgradingShip ();
		}

        public void RequestFinishUpgradingShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
            m_Reciver.OnFinishUpgradingShipRecive = reciveHandler;
            m_PlayerData.RequestFinishUpgradingShip (shipId);
        }

		/// <summary>
		/// itemIDs is forwarded as the same array reference, with no check here for null or empty.
		/// </summary>
		public void RequestCustomizeShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId, int[] itemIDs, ResourceTypes currency){
			m_Reciver.OnCustomizeShipRecive = reciveHandler;
            m_PlayerData.RequestCustomizeShip (shipId, itemIDs, currency);
		}

        public void RequestRepairShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId, ResourceTypes currency){
            m_Reciver.OnRepairShipRecive = reciveHandler;
            m_PlayerData.RequestRepairShip (shipId, currency);
        }

        /// <summary>
        /// onlyDefenceShips is passed straight through. Both flag values share this one callback
        /// slot.
        /// </summary>
        public void RequestRepairAllShips(ResponseReciver.DataRecivedHandler reciveHandler, bool onlyDefenceShips){
            m_Reciver.OnRepairAllShipsRecive = reciveHandler;
            m_PlayerData.RequestRepairAllShips (onlyDefenceShips);
        }

        public void RequestRepairingShip(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnRepairingShipRecive = reciveHandler;
            m_PlayerData.RequestRepairingShip ();
        }

        public void RequestFinishRepairingShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
            m_Reciver.OnFinishRepairingShipRecive = reciveHandler;
            m_PlayerData.RequestFinishRepairingShip (shipId);
        }

        /// <summary>
        /// shipIDs is forwarded as given, keeping the caller's element order.
        /// </summary>
        public void RequestRepairShipsInOrder(ResponseReciver.DataRecivedHandler reciveHandler, int[] shipIDs, ResourceTypes currency){
            m_Reciver.OnRepairShipsInOrderRecive = reciveHandler;
            m_PlayerData.RequestRepairShipsInOrder (shipIDs, currency);
        }

        public void RequestRepairingShipsInOrder(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnRepairingShipsInOrderRecive = reciveHandler;
            m_PlayerData.RequestRepairingShipsInOrder ();
        }

        /// <summary>
        /// Unlike RequestRepairShipsInOrder, this sends no currency, only the ship id array.
        /// </summary>
        public void RequestSetShipsRepairOrder(ResponseReciver.DataRecivedHandler reciveHandler, int[] shipIDs){
            m_Reciver.OnSetShipsRepairOrderRecive = reciveHandler;
            m_PlayerData.RequestSetShipsRepairOrder (shipIDs);
        }

		public void RequestFinishRepairingOrder(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnFinishRepairingOrderRecive = reciveHandler;
            m_PlayerData.RequestFinishRepairingOrder ();
		}

		/// <summary>
		/// mapPoint is forwarded unchanged. No local unit or map state changes here.
		/// </summary>
		public void RequestPlaceDefenceShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId, Point mapPoint){
			m_Reciver.OnPlaceDefenceShipRecive = reciveHandler;
            m_PlayerData.RequestPlaceDefenceShip (shipId, mapPoint);
		}

		public void RequestCollectAllShips(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnCollectAllShipsRecive = reciveHandler;
            m_PlayerData.RequestCollectAllShips ();
		}

		/// <summary>
		/// Only the request is sent. PlayerUnits keeps the ship until other code calls RemoveUnit.
		/// </summary>
		public void RequestSellShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
			m_Reciver.OnSellShipRecive = reciveHandler;
            m_PlayerData.RequestSellShip (shipId);
		}

		/// <summary>
		/// The structure id is forwarded unchecked. PlayerBuildings is not changed here.
		/// </summary>
		public void RequestSellStructure(ResponseReciver.DataRecivedHandler reciveHandler, int structureId){
			m_Reciver.OnSellStructureRecive = reciveHandler;
            m_PlayerData.RequestSellStructure (structureId);
		}

		public void RequestPlaceStructure(ResponseReciver.DataRecivedHandler reciveHandler, int structureId, Point mapPoint){
			m_Reciver.OnPlaceStructureRecive = reciveHandler;
            m_PlayerData.RequestPlaceStructure (structureId, mapPoint);
		}

		public void RequestCollectStructureResources(ResponseReciver.DataRecivedHandler reciveHandler, int structureId){
			m_Reciver.OnCollectStructureResourcesRecive = reciveHandler;
            m_PlayerData.RequestCollectStructureResources (structureId);
		}

		public void RequestStructuresCollectedResources(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnStructuresCollectedResourcesRecive = reciveHandler;
            m_PlayerData.RequestStructuresCollectedResources ();
		}

		/// <summary>
		/// The structure type, map point and currency go to the controller in this order.
		/// </summary>
		public void RequestBuildStructure(ResponseReciver.DataRecivedHandler reciveHandler, StructureTypes structureType, Point mapPoint, ResourceTypes currency){
			m_Reciver.OnBuildStructureRecive = reciveHandler;
            m_PlayerData.RequestBuildStructure (structureType, mapPoint, currency);
		}

		public void RequestUpgradeStructure(ResponseReciver.DataRecivedHandler reciveHandler, int structureId, ResourceTypes currency){
			m_Reciver.OnUpgradeStructureRecive = reciveHandler;
            m_PlayerData.RequestUpgradeStructure (structureId, currency);
		}

		/// <summary>
		/// The plural and singular construction requests below use separate slots, so their
		/// callbacks do not replace each other.
		/// </summary>
		public void RequestConstarctionStructures(ResponseReciver.DataRecivedHandler reciveHandler){
			m_Reciver.OnConstarctionStructuresRecive = reciveHandler;
            m_PlayerData.RequestConstarctionStructures ();
		}

        public void RequestConstarctionStructure(ResponseReciver.DataRecivedHandler reciveHandler, int buidingId){
            m_Reciver.OnConstarctionStructureRecive = reciveHandler;
            m_PlayerData.RequestConstarctionStructure (buidingId);
        }

		/// <summary>
		/// Each id is forwarded unchecked to its controller call, and each reply uses its own slot.
		/// </summary>
		public void RequestFinishConstructionStructure(ResponseReciver.DataRecivedHandler reciveHandler, int buildingId){
			m_Reciver.OnFinishConstructionStructureRecive = reciveHandler;
            m_PlayerData.RequestFinishConstructionStructure (buildingId);
		}

        public void RequestCancelConstructionStructure(ResponseReciver.DataRecivedHandler reciveHandler, int buildingId){
            m_Reciver.OnCancelConstructionStructureRecive = reciveHandler;
            m_PlayerData.RequestCancelConstructionStructure (buildingId);
        }

        public void RequestRepairStructure(ResponseReciver.DataRecivedHandler reciveHandler, int structureId, ResourceTypes currency){
            m_Reciver.OnRepairStructureRecive = reciveHandler;
            m_PlayerData.RequestRepairStructure (structureId, currency);
        }

        /// <summary>
        /// The structureTypes value is forwarded unchanged, with no filtering here.
        /// </summary>
        public void RequestRepairAllStructures(ResponseReciver.DataRecivedHandler reciveHandler, StructureTypes structureTypes, ResourceTypes currency){
            m_Reciver.OnRepairAllStructuresRecive = reciveHandler;
            m_PlayerData.RequestRepairAllStructures (structureTypes, currency);
        }

        public void RequestRepairingStructures(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnRepairingStructuresRecive = reciveHandler;
            m_PlayerData.RequestRepairingStructures ();
        }

        public void RequestFinishRepairStructure(ResponseReciver.DataRecivedHandler reciveHandler, int structureId){
            m_Reciver.OnFinishRepairStructureRecive = reciveHandler;
            m_PlayerData.RequestFinishRepairStructure (structureId);
        }

		/// <summary>
		/// The item type is forwarded as given. PlayerInventory is not touched here.
		/// </summary>
		public void RequestBuyInventoryItem(ResponseReciver.DataRecivedHandler reciveHandler, InventoryItemType itemType){
			m_Reciver.OnBuyInventoryItemRecive = reciveHandler;
            m_PlayerData.RequestBuyInventoryItem (itemType);
		}

		/// <summary>
		/// Uses "+=", so each sell call adds a callback. Three calls with the same handler make it
		/// run three times whenever the slot fires, unless other code removes it.
		/// </summary>
		public void RequestSellInventoryItems(ResponseReciver.DataRecivedHandler reciveHandler, InventoryItemType itemType, int count){
			m_Reciver.OnSellInventoryItemsRecive += reciveHandler;
            m_PlayerData.RequestSellInventoryItems (itemType, count);
		}

		public void RequestSellEquipementItem(ResponseReciver.DataRecivedHandler reciveHandler, InventoryItemType itemType){
			m_Reciver.OnSellEquipementItemRecive = reciveHandler;
            m_PlayerData.RequestSellEquipementItem (itemType);
		}

		public void RequestCreateCollection(ResponseReciver.DataRecivedHandler reciveHandler, int collectionId){
			m_Reciver.OnCreateCollectionRecive = reciveHandler;
            m_PlayerData.RequestCreateCollection (collectionId);
		}

		/// <summary>
		/// cellIndex is not range-checked here, and the skill type is passed as a string.
		/// </summary>
		public void RequestSelectActiveSkill(ResponseReciver.DataRecivedHandler reciveHandler, int cellIndex, string skillTypeStr){
			m_Reciver.OnSelectActiveSkillRecive = reciveHandler;
            m_PlayerData.RequestSelectActiveSkill (cellIndex, skillTypeStr);
		}

		public void RequestEquipItem(ResponseReciver.DataRecivedHandler reciveHandler, InventoryItemType itemType){
			m_Reciver.OnEquipItemRecive = reciveHandler;
            m_PlayerData.RequestEquipItem (itemType);
		}

		/// <summary>
		/// The parameter kind is a CharacterData.HeroParams value, forwarded unchanged.
		/// </summary>
		public void RequestUpHeroParam(ResponseReciver.DataRecivedHandler reciveHandler, CharacterData.HeroParams paramType){
			m_Reciver.OnUpHeroParamRecive = reciveHandler;
            m_PlayerData.RequestUpHeroParam (paramType);
		}

		/// <summary>
		/// Name and avatar id travel together in one request.
		/// </summary>
		public void RequestRenameHero(ResponseReciver.DataRecivedHandler reciveHandler, string heroName, int avatarID){
			m_Reciver.OnRenameHeroRecive = reciveHandler;
            m_PlayerData.RequestRenameHero (heroName, avatarID);
		}

        public void RequestBuyEquipment(ResponseReciver.DataRecivedHandler reciveHandler, InventoryItemType itemType, ResourceTypes currency)
        {
			m_Reciver.OnBuyEquipmentRecive = reciveHandler;
            m_PlayerData.RequestBuyEquipment(itemType, currency);
		}

		public void RequestFillResources(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes resourceType){
			m_Reciver.OnFillResourcesRecive = reciveHandler;
            m_PlayerData.RequestFillResources (resourceType);
		}

		/// <summary>
		/// The shield kind is a CharacterData.ShieldTypes value.
		/// </summary>
		public void RequestBuyShield(ResponseReciver.DataRecivedHandler reciveHandler, CharacterData.ShieldTypes shieldType){
			m_Reciver.OnBuyShieldRecive = reciveHandler;
            m_PlayerData.RequestBuyShield (shieldType);
		}

        public void RequestObtainBuyedItems(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnObtainBuyedItemsRecive = reciveHandler;
            m_PlayerData.RequestObtainBuyedItems ();
        }

        /// <summary>
        /// This, RequestLearningShipSkill and RequestFinishLearnShipSkill each have their own slot.
        /// </summary>
        public void RequestLearnShipSkill(ResponseReciver.DataRecivedHandler reciveHandler, string shipTypeStr, ResourceTypes currency){
            m_Reciver.OnLearnShipSkillRecive = reciveHandler;
            m_PlayerData.RequestLearnShipSkill (shipTypeStr, currency);
        }

        public void RequestLearningShipSkill(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnLearningShipSkillRecive = reciveHandler;
            m_PlayerData.RequestLearningShipSkill ();
        }

        public void RequestFinishLearnShipSkill(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnFinishLearnShipSkillRecive = reciveHandler;
            m_PlayerData.RequestFinishLearnShipSkill ();
        }

        /// <summary>
        /// Fills OnStartMultiplayerBattleRecive, a different slot from the OnStartBattleRecive used
        /// by the start requests below.
        /// </summary>
        public void SetStartMultiplayerBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartMultiplayerBattleRecive = reciveHandler;
        }

        /// <summary>
        /// Every start request from here through RequestStartPvPTournamentBattle uses "+=" on the
        /// shared OnStartBattleRecive. After RequestStartSingleBattle(h1) and then
        /// RequestStartPvPBattle(h2), the slot holds h1 and h2, and both run when it fires.
        /// </summary>
        public void RequestStartTutorialBattle(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartTutorialBattle ();
        }

        public void RequestStartTutorialBattle2(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartTutorialBattle2 ();
        }

        public void RequestStartSingleBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartSingleBattle (currency);
        }

        /// <summary>
        /// regionType and missionNum are forwarded with the currency, in the order the controller
        /// expects.
        /// </summary>
        public void RequestStartBonusBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency, string regionType, int missionNum)
        {
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartBonusBattle(currency, regionType, missionNum);
        }

        public void RequestStartBossBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartBossBattle (currency);
        }

        public void RequestStartPvPBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency)
        {
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartPvPBattle(currency);
        }

        public void RequestStartNextPvPBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartNextPvPBattle (currency);
        }

        /// <summary>
        /// Forwards to the controller's RequestStartPVPRevange, whose name differs from this
        /// method's.
        /// </summary>
        public void RequestStartPvPRevangeBattle(ResponseReciver.DataRecivedHandler reciveHandler, int enemyId){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartPVPRevange (enemyId);
        }

        public void RequestStartMultiplayerBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency)
        {
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartMultiplayerBattle(currency);
        }

        /// <summary>
        /// Takes no currency, unlike RequestStartMultiplayerBattle.
        /// </summary>
        public void RequestStartMultiplayerBattleAI(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartMultiplayerBattleAI();
        }

        public void RequestStartPvPTournamentBattle(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartBattleRecive += reciveHandler;
            m_PlayerData.RequestStartPvPTournamentBattle();
        }

        /// <summary>
        /// Shares OnCancelBattleRecive with RequestCancelPrivateMultiplayerBattle, so the later
        /// call's callback replaces the earlier one.
        /// </summary>
        public void RequestCancelFindBattle(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnCancelBattleRecive = reciveHandler;
            m_PlayerData.RequestCancelFindBattle ();
        }

        /// <summary>
        /// Uses "=" on OnStartBattleRecive. This clears every callback gathered by the "+=" starts:
        /// after h1 and h2 were added, calling this with h3 leaves only h3.
        /// </summary>
        public void RequestCreatePrivateMultiplayerBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency, long battleID, int[] playerIDs)
        {
            m_Reciver.OnStartBattleRecive = reciveHandler;
            m_PlayerData.RequestCreatePrivateMultiplayerBattle(currency, battleID, playerIDs);
        }

		/// <summary>
		/// Also assigns OnStartBattleRecive with "=", which replaces anything stacked there by
		/// earlier calls.
		/// </summary>
		public void RequestStartPrivateMultiplayerBattle(ResponseReciver.DataRecivedHandler reciveHandler, ResourceTypes currency, long battleID, int[] playerIDs)
		{
			m_Reciver.OnStartBattleRecive = reciveHandler;
			m_PlayerData.RequestStartPrivateMultiplayerBattle(currency, battleID, playerIDs);
		}

        /// <summary>
        /// battleID and playerIDs are forwarded. The callback replaces the one stored by
        /// RequestCancelFindBattle.
        /// </summary>
        public void RequestCancelPrivateMultiplayerBattle(ResponseReciver.DataRecivedHandler reciveHandler, long battleID, int[] playerIDs){
            m_Reciver.OnCancelBattleRecive = reciveHandler;
            m_PlayerData.RequestCancelPrivateMultiplayerBattle (battleID, playerIDs);
        }

        /// <summary>
        /// reportID is forwarded as given, with its own replay slot.
        /// </summary>
        public void RequestBattleReplay(ResponseReciver.DataRecivedHandler reciveHandler, int reportID)
        {
            m_Reciver.OnBattleReplayRecive = reciveHandler;
            m_PlayerData.RequestBattleReplay(reportID);
        }

        /// <summary>
        /// The battle setters and the handler-free battle requests after this come in pairs. Each
        /// Set method is the only code here that fills the slot its partner's reply would use.
        /// </summary>
        public void SetEnterToBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnEnterToBattleRecive = reciveHandler;
        }

        /// <summary>
        /// The positions dictionary is passed as the same reference, and no callback is stored
        /// here.
        /// </summary>
        public void RequestEnterToBattle(Dictionary<int, Point> objectPositions){
            m_PlayerData.RequestEnterToBattle (objectPositions);
        }

        /// <summary>
        /// Uses "+=", so repeated begin calls stack callbacks on OnBeginBattleRecive.
        /// </summary>
        public void RequestBeginBattle(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnBeginBattleRecive += reciveHandler;
            m_PlayerData.RequestBeginBattle ();
        }

        public void SetExitFromBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnExitFromBattleRecive = reciveHandler;
        }

        public void RequestExitFromBattle(){
            m_PlayerData.RequestExitFromBattle ();
        }

        public void SetLeaveBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnLeaveBattleRecive = reciveHandler;
        }

        public void RequestLeaveBattle(){
            m_PlayerData.RequestLeaveBattle ();
        }

        public void SetAttackHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnAttackRecive = reciveHandler;
        }

        /// <summary>
        /// The attacker id array and target id are forwarded unchecked.
        /// </summary>
        public void RequestAttack(int[] attackerIDs, int targetID){
            m_PlayerData.RequestAttack (attackerIDs, targetID);
        }

        public void SetMoveHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnMoveRecive = reciveHandler;
        }

        /// <summary>
        /// pt is forwarded unchanged. No local unit state is updated here.
        /// </summary>
        public void RequestMove(int shipID, Point pt){
            m_PlayerData.RequestMove (shipID, pt);
        }

        public void SetUseSkillHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnUseSkillRecive = reciveHandler;
        }

        /// <summary>
        /// playerID, the skill string and targetID go to the controller in this order.
        /// </summary>
        public void RequestUseSkill(int playerID, string skillType, int targetID){
            m_PlayerData.RequestUseSkill (playerID, skillType, targetID);
        }

        public void SetUseBonusHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnUseBonusRecive = reciveHandler;
        }

        /// <summary>
        /// bonusType is passed as a string together with targetID.
        /// </summary>
        public void RequestUseBonus(string bonusType, int targetID){
            m_PlayerData.RequestUseBonus (bonusType, targetID);
        }

        public void SetTimeUpHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTimeUpRecive = reciveHandler;
        }

        public void RequestTimeUp(){
            m_PlayerData.RequestTimeUp ();
        }

        public void SetStartNextRoundHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartNextRoundRecive = reciveHandler;
        }

        public void RequestStartNextRound(){
            m_PlayerData.RequestStartNextRound ();
        }

        public void SetFinishBattleHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnFinishBattleRecive = reciveHandler;
        }

        /// <summary>
        /// Sends only. The callback must already be in place through SetFinishBattleHandler.
        /// </summary>
        public void RequestFinishBattle(){
            m_PlayerData.RequestFinishBattle ();
        }

        /// <summary>
        /// Takes no arguments. Only the callback slot and the send are involved.
        /// </summary>
        public void RequestSkipTutorial(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnSkipTutorialRecive = reciveHandler;
            m_PlayerData.RequestSkipTutorial ();
        }

        public void SetBattleMessageHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnBattleMessageRecive = reciveHandler;
        }

        /// <summary>
        /// All eight guild values are forwarded in this order, with currency last. PlayerGuild is
        /// not set here.
        /// </summary>
        public void RequestCreateGuild(ResponseReciver.DataRecivedHandler reciveHandler, string guildType, string guildName, string guildDescription, 
            int levelRequired, int iconID, int iconBGid, int iconFGid, ResourceTypes currency){
            m_Reciver.OnCreateGuildRecive = reciveHandler;
            m_PlayerData.RequestCreateGuild (guildType, guildName, guildDescription, levelRequired, iconID, iconBGid, iconFGid, currency);
        }

        /// <summary>
        /// Takes every create value except the name. Renaming goes through RequestRenameGuild and
        /// its own slot.
        /// </summary>
        public void RequestSetGuild(ResponseReciver.DataRecivedHandler reciveHandler, string guildType, string guildDescription, 
            int levelRequired, int iconID, int iconBGid, int iconFGid, ResourceTypes currency)
        {
            m_Reciver.OnSetGuildRecive = reciveHandler;
            m_PlayerData.RequestSetGuild(guildType, guildDescription, levelRequired, iconID, iconBGid, iconFGid, currency);
        }

        public void RequestRenameGuild(ResponseReciver.DataRecivedHandler reciveHandler, string name)
        {
            m_Reciver.OnRenameGuildRecive = reciveHandler;
            m_PlayerData.RequestRenameGuild(name);
        }

        /// <summary>
        /// accountId is an int, while guild ids elsewhere in this class are long.
        /// </summary>
        public void RequestInviteToGuild(ResponseReciver.DataRecivedHandler reciveHandler, int accountId){
            m_Reciver.OnInviteToGuildRecive = reciveHandler;
            m_PlayerData.RequestInviteToGuild (accountId);
        }

        public void SetInviteToGuildRequestHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnInviteToGuildRequestRecive = reciveHandler;
        }

        /// <summary>
        /// Does not check IsInGuild before sending.
        /// </summary>
        public void RequestJoinToGuild(ResponseReciver.DataRecivedHandler reciveHandler, long guildId){
            m_Reciver.OnJoinToGuildRecive = reciveHandler;
            m_PlayerData.RequestJoinToGuild (guildId);
        }

        public void SetJoinedToGuildHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnJoinedToGuildRecive = reciveHandler;
        }

        /// <summary>
        /// Fills OnJoinToGuildRequestRecive, whose name differs from this method's.
        /// </summary>
        public void SetEnterToGuildRequestHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnJoinToGuildRequestRecive = reciveHandler;
        }

        /// <summary>
        /// PlayerGuild is left as it is. IsInGuild stays true until other code clears that field.
        /// </summary>
        public void RequestLeaveGuild(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnLeaveGuildRecive = reciveHandler;
            m_PlayerData.RequestLeaveGuild ();
        }

        public void RequestDismissFromGuild(ResponseReciver.DataRecivedHandler reciveHandler, int accountId){
            m_Reciver.OnDismissFromGuildRecive = reciveHandler;
            m_PlayerData.RequestDismissFromGuild (accountId);
        }

        public void SetDismissedFromGuildHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnDismissedFromGuildRecive = reciveHandler;
        }

        /// <summary>
        /// The role travels as a string together with the account id.
        /// </summary>
        public void RequestSetGuildRole(ResponseReciver.DataRecivedHandler reciveHandler, int accountId, string role){
            m_Reciver.OnSetGuildRoleRecive = reciveHandler;
            m_PlayerData.RequestSetGuildRole (accountId, role);
        }

        public void SetGuildRoleSettedHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildRoleSettedRecive = reciveHandler;
        }

        public void RequestGuildInviteRequests(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildInviteRequestsRecive = reciveHandler;
            m_PlayerData.RequestGuildInviteRequests ();
        }

        public void RequestGuildJoinRequests(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildJoinRequestsRecive = reciveHandler;
            m_PlayerData.RequestGuildJoinRequests ();
        }

        public void RequestDeclineInviteToGuild(ResponseReciver.DataRecivedHandler reciveHandler, long guildID){
            m_Reciver.OnDeclineInviteToGuildRecive = reciveHandler;
            m_PlayerData.RequestDeclineInviteToGuild (guildID);
        }

        /// <summary>
        /// Takes an int player id, while RequestDeclineInviteToGuild takes a long guild id.
        /// </summary>
        public void RequestDeclineJoinToGuild(ResponseReciver.DataRecivedHandler reciveHandler, int playerId){
            m_Reciver.OnDeclineJoinToGuildRecive = reciveHandler;
            m_PlayerData.RequestDeclineJoinToGuild (playerId);
        }

        public void RequestGuildMembers(ResponseReciver.DataRecivedHandler reciveHandler, long guildID){
            m_Reciver.OnGuildMembersRecive = reciveHandler;
            m_PlayerData.RequestGuildMembers (guildID);
        }

        public void RequestFindGuildByName(ResponseReciver.DataRecivedHandler reciveHandler, string name){
            m_Reciver.OnFindGuildByNameRecive = reciveHandler;
            m_PlayerData.RequestFindGuildByName (name);
        }

        public void RequestRecomendedGuilds(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnRecomendedGuildsRecive = reciveHandler;
            m_PlayerData.RequestRecomendedGuilds ();
        }

        public void RequestTopGuilds(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTopGuildsRecive = reciveHandler;
            m_PlayerData.RequestTopGuilds();
        }

        public void RequestTopTournamentGuilds(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTopTournamentGuildsRecive = reciveHandler;
            m_PlayerData.RequestTopTournamentGuilds();
        }

        /// <summary>
        /// This and RequestRegainGuildShip and RequestReturnGuildShip each have their own slot. The
        /// three setters between them fill the other guild-ship slots.
        /// </summary>
        public void RequestGiveGuildShip(ResponseReciver.DataRecivedHandler reciveHandler, int playerId, int shipId){
            m_Reciver.OnGiveGuildShipRecive = reciveHandler;
            m_PlayerData.RequestGiveGuildShip (playerId, shipId);
        }

        public void SetGuildShipRecivedHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildShipRecive = reciveHandler;
        }

        public void RequestRegainGuildShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
            m_Reciver.OnRegainGuildShipRecive = reciveHandler;
            m_PlayerData.RequestRegainGuildShip (shipId);
        }

        public void SetGivenShipReturnedHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGivenShipReturnedRecive = reciveHandler;
        }

        public void RequestReturnGuildShip(ResponseReciver.DataRecivedHandler reciveHandler, int shipId){
            m_Reciver.OnReturnGuildShipRecive = reciveHandler;
            m_PlayerData.RequestReturnGuildShip (shipId);
        }

        public void SetTakenShipReturnedHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnTakenShipReturnedRecive = reciveHandler;
        }

        /// <summary>
        /// itemType here is a string, not an InventoryItemType.
        /// </summary>
        public void RequestSendItemToGuildMember(ResponseReciver.DataRecivedHandler reciveHandler, int playerId, string itemType){
            m_Reciver.OnSendItemToGuildMemberRecive = reciveHandler;
            m_PlayerData.RequestSendItemToGuildMember (playerId, itemType);
        }

        public void SetObtainItemFromGuildMemberHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnObtainItemFromGuildMemberRecive = reciveHandler;
        }

        /// <summary>
        /// messageID is a long, forwarded unchanged.
        /// </summary>
        public void RequestRemoveObtainItemMessage(ResponseReciver.DataRecivedHandler reciveHandler, long messageID){
            m_Reciver.OnRemoveObtainItemMessageRecive = reciveHandler;
            m_PlayerData.RequestRemoveObtainItemMessage (messageID);
        }

        /// <summary>
        /// bonusID and currency are forwarded together.
        /// </summary>
        public void RequestMakeBonusContribution(ResponseReciver.DataRecivedHandler reciveHandler, int bonusID, ResourceTypes currency){
            m_Reciver.OnMakeBonusContributionRecive = reciveHandler;
            m_PlayerData.RequestMakeBonusContribution (bonusID, currency);
        }

        public void SetUpdateBonusContributionHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnUpdateBonusContributionRecive = reciveHandler;
        }

        public void RequestGuildBonuses(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildBonusesRecive = reciveHandler;
            m_PlayerData.RequestGuildBonuses ();
        }

        public void RequestGuildBonusContributions(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGuildBonusContributionsRecive = reciveHandler;
            m_PlayerData.RequestGuildBonusContributions ();
        }

        /// <summary>
        /// Both shield requests take no arguments and use separate slots.
        /// </summary>
        public void RequestShieldLeftSeconds(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnShieldLeftSecondsRecive = reciveHandler;
            m_PlayerData.RequestShieldLeftSeconds ();
        }

        public void RequestShieldCancel(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnShieldCancelRecive = reciveHandler;
            m_PlayerData.RequestShieldCancel ();
        }

        public void RequestGetAchivementReward(ResponseReciver.DataRecivedHandler reciveHandler, AchivementTypes achivementType){
            m_Reciver.OnGetAchivementRewardRecive = reciveHandler;
            m_PlayerData.RequestGetAchivementReward (achivementType);
        }

        /// <summary>
        /// value is forwarded unchecked, so zero or negative amounts are passed on.
        /// </summary>
        public void RequestUpAchivementValue(ResponseReciver.DataRecivedHandler reciveHandler, AchivementTypes achivementType, int value){
            m_Reciver.OnUpAchivementValueRecive = reciveHandler;
            m_PlayerData.RequestUpAchivementValue (achivementType, value);
        }

        public void RequestGetMonthlyLoginReward(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGetMonthlyLoginRewardRecive = reciveHandler;
            m_PlayerData.RequestGetMonthlyLoginReward ();
        }

        public void RequestGetTimeLoginReward(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGetTimeLoginRewardRecive = reciveHandler;
            m_PlayerData.RequestGetTimeLoginReward ();
        }

        public void RequestGetTournamentsReward(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnGetTournamentsRewardRecive = reciveHandler;
            m_PlayerData.RequestGetTournamentsReward ();
        }

        /// <summary>
        /// Uses a slot separate from RequestGetTournamentsReward, so the two callbacks do not
        /// replace each other.
        /// </summary>
        public void RequestObtainTournamentsReward(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnObtainTournamentsRewardRecive = reciveHandler;
            m_PlayerData.RequestObtainTournamentsReward();
        }

        public void SetStartTournamentHandler(ResponseReciver.DataRecivedHandler reciveHandler){
            m_Reciver.OnStartTournamentRecive = reciveHandler;
        }

        /// <summary>
        /// Shares OnQuestsProgressRecive with SetQuestsProgressChangedHandler, so whichever of the
        /// two runs last decides which callback the slot holds.
        /// </summary>
        public void RequestQuestsProgress(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnQuestsProgressRecive = reciveHandler;
            m_PlayerData.RequestQuestsProgress();
        }

        /// <summary>
        /// Assigns the same slot as RequestQuestsProgress without sending anything.
        /// </summary>
        public void SetQuestsProgressChangedHandler(ResponseReciver.DataRecivedHandler reciveHandler)
        {
            m_Reciver.OnQuestsProgressRecive = reciveHandler;
        }

        /// <summary>
        /// questID is forwarded as given. PlayerQuests is not changed here.
        /// </summary>
        public void RequestObtainQuestReward(ResponseReciver.DataRecivedHandler reciveHandler, int questID)
        {
            m_Reciver.OnObtainQuestRewardRecive = reciveHandler;
            m_PlayerData.RequestObtainQuestReward (questID);
        }

        /// <summary>
        /// The localization string is forwarded unchecked. PlayerNews is not filled here.
        /// </summary>
        public void RequestNews(ResponseReciver.DataRecivedHandler reciveHandler, string localization)
        {
            m_Reciver.OnNewsRecive = reciveHandler;
            m_PlayerData.RequestNews(localization);
        }
    }
}
