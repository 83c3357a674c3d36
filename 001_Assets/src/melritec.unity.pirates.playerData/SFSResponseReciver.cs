/*
 * Keeps one SmartFox client connection for the game. It connects on Awake, logs in with the player
 * ID and the client version, joins a chat room named after the current language, and then routes
 * the server events it listens for to inherited handler methods. Extension responses are matched
 * by command name, and most of them also clear a pending flag that the typed SendRequest sets, so
 * each request type sent that way has at most one call waiting. Two timers form a heartbeat: the
 * keep-alive timer triggers a ping, the response timer waits for its reply, and a missed reply
 * ends the session. Handlers run only when Update calls ProcessEvents.
 */
using System.Collections.Generic;
using melritec.unity.pirates.store;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;

namespace melritec.unity.pirates.playerData

{
    /// <summary>
    /// Unity component (it uses Awake, Update and gameObject) derived from ResponseReciver. The
    /// *Recived handlers, m_Player and OnDataInit used below are not declared in this class, so
    /// they come from that base.
    /// </summary>
    public class SFSResponseReciver : ResponseReciver
    {
        /// <summary>
        /// Login error codes this class reacts to. They are compared with the short errorCode in
        /// OnExtensionLoginError, and both values lead to the same new-version window.
        /// </summary>
        private enum LoginErrors
        {
            REQUESTED_ZONE_NOT_EXIST = 1,
            NEW_VERSION_AVAILABLE = 200
        }
        
        /// <summary>
        /// Selects which configured host ServerIP returns: Local picks LocalServerIP and Remote
        /// picks RemoteServerIP.
        /// </summary>
        public enum ServerTypes
        {
            Local,
            Remote
        }
        
        //Prefs
        public ServerTypes ServerType;
        /// <summary>
        /// Host used when ServerType is Remote. It is read only when Init connects, so a later
        /// change takes effect on the next Init.
        /// </summary>
        public string RemoteServerIP = "gameserver.example";
        public string LocalServerIP = "127.0.0.1";
        /// <summary>
        /// Port passed to Connect together with the host chosen by ServerIP.
        /// </summary>
        public int ServerPort = 9933;
        /// <summary>
        /// When true, the login zone name gets a _TEST suffix, so test builds and release builds
        /// log into differently named zones.
        /// </summary>
        public bool TestVersion = true;
        /// <summary>
        /// Sent both inside the login data as version and inside the zone name; OnConnection shows
        /// how the name is built.
        /// </summary>
        public float ClientVersion = 1.0f;
        /// <summary>
        /// Length given to the response timer in InitTimers. It bounds how long a keep-alive ping
        /// may go unanswered before the session is ended.
        /// </summary>
        public int RequestTimeout = 10;
        /// <summary>
        /// Length given to the keep-alive timer. When it runs out without a keep-alive reply
        /// restarting it, a new ping is sent.
        /// </summary>
        public int KeepAliveTimeout = 30;

        /// <summary>
        /// Counts down between pings. StartKeepAliveTimer restarts it after login and after each
        /// ResponseKeepAlive.
        /// </summary>
        private Timer m_KeepAliveTimer;
        /// <summary>
        /// Runs only while a ping waits for its reply. StartKeepAliveTimer stops it when the reply
        /// arrives, and OnConnectionLost stops it on disconnect.
        /// </summary>
        private Timer m_ResponseTimer;
        /// <summary>
        /// Join requests waiting to be sent. OnRoomJoin sends the next one only after a join has
        /// succeeded, so queued joins go out one at a time.
        /// </summary>
        private Queue<JoinRoomRequest> m_RoomToJoin = new Queue<JoinRoomRequest>();
        /// <summary>
        /// Request types sent through the typed SendRequest that are not yet answered. A type stays
        /// here until its case in OnExtensionResponse removes it. Until then, further sends of that
        /// type are dropped with a warning.
        /// </summary>
        private HashSet<Request.Types> m_SendedRequest = new HashSet<Request.Types>();

        /// <summary>
        /// Set by OnRoomJoin when the joined room's name matches the current language.
        /// OnPublicMessage compares incoming rooms against it by reference.
        /// </summary>
        private Room m_ChatRoom;
        /// <summary>
        /// Receives any joined room whose name does not match the language. Each such join replaces
        /// the previous value.
        /// </summary>
        private Room m_GuildRoom;
        
        /// <summary>
        /// Created fresh by each Init call. Update dereferences it every frame, so Init must have
        /// run before the first frame, which Awake ensures.
        /// </summary>
        public SmartFox SmartFoxObj { get; set; }

        /// <summary>
        /// Read-only view of the language chat room. It stays null until the first successful join
        /// of that room.
        /// </summary>
        public Room ChatRoom => m_ChatRoom;

        /// <summary>
        /// Unlike ChatRoom, this has a public setter, so other code can replace or clear the guild
        /// room that OnRoomJoin stored.
        /// </summary>
        public Room GuildRoom
        {
            get => m_GuildRoom;
            set => m_GuildRoom = value;
        }

        /// <summary>
        /// InitTimers runs before Init, so both timers exist before a connection starts and before
        /// any handler can stop or start them.
        /// </summary>
        private void Awake()
        {
            InitTimers();
            Init();
        }

        /// <summary>
        /// Builds a new client, registers every listener and starts connecting. Listeners are added
        /// before Connect so the CONNECTION event has a handler when it is dispatched.
        /// </summary>
        public override void Init()
        {
            SmartFoxObj = new SmartFox();

            // With thread-safe mode on, the client queues its events instead of raising them on
            // its network thread. The queue is drained on Unity's main thread by ProcessEvents in
            // Update, so handlers may touch windows and other scene objects.
            SmartFoxObj.ThreadSafeMode = true;
      
            // Replaces the message template for error code 200 with the first server parameter
            // alone. As a result, errorMessage in OnExtensionLoginError carries the server's text
            // unchanged, and that text becomes the link of the new-version window.
            SFSErrorCodes.SetErrorMessage(200, "{0}");

            // Add some event handlers before the connection opens
            SmartFoxObj.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            SmartFoxObj.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            SmartFoxObj.AddEventListener(SFSEvent.LOGIN, OnExtensionLogin);
            SmartFoxObj.AddEventListener(SFSEvent.LOGIN_ERROR, OnExtensionLoginError);
            SmartFoxObj.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

            // Message events
            SmartFoxObj.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            SmartFoxObj.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
            SmartFoxObj.AddEventListener(SFSEvent.MODERATOR_MESSAGE, OnModeratorMessage);
            SmartFoxObj.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
            
            //Room Messages
            SmartFoxObj.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
            SmartFoxObj.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
            SmartFoxObj.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnRoomEnter);
            SmartFoxObj.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnRoomExit);

            //Reconnecting Messages
            SmartFoxObj.AddEventListener(SFSEvent.CONNECTION_RESUME, CONNECTION_RESUME_Handler);
            SmartFoxObj.AddEventListener(SFSEvent.CONNECTION_RETRY, CONNECTION_RETRY_Handler);

            // Connect to SFS2X
            SmartFoxObj.Connect(ServerIP(), ServerPort);
        }

        /// <summary>
        /// Sends an extension request with no duplicate check and no pending flag. Use the overload
        /// below to keep at most one request of a type waiting.
        /// </summary>
        public void SendRequest(string requestName, SFSObject param)
        {
            // The request name must match a command the server extension handles. Its reply comes
            // back as Response plus a name in OnExtensionResponse.
            SmartFoxObj.Send(new ExtensionRequest(requestName, param));
        }
        
        /// <summary>
        /// Sends only when requestType is not already pending, then marks it as pending. The flag
        /// is cleared only when OnExtensionResponse handles the matching response. A request whose
        /// reply never comes therefore keeps blocking later sends of that type.
        /// </summary>
        public void SendRequest(Request.Types requestType, string requestName, SFSObject param)
        {
            if (!m_SendedRequest.Contains(requestType))
            {
                // The flag is added after the send. Responses are handled only on the main thread
                // through ProcessEvents, so the reply cannot be processed before this Add runs.
                SendRequest(requestName, param);
                m_SendedRequest.Add(requestType);
            }
            else
            {
                Debug.LogWarning("ALREADY SENDED: " + requestName);
            }
        }

        private void InitTimers()
        {
            // Both timers are added as extra components on this GameObject and live as long as it
            // does. Each is initialised with its length from the fields above.
            m_KeepAliveTimer = gameObject.AddComponent<Timer>();
            m_KeepAliveTimer.Init(KeepAliveTimeout, true);
            m_KeepAliveTimer.OnTotalTimeElapsed += m_KeepAliveTimer_OnTotalTimeElapsed;

            // The response timer is set up here but started only by
            // m_KeepAliveTimer_OnTotalTimeElapsed after a ping is requested.
            m_ResponseTimer = gameObject.AddComponent<Timer>();
            m_ResponseTimer.Init(RequestTimeout, true);
            m_ResponseTimer.OnTotalTimeElapsed += m_ResponseTimer_OnTotalTimeElapsed;
        }

        private void Update()
        {
            // Dispatches every event the client queued since the last frame. Without this call, no
            // handler in this class would run.
            SmartFoxObj.ProcessEvents();
        }

        /// <summary>
        /// On success it logs in. On failure it only shows the reconnect window, which leaves
        /// retrying to that window.
        /// </summary>
        private void OnConnection(BaseEvent e)
        {
            if ((bool)e.Params["success"])
            {
                Debug.Log("Connected");
                // The login data holds the client version and the store type from StoreInfo. The
                // request that follows uses the player ID as the user name, an empty password and
                // a zone built from the version: with ClientVersion 1.5 and TestVersion true the
                // zone is Pirates_1.5_TEST. Interpolation formats the float with the current
                // culture, so a culture with comma decimals produces Pirates_1,5_TEST.
                ISFSObject loginData = SFSObject.NewInstance();
                loginData.PutFloat("version", ClientVersion);
                loginData.PutUtfString("storeType", StoreInfo.GetStoreParams().GetStoreType());
                
                // Send login request
                SmartFoxObj.Send(new LoginRequest(m_Player.PlayerID, string.Empty,
                    $"Pirates_{ClientVersion}{(TestVersion ? "_TEST" : string.Empty)}", loginData));
            }
            else InformationWindowsManager.Instance.ShowReconnectWindow();
        }
        
        /// <summary>
        /// Hides every window first and then chooses what to show by reason. When the event has no
        /// reason entry, no window is shown.
        /// </summary>
        private void OnConnectionLost(BaseEvent e)
        {
            Debug.Log("ConnectionLost: " + e.Params["reason"]);
            InformationWindowsManager.Instance.DisableAllWindows();
            
            if (e.Params.Contains("reason"))
            {
                switch (e.Params["reason"].ToString())
                {
                    // An idle disconnect gets its own localized title, description and button
                    // text.
                    case "idle":
                        InformationWindowsManager.Instance
                            .ShowReloadWindow(LocalizationManager.GetText("DisconnectIdleTitle"),
                                LocalizationManager.GetText("DisconnectIdleDescription"),
                                LocalizationManager.GetText("DisconnectButtonText"));
                        break;
                    // A manual disconnect shows nothing, so the screen stays clear after
                    // DisableAllWindows.
                    case "manual":
                        break;
                    // Any other reason shows the reload window with its default texts.
                    default:
                        InformationWindowsManager.Instance.ShowReloadWindow();
                        break;
                }
            }
            
            // Both timers stop last so no ping or timeout fires for a connection that is already
            // closed.
            m_ResponseTimer.StopCountdown();
            m_KeepAliveTimer.StopCountdown();
        }

        /// <summary>
        /// Runs after a successful login. It starts the heartbeat, raises OnDataInit if anyone has
        /// subscribed, and then joins the chat room named after the current language.
        /// </summary>
        private void OnExtensionLogin(BaseEvent e)
        {
            Debug.Log("Logged!");
            
            // Starting here also stops any response countdown, so the first ping goes out one full
            // keep-alive length after login.
            StartKeepAliveTimer();
            
            // The null check skips the call when no listener is attached.
            if (OnDataInit != null)
                OnDataInit();

            // Uses an empty password and -1 as the room to leave, so no room is left by this join.
            // OnRoomJoin recognizes the room by the same language string.
            SmartFoxObj.Send(new JoinRoomRequest(LocalizationManager.language.ToString(), string.Empty, -1));
        }

        /// <summary>
        /// Logs the server's message and then picks a window by error code.
        /// </summary>
        private void OnExtensionLoginError(BaseEvent e)
        {
            Debug.Log("Logged Error! " + e.Params["errorMessage"]);

            // errorCode must arrive boxed as a short for this unboxing cast to succeed.
            switch ((short)e.Params["errorCode"])
            {
                case (short)LoginErrors.NEW_VERSION_AVAILABLE:
                case (short)LoginErrors.REQUESTED_ZONE_NOT_EXIST:
                    // The server's errorMessage, formatted by the template set in Init, is passed
                    // as the window's link.
                    InformationWindowsManager.Instance.ShowInfoWindowWithLink(LocalizationManager.GetText("NewVersionTitle"),
                        LocalizationManager.GetText("NewVersionText"),
                        LocalizationManager.GetText("NewVersionButton"),
                        e.Params["errorMessage"].ToString());
                    break;
                default:
                    // Any other login error offers reconnecting, the same window a failed
                    // connection shows.
                    InformationWindowsManager.Instance.ShowReconnectWindow();
                    break;
            }
        }

        /// <summary>
        /// Routes an extension response by its cmd string to the inherited handler with the
        /// matching name and passes on the params object. Most cases remove the matching type from
        /// m_SendedRequest before the handler runs, so a handler may send the same request again at
        /// once.
        /// </summary>
        private void OnExtensionResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            // The params entry is cast straight to SFSObject, and every handler receives that same
            // object.
            SFSObject sfsObject = (SFSObject)evt.Params["params"];
            
            switch (cmd)
            {
                case "ResponseServerTime":
                    // The flag is removed first, so a ServerTime request sent from inside the
                    // handler is not dropped as a duplicate.
                    m_SendedRequest.Remove(Request.Types.ServerTime);
                    ServerTimeRecived(sfsObject);
                    break;
                // A keep-alive reply restarts the heartbeat. StartKeepAliveTimer stops the
                // response timer before it can time out.
                case "ResponseKeepAlive":
                    m_SendedRequest.Remove(Request.Types.KeepAlive);
                    StartKeepAliveTimer();
                    break;
                case "ResponseFullPlayerData":
                    m_SendedRequest.Remove(Request.Types.FullPlayerData);
                    FullPlayerDataRecived(sfsObject);
                    break;
                case "ResponseConvertResToCrystal":
                    m_SendedRequest.Remove(Request.Types.ConvertResToCrystal);
                    ConvertResToCrystalRecived(sfsObject);
                    break;
                case "ResponseSetConfirmGDPR":
                    m_SendedRequest.Remove(Request.Types.SetConfirmGDPR);
                    SetConfirmGDPRRecived(sfsObject);
                    break;
                case "ResponseShowPlayerIsland":
                    m_SendedRequest.Remove(Request.Types.ShowPlayerIsland);
                    ShowPlayerIslandRecived(sfsObject);
                    break;
                case "ResponseWatchVideoReward":
                    m_SendedRequest.Remove(Request.Types.WatchVideoReward);
                    WatchVideoRewardRecived(sfsObject);
                    break;
                case "ResponseRegisterNotificationsID":
                    m_SendedRequest.Remove(Request.Types.RegisterNotificationsID);
                    RegisterNotificationsIDRecived(sfsObject);
                    break;
                case "ResponseClearWasAttack":
                    m_SendedRequest.Remove(Request.Types.ClearWasAttack);
                    ClearWasAttackRecived(sfsObject);
                    break;
                case "ResponseSetViewedDefenceReports":
                    m_SendedRequest.Remove(Request.Types.SetViewedDefenceReports);
                    SetViewedDefenceReportsRecived(sfsObject);
                    break;
                case "ResponseGetMysteryBoxReward":
                    m_SendedRequest.Remove(Request.Types.GetMysteryBoxReward);
                    GetMysteryBoxRewardRecived(sfsObject);
                    break;
                // No pending flag is cleared here, so this case does not depend on any earlier
                // send by this client.
                case "ResponseInviteToBattle":
                    InviteToBattleRecived(sfsObject);
                    break;
                case "ResponseRegisterPlayerID":
                    m_SendedRequest.Remove(Request.Types.RegisterPlayerID);
                    RegisterPlayerIDRecived(sfsObject);
                    break;
                case "ResponseTopPlayers":
                    m_SendedRequest.Remove(Request.Types.TopPlayers);
                    TopPlayersRecived(sfsObject);
                    break;
                case "ResponsePlayerLeague":
                    m_SendedRequest.Remove(Request.Types.PlayerLeague);
                    PlayerLeagueRecived(sfsObject);
                    break;
                case "ResponseTopPvPTournament":
                    m_SendedRequest.Remove(Request.Types.TopPvPTournament);
                    TopPvPTournamentRecived(sfsObject);
                    break;
                case "ResponseBanPlayerChat":
                    m_SendedRequest.Remove(Request.Types.BanPlayerChat);
                    BanPlayerChatRecived(sfsObject);
                    break;
                case "ResponseAssessmentPlayer":
                    m_SendedRequest.Remove(Request.Types.AssessmentPlayer);
                    AssessmentPlayerRecived(sfsObject);
                    break;
                case "ResponseSocialLogin":
                    m_SendedRequest.Remove(Request.Types.SocialLogin);
                    SocialLoginRecived(sfsObject);
                    break;
                case "ResponseLeaveCurrentAccount":
                    m_SendedRequest.Remove(Request.Types.LeaveCurrentAccount);
                    LeaveCurrentAccountRecived(sfsObject);
                    break;
                case "ResponseReassignAccount":
                    m_SendedRequest.Remove(Request.Types.ReassignAccount);
                    ReassignAccountRecived(sfsObject);
                    break;
                case "ResponseFriendList":
                    m_SendedRequest.Remove(Request.Types.FriendList);
                    FriendListRecived(sfsObject);
                    break;
                case "ResponseSendGiftToFriends":
                    m_SendedRequest.Remove(Request.Types.SendGiftToFriends);
                    SendGiftToFriendsRecived(sfsObject);
                    break;
                case "ResponseGetGiftFromFriend":
                    m_SendedRequest.Remove(Request.Types.GetGiftFromFriend);
                    GetGiftFromFriendRecived(sfsObject);
                    break;
                case "ResponseSendPrivateMessages":
                    m_SendedRequest.Remove(Request.Types.SendPrivateMessages);
                    SendPrivateMessagesRecived(sfsObject);
                    break;
                case "ResponsePublicChatHistory":
                    m_SendedRequest.Remove(Request.Types.PublicChatHistory);
                    PublicChatHistoryRecived(sfsObject);
                    break;
                case "ResponseChatHistory":
                    m_SendedRequest.Remove(Request.Types.ChatHistory);
                    ChatHistoryRecived(sfsObject);
                    break;
                case "ResponseVisitChat":
                    m_SendedRequest.Remove(Request.Types.VisitChat);
                    VisitChatRecived(sfsObject);
                    break;
                case "ResponseFriendInvite":
                    m_SendedRequest.Remove(Request.Types.FriendInvite);
                    FriendInviteRecived(sfsObject);
                    break;
                case "ResponseRemoveFriendInvite":
                    m_SendedRequest.Remove(Request.Types.RemoveFriendInvite);
                    RemoveFriendInviteRecived(sfsObject);
                    break;
                case "ResponseAcceptFriend":
                    m_SendedRequest.Remove(Request.Types.AcceptFriend);
                    AcceptFriendRecived(sfsObject);
                    break;
                case "ResponseDeclineFriend":
                    m_SendedRequest.Remove(Request.Types.DeclineFriend);
                    DeclineFriendRecived(sfsObject);
                    break;
                case "ResponseRemoveFriend":
                    m_SendedRequest.Remove(Request.Types.RemoveFriend);
                    RemoveFriendRecived(sfsObject);
                    break;
                case "ResponseFindFriends":
                    m_SendedRequest.Remove(Request.Types.FindFriends);
                    FindFriendsRecived(sfsObject);
                    break;
                case "ResponseBuildShip":
                    m_SendedRequest.Remove(Request.Types.BuildShip);
                    BuildShipRecived(sfsObject);
                    break;
                case "ResponseBuildingShip":
                    m_SendedRequest.Remove(Request.Types.BuildingShip);
                    BuildingShipRecived(sfsObject);
                    break;
                case "ResponseFinishBuildingShip":
                    m_SendedRequest.Remove(Request.Types.FinishBuildingShip);
                    FinishBuildingShipRecived(sfsObject);
                    break;
                case "ResponseUpgradeShip":
                    m_SendedRequest.Remove(Request.Types.UpgradeShip);
                    UpgradeShipRecived(sfsObject);
                    break;
                case "ResponseUpgradingShip":
                    m_SendedRequest.Remove(Request.Types.UpgradingShip);
                    UpgradingShipRecived(sfsObject);
                    break;
                case "ResponseFinishUpgradingShip":
                    m_SendedRequest.Remove(Request.Types.FinishUpgradingShip);
                    FinishUpgradingShipRecived(sfsObject);
                    break;
                case "ResponseCustomizeShip":
                    m_SendedRequest.Remove(Request.Types.CustomizeShip);
                    CustomizeShipRecived(sfsObject);
                    break;
                case "ResponseRepairShip":
                    m_SendedRequest.Remove(Request.Types.RepairShip);
                    RepairShipRecived(sfsObject);
                    break;
                case "ResponseRepairAllShips":
                    m_SendedRequest.Remove(Request.Types.RepairAllShips);
                    RepairAllShipsRecived(sfsObject);
                    break;
                case "ResponseRepairingShip":
                    m_SendedRequest.Remove(Request.Types.RepairingShip);
                    RepairingShipRecived(sfsObject);
                    break;
                case "ResponseFinishRepairingShip":
                    m_SendedRequest.Remove(Request.Types.FinishRepairingShip);
                    FinishRepairingShipRecived(sfsObject);
                    break;
                case "ResponseRepairShipsInOrder":
                    m_SendedRequest.Remove(Request.Types.RepairShipsInOrder);
                    RepairShipsInOrderRecived(sfsObject);
                    break;
                case "ResponseRepairingShipsInOrder":
                    m_SendedRequest.Remove(Request.Types.RepairingShipsInOrder);
                    RepairingShipsInOrderRecived(sfsObject);
                    break;
                case "ResponseSetShipsRepairOrder":
                    m_SendedRequest.Remove(Request.Types.SetShipsRepairOrder);
                    SetShipsRepairOrderRecived(sfsObject);
                    break;
                case "ResponseFinishRepairingOrder":
                    m_SendedRequest.Remove(Request.Types.FinishRepairingOrder);
                    FinishRepairingOrderRecived(sfsObject);
                    break;
                case "ResponsePlaceDefenceShip":
                    m_SendedRequest.Remove(Request.Types.PlaceDefenceShip);
                    PlaceDefenceShipRecived(sfsObject);
                    break;
                case "ResponseCollectAllShips":
                    m_SendedRequest.Remove(Request.Types.CollectAllShips);
                    CollectAllShipsRecived(sfsObject);
                    break;
                case "ResponseSellShip":
                    m_SendedRequest.Remove(Request.Types.SellShip);
                    SellShipRecived(sfsObject);
                    break;
                case "ResponseSellStructure":
                    m_SendedRequest.Remove(Request.Types.SellStructure);
                    SellStructureRecived(sfsObject);
                    break;
                case "ResponsePlaceStructure":
                    m_SendedRequest.Remove(Request.Types.PlaceStructure);
                    PlaceStructureRecived(sfsObject);
                    break;
                case "ResponseCollectStructureResources":
                    m_SendedRequest.Remove(Request.Types.CollectStructureResources);
                    CollectStructureResourcesRecived(sfsObject);
                    break;
                case "ResponseStructuresCollectedResources":
                    m_SendedRequest.Remove(Request.Types.StructuresCollectedResources);
                    StructuresCollectedResourcesRecived(sfsObject);
                    break;
                case "ResponseBuildStructure":
                    m_SendedRequest.Remove(Request.Types.BuildStructure);
                    BuildStructureRecived(sfsObject);
                    break;
                case "ResponseUpgradeStructure":
                    m_SendedRequest.Remove(Request.Types.UpgradeStructure);
                    UpgradeStructureRecived(sfsObject);
                    break;
                case "ResponseConstarctionStructures":
                    m_SendedRequest.Remove(Request.Types.ConstarctionStructures);
                    ConstarctionStructuresRecivd(sfsObject);
                    break;
                case "ResponseConstarctionStructure":
                    m_SendedRequest.Remove(Request.Types.ConstarctionStructure);
                    ConstarctionStructureRecived(sfsObject);
                    break;
                case "ResponseFinishConstructionStructure":
                    m_SendedRequest.Remove(Request.Types.FinishConstructionStructure);
                    FinishConstructionStructureRecived(sfsObject);
                    break;
                case "ResponseCancelConstructionStructure":
                    m_SendedRequest.Remove(Request.Types.CancelConstructionStructure);
                    CancelConstructionStructureRecived(sfsObject);
                    break;
                case "ResponseRepairStructure":
                    m_SendedRequest.Remove(Request.Types.RepairStructure);
                    RepairStructureRecived(sfsObject);
                    break;
                case "ResponseRepairAllStructures":
                    m_SendedRequest.Remove(Request.Types.RepairAllStructures);
                    RepairAllStructuresRecived(sfsObject);
                    break;
                case "ResponseRepairingStructures":
                    m_SendedRequest.Remove(Request.Types.RepairingStructures);
                    RepairingStructuresRecived(sfsObject);
                    break;
                case "ResponseFinishRepairStructure":
                    m_SendedRequest.Remove(Request.Types.FinishRepairStructure);
                    FinishRepairStructureRecived(sfsObject);
                    break;
                case "ResponseBuyInventoryItem":
                    m_SendedRequest.Remove(Request.Types.BuyInventoryItem);
                    BuyInventoryItemRecived(sfsObject);
                    break;
                case "ResponseSellInventoryItems":
                    m_SendedRequest.Remove(Request.Types.SellInventoryItems);
                    SellInventoryItemsRecived(sfsObject);
                    break;
                case "ResponseSellEquipementItem":
                    m_SendedRequest.Remove(Request.Types.SellEquipementItem);
                    SellEquipementItemRecived(sfsObject);
                    break;
                case "ResponseCreateCollection":
                    m_SendedRequest.Remove(Request.Types.CreateCollection);
                    CreateCollectionRecived(sfsObject);
                    break;
                case "ResponseSelectActiveSkill":
                    m_SendedRequest.Remove(Request.Types.SelectActiveSkill);
                    SelectActiveSkillRecived(sfsObject);
                    break;
                case "ResponseEquipItem":
                    m_SendedRequest.Remove(Request.Types.EquipItem);
                    EquipItemRecived(sfsObject);
                    break;
                case "ResponseUpHeroParam":
                    m_SendedRequest.Remove(Request.Types.UpHeroParam);
                    UpHeroParamRecived(sfsObject);
                    break;
                case "ResponseRenameHero":
                    m_SendedRequest.Remove(Request.Types.RenameHero);
                    RenameHeroRecived(sfsObject);
                    break;
                case "ResponseBuyEquipment":
                    m_SendedRequest.Remove(Request.Types.BuyEquipment);
                    BuyEquipmentRecived(sfsObject);
                    break;
                case "ResponseFillResources":
                    m_SendedRequest.Remove(Request.Types.FillResources);
                    FillResourcesRecived(sfsObject);
                    break;
                case "ResponseBuyShield":
                    m_SendedRequest.Remove(Request.Types.BuyShield);
                    BuyShieldRecived(sfsObject);
                    break;
                case "ResponseObtainBuyedItems":
                    m_SendedRequest.Remove(Request.Types.ObtainBuyedItems);
                    ObtainBuyedItemsRecived(sfsObject);
                    break;
                case "ResponseLearnShipSkill":
                    m_SendedRequest.Remove(Request.Types.LearnShipSkill);
                    LearnShipSkillRecived(sfsObject);
                    break;
                case "ResponseLearningShipSkill":
                    m_SendedRequest.Remove(Request.Types.LearningShipSkill);
                    LearningShipSkillRecived(sfsObject);
                    break;
                case "ResponseFinishLearnShipSkill":
                    m_SendedRequest.Remove(Request.Types.FinishLearnShipSkill);
                    FinishLearnShipSkillRecived(sfsObject);
                    break;
                case "ResponseStartBattle":
                    m_SendedRequest.Remove(Request.Types.StartBattle);
                    StartBattleRecived(sfsObject);
                    break;
                // A multiplayer start clears the StartBattle flag, the same one
                // ResponseStartBattle clears, so either reply allows a new StartBattle request.
                case "ResponseStartMultiplayerBattle":
                    m_SendedRequest.Remove(Request.Types.StartBattle);
                    StartMultiplayerBattleRecived(sfsObject);
                    break;
                case "ResponseCancelBattle":
                    m_SendedRequest.Remove(Request.Types.CancelBattle);
                    CancelBattleRecived(sfsObject);
                    break;
                case "ResponseEnterToBattle":
                    m_SendedRequest.Remove(Request.Types.EnterToBattle);
                    EnterToBattleRecived(sfsObject);
                    break;
                case "ResponseBeginBattle":
                    m_SendedRequest.Remove(Request.Types.BeginBattle);
                    BeginBattleRecived(sfsObject);
                    break;
                case "ResponseExitFromBattle":
                    m_SendedRequest.Remove(Request.Types.ExitFromBattle);
                    ExitFromBattleRecived(sfsObject);
                    break;
                case "ResponseLeaveBattle":
                    m_SendedRequest.Remove(Request.Types.LeaveBattle);
                    LeaveBattleRecived(sfsObject);
                    break;
                case "ResponseAttack":
                    m_SendedRequest.Remove(Request.Types.Attack);
                    AttackRecived(sfsObject);
                    break;
                case "ResponseMove":
                    m_SendedRequest.Remove(Request.Types.Move);
                    MoveRecived(sfsObject);
                    break;
                // Like ResponseInviteToBattle, this case leaves m_SendedRequest untouched.
                case "ResponseUseSkill":
                    UseSkillRecived(sfsObject);
                    break;
                case "ResponseUseBonus":
                    m_SendedRequest.Remove(Request.Types.UseBonus);
                    UseBonusRecived(sfsObject);
                    break;
                case "ResponseTimeUp":
                    m_SendedRequest.Remove(Request.Types.TimeUp);
                    TimeUpRecived(sfsObject);
                    break;
                case "ResponseStartNextRound":
                    m_SendedRequest.Remove(Request.Types.StartNextRound);
                    StartNextRoundRecived(sfsObject);
                    break;
                case "ResponseFinishBattle":
                    m_SendedRequest.Remove(Request.Types.FinishBattle);
                    FinishBattleRecived(sfsObject);
                    break;
                case "ResponseSkipTutorial":
                    m_SendedRequest.Remove(Request.Types.SkipTutorial);
                    SkipTutorialRecived(sfsObject);
                    break;
                // Battle messages also bypass the pending set and go straight to their handler.
                case "ResponseBattleMessage":
                    OnBattleMessageRecived(sfsObject);
                    break;
                case "ResponseBattleReplay":
                    m_SendedRequest.Remove(Request.Types.BattleReplay);
                    OnBattleReplayRecived(sfsObject);
                    break;
                case "ResponseCreateGuild":
                    m_SendedRequest.Remove(Request.Types.CreateGuild);
                    CreateGuildRecived(sfsObject);
                    break;
                case "ResponseSetGuild":
                    m_SendedRequest.Remove(Request.Types.SetGuild);
                    SetGuildRecived(sfsObject);
                    break;
                case "ResponseRenameGuild":
                    m_SendedRequest.Remove(Request.Types.RenameGuild);
                    RenameGuildRecived(sfsObject);
                    break;
                case "ResponseInviteToGuild":
                    m_SendedRequest.Remove(Request.Types.InviteToGuild);
                    InviteToGuildRecived(sfsObject);
                    break;
                // This and the other guild notification cases below that call a handler without a
                // Remove leave every pending flag as it is.
                case "ResponseInviteToGuildRequest":
                    InviteToGuildRequestRecived(sfsObject);
                    break;
                case "ResponseJoinToGuild":
                    m_SendedRequest.Remove(Request.Types.JoinToGuild);
                    JoinToGuildRecived(sfsObject);
                    break;
                case "ResponseJoinedToGuild":
                    JoinedToGuildRecived(sfsObject);
                    break;
                case "ResponseJoinToGuildRequest":
                    JoinToGuildRequestRecived(sfsObject);
                    break;
                case "ResponseLeaveGuild":
                    m_SendedRequest.Remove(Request.Types.LeaveGuild);
                    LeaveGuildRecived(sfsObject);
                    break;
                case "ResponseDismissFromGuild":
                    m_SendedRequest.Remove(Request.Types.DismissFromGuild);
                    DismissFromGuildRecived(sfsObject);
                    break;
                case "ResponseDismissedFromGuild":
                    DismissedFromGuildRecived(sfsObject);
                    break;
                case "ResponseSetGuildRole":
                    m_SendedRequest.Remove(Request.Types.SetGuildRole);
                    SetGuildRoleRecived(sfsObject);
                    break;
                // Command strings are matched exactly and case-sensitively, so this case fires
                // only for the exact text shown.
                case "ReponseGuildRoleSetted":
                    GuildRoleSettedRecived(sfsObject);
                    break;
                case "ResponseGuildInviteRequests":
                    m_SendedRequest.Remove(Request.Types.GuildInviteRequests);
                    GuildInviteRequestsRecived(sfsObject);
                    break;
                case "ResponseGuildJoinRequests":
                    m_SendedRequest.Remove(Request.Types.GuildJoinRequests);
                    GuildJoinRequestsRecived(sfsObject);
                    break;
                case "ResponseDeclineInviteToGuild":
                    m_SendedRequest.Remove(Request.Types.DeclineInviteToGuild);
                    DeclineInviteToGuildRecived(sfsObject);
                    break;
                case "ResponseDeclineJoinToGuild":
                    m_SendedRequest.Remove(Request.Types.DeclineJoinToGuild);
                    DeclineJoinToGuildRecived(sfsObject);
                    break;
                case "ResponseGuildMembers":
                    m_SendedRequest.Remove(Request.Types.GuildMembers);
                    GuildMembersRecived(sfsObject);
                    break;
                case "ResponseFindGuildByName":
                    m_SendedRequest.Remove(Request.Types.FindGuildByName);
                    FindGuildByNameRecived(sfsObject);
                    break;
                case "ResponseRecomendedGuilds":
                    m_SendedRequest.Remove(Request.Types.RecomendedGuilds);
                    RecomendedGuildsRecived(sfsObject);
                    break;
                case "ResponseTopGuilds":
                    m_SendedRequest.Remove(Request.Types.TopGuilds);
                    TopGuildsRecived(sfsObject);
                    break;
                case "ResponseTopTournamentGuilds":
                    m_SendedRequest.Remove(Request.Types.TopTournamentGuilds);
                    TopTournamentGuildsRecived(sfsObject);
                    break;
                case "ResponseGiveGuildShip":
                    m_SendedRequest.Remove(Request.Types.GiveGuildShip);
                    GiveGuildShipRecived(sfsObject);
                    break;
                case "ResponseGuildShipRecived":
                    GuildShipRecived(sfsObject);
                    break;
                case "ResponseRegainGuildShip":
                    m_SendedRequest.Remove(Request.Types.RegainGuildShip);
                    RegainGuildShipRecived(sfsObject);
                    break;
                case "ResponseGivenShipReturned":
                    GivenShipReturnedRecived(sfsObject);
                    break;
                case "ResponseReturnGuildShip":
                    m_SendedRequest.Remove(Request.Types.ReturnGuildShip);
                    ReturnGuildShipRecived(sfsObject);
                    break;
                case "ResponseTakenShipReturned":
                    TakenShipReturnedRecived(sfsObject);
                    break;
                case "ResponseSendItemToGuildMember":
                    m_SendedRequest.Remove(Request.Types.SendItemToGuildMember);
                    SendItemToGuildMemberRecived(sfsObject);
                    break;
                case "ResponseObtainItemFromGuildMember":
                    ObtainItemFromGuildMemberRecived(sfsObject);
                    break;
                case "ResponseRemoveObtainItemMessage":
                    m_SendedRequest.Remove(Request.Types.RemoveObtainItemMessage);
                    RemoveObtainItemMessageRecived(sfsObject);
                    break;
                case "ResponseMakeBonusContribution":
                    m_SendedRequest.Remove(Request.Types.MakeBonusContribution);
                    MakeBonusContributionRecived(sfsObject);
                    break;
                case "ResponseUpdateBonusContribution":
                    UpdateBonusContributionRecived(sfsObject);
                    break;
                case "ResponseGuildBonuses":
                    m_SendedRequest.Remove(Request.Types.GuildBonuses);
                    GuildBonusesRecived(sfsObject);
                    break;
                case "ResponseGuildBonusContributions":
                    m_SendedRequest.Remove(Request.Types.GuildBonusContributions);
                    GuildBonusContributionsRecived(sfsObject);
                    break;
                case "ResponseShieldLeftSeconds":
                    m_SendedRequest.Remove(Request.Types.ShieldLeftSeconds);
                    ShieldLeftSecondsRecived(sfsObject);
                    break;
                case "ResponseShieldCancel":
                    m_SendedRequest.Remove(Request.Types.ShieldCancel);
                    ShieldCancelRecived(sfsObject);
                    break;
                case "ResponseGetAchivementReward":
                    m_SendedRequest.Remove(Request.Types.GetAchivementReward);
                    GetAchivementRewardRecived(sfsObject);
                    break;
                case "ResponseUpAchivementValue":
                    m_SendedRequest.Remove(Request.Types.UpAchivementValue);
                    UpAchivementValueRecived(sfsObject);
                    break;
                case "ResponseGetMonthlyLoginReward":
                    m_SendedRequest.Remove(Request.Types.GetMonthlyLoginReward);
                    GetMonthlyLoginRewardRecived(sfsObject);
                    break;
                case "ResponseGetTimeLoginReward":
                    m_SendedRequest.Remove(Request.Types.GetTimeLoginReward);
                    GetTimeLoginRewardRecived(sfsObject);
                    break;
                case "ResponseGetTournamentsReward":
                    m_SendedRequest.Remove(Request.Types.GetTournamentsReward);
                    GetTournamentsRewardRecived(sfsObject);
                    break;
                case "ResponseObtainTournamentsReward":
                    m_SendedRequest.Remove(Request.Types.ObtainTournamentsReward);
                    ObtainTournamentsRewardRecived(sfsObject);
                    break;
                // The tournament start is handled without clearing any flag.
                case "ResponseStartTournament":
                    StartTournamentRecived(sfsObject);
                    break;
                // Here the command name and the flag differ: ResponseQuestsProgress clears
                // GetQuestProgress.
                case "ResponseQuestsProgress":
                    m_SendedRequest.Remove(Request.Types.GetQuestProgress);
                    QuestsProgressRecived(sfsObject);
                    break;
                case "ResponseObtainQuestReward":
                    m_SendedRequest.Remove(Request.Types.ObtainQuestReward);
                    ObtainQuestRewardRecived(sfsObject);
                    break;
                case "ResponseNews":
                    m_SendedRequest.Remove(Request.Types.News);
                    NewsRecived(sfsObject);
                    break;
                // Unmatched commands are dropped silently, and no flag is cleared for them.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sorts public messages by room. The room held in m_ChatRoom goes to the public handler,
        /// and any other room goes to the guild handler.
        /// </summary>
        private void OnPublicMessage(BaseEvent evt)
        {
            User sender = evt.Params["sender"] as User;
            Room room = evt.Params["room"] as Room;

            if (room == m_ChatRoom)
            {
                // The local user's own messages are passed on under the name Me instead of the
                // user name.
                PublicMessageRecived(sender.IsItMe ? "Me" : sender.Name, evt.Params["message"].ToString());
            }
            else
            {
                GuildMessageRecived(sender.IsItMe ? "Me" : sender.Name, evt.Params["message"].ToString());
            }
        }

        private void OnPrivateMessage(BaseEvent evt)
        {
            User sender = evt.Params["sender"] as User;

            // Events whose sender is this user are skipped, so only messages from others reach the
            // handler.
            if (!sender.IsItMe)
            {
                PrivateMessageRecived(sender.Name, evt.Params["message"].ToString());
            }
        }

        /// <summary>
        /// Passes the sender name and text on unchanged, with no Me substitution and no filtering
        /// of the user's own messages.
        /// </summary>
        private void OnModeratorMessage(BaseEvent evt)
        {
            User sender = evt.Params["sender"] as User;
            ModeratorMessageRecived(sender.Name, evt.Params["message"].ToString());
        }

        /// <summary>
        /// Same handling as moderator messages, routed to the admin handler.
        /// </summary>
        private void OnAdminMessage(BaseEvent evt)
        {
            User sender = evt.Params["sender"] as User;
            AdminMessageRecived(sender.Name, evt.Params["message"].ToString());
        }

        /// <summary>
        /// Classifies the joined room by name and then sends the next queued join, if any.
        /// </summary>
        private void OnRoomJoin(BaseEvent evt)
        {
            Room room = evt.Params["room"] as Room;

            // A room whose name equals the current language's string form becomes the chat room.
            // Any other name, for example a guild room joined later, becomes GuildRoom and
            // replaces the previous one.
            if (room.Name.Equals(LocalizationManager.language.ToString()))
            {
                m_ChatRoom = room;
            }
            else
            {
                m_GuildRoom = room;
            }
            
            if (m_RoomToJoin.Count > 0)
                SmartFoxObj.Send(m_RoomToJoin.Dequeue());
        }
        
        /// <summary>
        /// Only logs the error. The queue is not advanced on failure, so joins still waiting in
        /// m_RoomToJoin stay there until another join succeeds.
        /// </summary>
        private void OnRoomJoinError(BaseEvent evt)
        {
            Debug.LogError("Error join room: " + evt.Params["errorMessage"]);
        }

        /// <summary>
        /// Reports which user entered which room, both by name. Chat and guild rooms are not told
        /// apart here.
        /// </summary>
        private void OnRoomEnter(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            User user = (User)evt.Params["user"];
            PlayerRoomEnterRecived(room.Name, user.Name);
        }

        /// <summary>
        /// Exit counterpart of OnRoomEnter, passing the same room and user names.
        /// </summary>
        private void OnRoomExit(BaseEvent evt)
        {
            Room room = (Room)evt.Params["room"];
            User user = (User)evt.Params["user"];
            PlayerRoomExitRecived(room.Name, user.Name);
        }

        /// <summary>
        /// Returns from waiting-for-reply to idle. It stops any running response timer and then
        /// restarts the keep-alive countdown from its full length.
        /// </summary>
        private void StartKeepAliveTimer()
        {
            m_ResponseTimer.StopCountdown();
            m_KeepAliveTimer.ResetCountdown();
            m_KeepAliveTimer.StartCountdown();
        }

        /// <summary>
        /// Heartbeat tick. With the defaults of 30 and 10, a ping goes out when the 30-long
        /// keep-alive countdown ends, and the session ends if no reply arrives within the next 10.
        /// If the client already reports itself disconnected, the reload window is shown instead of
        /// a ping.
        /// </summary>
        private void m_KeepAliveTimer_OnTotalTimeElapsed(Timer sender)
        {
            // The reset comes before the connection check, so the response countdown always starts
            // from full length when it is started below.
            m_ResponseTimer.ResetCountdown();

            if (SmartFoxObj.IsConnected)
            {
                // The ping is sent through m_Player, and its reply comes back as ResponseKeepAlive
                // in OnExtensionResponse.
                m_Player.RequestKeepAlive();
                // The response timer starts only after the ping is requested, and
                // ResponseKeepAlive stops it through StartKeepAliveTimer.
                m_ResponseTimer.StartCountdown();
            }
            else
            {
                InformationWindowsManager.Instance.DisableAllWindows();
                InformationWindowsManager.Instance.ShowReloadWindow();
            }
        }

        /// <summary>
        /// The ping went unanswered. The client disconnects if still connected and then shows the
        /// reload window in either case.
        /// </summary>
        private void m_ResponseTimer_OnTotalTimeElapsed(Timer sender)
        {
            if (SmartFoxObj.IsConnected)
            {
                // Disconnecting goes through m_Player rather than through SmartFoxObj directly.
                m_Player.Disconnect();
            }
            // Other windows are hidden first so the reload window is the only one left on screen.
            InformationWindowsManager.Instance.DisableAllWindows();
            InformationWindowsManager.Instance.ShowReloadWindow();
        }

        /// <summary>
        /// Fired when the client's reconnection attempt succeeds; it only hides the connection-lost
        /// window.
        /// </summary>
        private void CONNECTION_RESUME_Handler(BaseEvent evt)
        {
            InformationWindowsManager.Instance.HideConnectionLostWindow();
        }
        
        /// <summary>
        /// Fired while the client tries to reconnect after an unexpected drop; it shows the
        /// connection-lost window until resume or loss follows.
        /// </summary>
        private void CONNECTION_RETRY_Handler(BaseEvent evt)
        {
            InformationWindowsManager.Instance.ShowConnectionLostWindow();
        }
        
        /// <summary>
        /// Reads ServerType at call time. Init calls this once per connection, so a change to
        /// ServerType affects only the next Init.
        /// </summary>
        private string ServerIP()
        {
            return ServerType == ServerTypes.Local ? LocalServerIP : RemoteServerIP;
        }
    }
}
