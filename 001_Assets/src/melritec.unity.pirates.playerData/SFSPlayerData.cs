/*
 * Turns game actions into SmartFox extension requests. Most public methods build a fresh SFSObject
 * of named parameters and pass it, with a Request.Types value and a request name string, to one of
 * two private SendRequest overloads, which forward it to the SFSResponseReciver in m_Reciver.
 * GetResponseReciver creates that receiver from a prefab the first time it is called. The receiver
 * also exposes the SmartFox client and the chat rooms that the chat and connection methods use
 * directly. The player given to SetPlayer names the receiver and fills some request fields, so
 * SetPlayer must run before GetResponseReciver, and GetResponseReciver must produce a receiver
 * before any request, chat or connection method runs, since each of them dereferences m_Reciver.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace melritec.unity.pirates.playerData
{
    /// <summary>
    /// The player data object
    /// </summary>
    public class SFSPlayerData : IPlayerData
    {
        /// <summary>
        /// Player whose ID and guild supply the receiver's object name, the guild chat room lookup
        /// and the playerId field of several requests. It stays null until SetPlayer is called.
        /// </summary>
        private PlayerData m_Player;
        /// <summary>
        /// Receiver that carries every request and owns the SmartFox client. It is assigned only
        /// inside GetResponseReciver and never cleared here, so it is null until that method first
        /// succeeds and is then reused for the life of this object.
        /// </summary>
        private SFSResponseReciver m_Reciver;

        /// <summary>
        /// Sets neither field, so a new instance cannot send anything until SetPlayer and then
        /// GetResponseReciver have been called.
        /// </summary>
        public SFSPlayerData(){}

        /// <summary>
        /// Forwards a request without a Request.Types value. RequestUseSkill is the only caller in
        /// this class; every other request goes through the typed overload below.
        /// </summary>
        private void SendRequest(string requestName, SFSObject param)
        {
            m_Reciver.SendRequest(requestName, param);
        }

        /// <summary>
        /// Main send path. Several methods share one type, such as StartBattle or CancelBattle, and
        /// within this class they differ only by the request name string passed here. Renaming one
        /// of those strings therefore changes which request is sent.
        /// </summary>
        private void SendRequest(Request.Types requestType, string requestName, SFSObject param)
        {
            m_Reciver.SendRequest(requestType, requestName, param);
        }

        /// <summary>
        /// Only stores the reference. A receiver that already exists is not updated, because
        /// GetResponseReciver hands the player to the receiver only when it first creates it.
        /// </summary>
        public void SetPlayer(PlayerData player)
        {
            m_Player = player;
        }

        /// <summary>
        /// Creates the receiver on the first call and returns the same instance on every later
        /// call. It relies on m_Player already being set, because the new object's name and its
        /// player both come from it.
        /// </summary>
        public ResponseReciver GetResponseReciver()
        {
            try
            {
                // Skipped once a receiver exists, so the prefab is cloned at most once per
                // SFSPlayerData unless creation failed before the field was assigned.
                if(m_Reciver == null)
                {
                    // Clones the receiver prefab that PrefabsLibrary holds. Nothing is parented or
                    // positioned, so the clone starts as a root object in the active scene.
                    var obj = GameObject.Instantiate(PrefabsLibrary.Instance.ResponseReciver);
                    // Unity does not destroy the clone when a new scene loads, so the receiver,
                    // its SmartFox client and any listeners on it outlive scene changes.
                    GameObject.DontDestroyOnLoad(obj);
                    // From here on the field is set, so a later exception in this block still
                    // leaves a receiver that the next call will reuse rather than recreate.
                    m_Reciver = obj.GetComponent<SFSResponseReciver>();
                    // Setting name on a component renames its GameObject. A player whose PlayerID
                    // is "42" gets an object named "ResponseReciver_42", which tells apart
                    // receivers made for different players.
                    m_Reciver.name = "ResponseReciver_" + m_Player.PlayerID;
                    // This is the only place the receiver is given the player. Later SetPlayer
                    // calls on this class do not reach it.
                    m_Reciver.SetPlayer(m_Player);
                }
            }
            catch(UnityException e)
            {
                // Only UnityException is caught, and it is logged without rethrowing. The method
                // then returns whatever m_Reciver holds, which is null if the failure came before
                // the component was assigned. Other exception types propagate to the caller.
                Debug.Log("SFSPlayerData: "+ e.Message);
            }

            // The concrete SFSResponseReciver is returned through its ResponseReciver type.
            return m_Reciver;
        }

        /// <summary>
        /// Returns true, if the connection was estabilished and is not broken
        /// </summary>
        public bool IsConnected()
        {
            // Reads the SmartFox client's connection flag each time, with no caching here. The
            // result reflects the live socket state rather than anything this class tracks.
            return m_Reciver.SmartFoxObj.IsConnected;
        }

        public bool IsModerator()
        {
            // Reads the moderator flag of MySelf, the user entry the SmartFox client keeps for the
            // logged-in session. A meaningful answer therefore needs a completed login, not just a
            // connection.
            return m_Reciver.SmartFoxObj.MySelf.IsModerator();
        }

        /// <summary>
        /// Disconnects the player from the game server
        /// </summary>
        public void Disconnect()
        {
            // When the client is not connected the call does nothing, so calling Disconnect twice
            // is harmless.
            if(m_Reciver.SmartFoxObj.IsConnected)
            {
                // Listeners are removed before Disconnect runs. Handlers registered on this client
                // are therefore already detached when the connection closes and do not react to
                // it. They must be registered again before the client is reused.
                m_Reciver.SmartFoxObj.RemoveAllEventListeners();
                m_Reciver.SmartFoxObj.Disconnect();
            }
        }

        #region BASE_COMMANDS implementation
        /// <summary>
        /// The requests in this region that take no arguments send an empty SFSObject. The type and
        /// request name alone identify what the server should do.
        /// </summary>
        public void RequestServerTime()
        {

            SendRequest(Request.Types.ServerTime, "RequestServerTime", SFSObject.NewInstance());
        }

               public void RequestKeepAlive()
        {

            SendRequest(Request.Types.KeepAlive, "RequestKeepAlive", SFSObject.NewInstance());
        }

               public void RequestFullPlayerData()
        {

            SendRequest(Request.Types.FullPlayerData, "RequestFullPlayerData", SFSObject.NewInstance());
        }

               /// <summary>
               /// resType travels as the enum member's name through ToString, while most other
               /// methods in this class send ResourceTypes as its integer value. Renaming a
               /// ResourceTypes member changes what this request sends, and renumbering members
               /// changes what the currency fields elsewhere send.
               /// </summary>
               public void RequestConvertResToCrystal(ResourceTypes resType, int value)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("resType", resType.ToString());
                reqParams.PutInt("value", value);
            SendRequest(Request.Types.ConvertResToCrystal, "RequestConvertResToCrystal", reqParams);
        }

               public void RequestSetConfirmGDPR()
        {

            // Carries no data, so repeating the call sends an identical request each time.
            SendRequest(Request.Types.SetConfirmGDPR, "RequestSetConfirmGDPR", SFSObject.NewInstance());
        }

        #endregion


        #region COMAND_CHAT implementation
        public void SendMessage(string message)
        {
            // Chat bypasses SendRequest and uses a SmartFox public message to ChatRoom with null
            // extra parameters. No Request.Types value or extension name is involved, and ChatRoom
            // must already be set on the receiver.
            m_Reciver.SmartFoxObj.Send(new PublicMessageRequest(message, null, m_Reciver.ChatRoom));
        }

        public void SendGuildMessage(string message)
        {
            // When the player is in no guild, nothing is sent and only a warning is logged, so
            // callers get no other signal that the message was dropped.
            if(m_Player.IsInGuild)
            {
                // The guild room is looked up only while GuildRoom is null. After that the cached
                // room is reused even if PlayerGuild changes, until something else clears
                // GuildRoom.
                if(m_Reciver.GuildRoom == null)
                {
                    // Guild rooms are found by the guild ID rendered as a string, so a guild whose
                    // ID is 17 maps to the room named "17".
                    m_Reciver.GuildRoom = m_Reciver.SmartFoxObj.GetRoomByName(m_Player.PlayerGuild.ID.ToString());
                }
                m_Reciver.SmartFoxObj.Send(new PublicMessageRequest(message, null, m_Reciver.GuildRoom));
            }
            else
                Debug.LogWarning("Player not in guild");
        }         public void RequestShowPlayerIsland(int player_id)
        {
            // This request uses the key "player_id" with an underscore, while others use
            // "playerId" or "playerID". SFSObject keys are matched exactly, so each key must stay
            // as the server expects.
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("player_id", player_id);
            SendRequest(Request.Types.ShowPlayerIsland, "RequestShowPlayerIsland", reqParams);
        }

               public void RequestWatchVideoReward()
        {

            // Sent with no parameters, so the claim carries no proof of the video and the server
            // decides whether the reward applies.
            SendRequest(Request.Types.WatchVideoReward, "RequestWatchVideoReward", SFSObject.NewInstance());
        }

               public void RequestRegisterNotificationsID(string id, string language)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // playerId comes from the stored player, not from an argument, so SetPlayer must
                // have been called with the right player first.
                reqParams.PutUtfString("playerId", m_Player.PlayerID);
                reqParams.PutUtfString("id", id);
                // Application.platform.ToString gives the RuntimePlatform member name of the
                // running build, for example "Android" or "IPhonePlayer", so one account can
                // register different IDs per platform.
                reqParams.PutUtfString("platform", Application.platform.ToString());
                reqParams.PutUtfString("language", language);
            SendRequest(Request.Types.RegisterNotificationsID, "RequestRegisterNotificationsID", reqParams);
        }

               public void RequestClearWasAttack()
        {

            SendRequest(Request.Types.ClearWasAttack, "RequestClearWasAttack", SFSObject.NewInstance());
        }

               public void RequestSetViewedDefenceReports()
        {

            // Sent with no report IDs, so it covers whatever the server counts as the player's
            // current defence reports.
            SendRequest(Request.Types.SetViewedDefenceReports, "RequestSetViewedDefenceReports", SFSObject.NewInstance());
        }

               public void RequestGetMysteryBoxReward()
        {

            SendRequest(Request.Types.GetMysteryBoxReward, "RequestGetMysteryBoxReward", SFSObject.NewInstance());
        }

               public void RequestRegisterPlayerID(string playerID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Unlike the other account requests this one takes the ID from its argument, and
                // it uses the key "playerID" with a capital D.
                reqParams.PutUtfString("playerID", playerID);
            SendRequest(Request.Types.RegisterPlayerID, "RequestRegisterPlayerID", reqParams);
        }

               public void RequestTopPlayers()
        {

            // The leaderboard requests in this region send nothing. Any paging or filtering is
            // left to the server.
            SendRequest(Request.Types.TopPlayers, "RequestTopPlayers", SFSObject.NewInstance());
        }

               public void RequestPlayerLeague()
        {

            SendRequest(Request.Types.PlayerLeague, "RequestPlayerLeague", SFSObject.NewInstance());
        }

               public void RequestTopPvPTournament()
        {

            SendRequest(Request.Types.TopPvPTournament, "RequestTopPvPTournament", SFSObject.NewInstance());
        }

               public void RequestBanPlayerChat(int targetID, int minutes)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // minutes is sent unchanged. No range check is done here, so zero or negative
                // values reach the server as they are.
                reqParams.PutInt("targetID", targetID);
                reqParams.PutInt("minutes", minutes);
            SendRequest(Request.Types.BanPlayerChat, "RequestBanPlayerChat", reqParams);
        }

               public void RequestAssessmentPlayer(int targetID, int assisstmentID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The wire keys differ from the argument names: targetID becomes "target_id" and
                // assisstmentID becomes "type_id".
                reqParams.PutInt("target_id", targetID);
                reqParams.PutInt("type_id", assisstmentID);
            SendRequest(Request.Types.AssessmentPlayer, "RequestAssessmentPlayer", reqParams);
        }

               public void RequestSocialLogin(string socialID, string type)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // socialId and type are both free strings. The caller must use exactly the type
                // names the server accepts.
                reqParams.PutUtfString("socialId", socialID);
                reqParams.PutUtfString("type", type);
            SendRequest(Request.Types.SocialLogin, "RequestSocialLogin", reqParams);
        }

               public void RequestLeaveCurrentAccount(string existID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Sends the stored player's ID together with the existing account ID.
                // RequestReassignAccount below sends the same two fields and differs only in its
                // type and request name.
                reqParams.PutUtfString("playerId", m_Player.PlayerID);
                reqParams.PutUtfString("existId", existID);
            SendRequest(Request.Types.LeaveCurrentAccount, "RequestLeaveCurrentAccount", reqParams);
        }

               public void RequestReassignAccount(string existID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Same payload as RequestLeaveCurrentAccount. Swapping the two calls would send
                // identical data under the other operation.
                reqParams.PutUtfString("playerId", m_Player.PlayerID);
                reqParams.PutUtfString("existId", existID);
            SendRequest(Request.Types.ReassignAccount, "RequestReassignAccount", reqParams);
        }
        #endregion

        #region GIFTS_MSG implementation
        public void RequestFriendList(string[] friendsIDs)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The whole ID array is sent as one UTF string array. An empty array still
                // produces a request.
                reqParams.PutUtfStringArray("friendsIDs", friendsIDs);
            SendRequest(Request.Types.FriendList, "RequestFriendList", reqParams);
        }      public void RequestSendGiftToFriends(string giftType, string playerID, string[] friendIDs, string requestID)
        {
            // The sender ID is taken from the playerID argument, not from m_Player, so callers
            // decide whose gift this is.
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("playerId", playerID);
                reqParams.PutUtfString("giftType", giftType);
                reqParams.PutUtfStringArray("friendIDs", friendIDs);
                reqParams.PutUtfString("requestID", requestID);
            SendRequest(Request.Types.SendGiftToFriends, "RequestSendGiftToFriends", reqParams);
        }

               public void RequestGetGiftFromFriend(string playerID, string friendID, string requestID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // requestID ties this claim to the request ID passed to RequestSendGiftToFriends,
                // under the same "requestID" key.
                reqParams.PutUtfString("playerId", playerID);
                reqParams.PutUtfString("friendID", friendID);
                reqParams.PutUtfString("requestID", requestID);
            SendRequest(Request.Types.GetGiftFromFriend, "RequestGetGiftFromFriend", reqParams);
        }

               public void RequestSendPrivateMessages(int[] recipientIDs, string message)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // One request carries every recipient as an int array, so the message text is sent
                // once, not once per recipient.
                reqParams.PutIntArray("recipientIDs", recipientIDs);
                reqParams.PutUtfString("message", message);
            SendRequest(Request.Types.SendPrivateMessages, "RequestSendPrivateMessages", reqParams);
        }

               public void RequestPublicChatHistory(string roomName)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Fetches history for a named room. RequestChatHistory below sends no room name at
                // all.
                reqParams.PutUtfString("roomName", roomName);
            SendRequest(Request.Types.PublicChatHistory, "RequestPublicChatHistory", reqParams);
        }

               public void RequestChatHistory()
        {

            SendRequest(Request.Types.ChatHistory, "RequestChatHistory", SFSObject.NewInstance());
        }

               public void RequestVisitChat(int senderID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Keyed "senderID", so the server selects the conversation by the other
                // participant's ID.
                reqParams.PutInt("senderID", senderID);
            SendRequest(Request.Types.VisitChat, "RequestVisitChat", reqParams);
        }         public void RequestFriendInvite(int target_id)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // All friend requests in this group send the target as "targetID" and differ only
                // in their type and request name.
                reqParams.PutInt("targetID", target_id);
            SendRequest(Request.Types.FriendInvite, "RequestFriendInvite", reqParams);
        }

               public void RequestRemoveFriendInvite(int target_id)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("targetID", target_id);
            SendRequest(Request.Types.RemoveFriendInvite, "RequestRemoveFriendInvite", reqParams);
        }

               public void RequestAcceptFriend(int target_id)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("targetID", target_id);
            SendRequest(Request.Types.AcceptFriend, "RequestAcceptFriend", reqParams);
        }

               public void RequestDeclineFriend(int target_id)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("targetID", target_id);
            SendRequest(Request.Types.DeclineFriend, "RequestDeclineFriend", reqParams);
        }

               public void RequestRemoveFriend(int target_id)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("targetID", target_id);
            SendRequest(Request.Types.RemoveFriend, "RequestRemoveFriend", reqParams);
        }

               public void RequestFindFriends(string name)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The name is sent as typed, with no trimming or length check here.
                reqParams.PutUtfString("name", name);
            SendRequest(Request.Types.FindFriends, "RequestFindFriends", reqParams);
        }
        #endregion

        #region COMMAND_PLAYER implementation
        public void RequestBuildShip(string shipTypeStr, string shipName, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The ship type is already a string from the caller, unlike structure and item
                // types, which this class converts from enums. currency is sent as its
                // ResourceTypes integer value.
                reqParams.PutUtfString("shipType", shipTypeStr);
                reqParams.PutUtfString("shipName", shipName);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.BuildShip, "RequestBuildShip", reqParams);
        }

               public void RequestBuildingShip()
        {

            // The "-ing" requests, such as BuildingShip, UpgradingShip and RepairingShip, send no
            // parameters and differ from their start and finish counterparts by type and name.
            SendRequest(Request.Types.BuildingShip, "RequestBuildingShip", SFSObject.NewInstance());
        }

               public void RequestFinishBuildingShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Finishing a build names the ship by its ID under "shipId". The server decides
                // whether the build may complete.
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.FinishBuildingShip, "RequestFinishBuildingShip", reqParams);
        }

               public void RequestUpgradeShip(int shipId, string upgradeTypeStr, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
                reqParams.PutUtfString("upgradeType", upgradeTypeStr);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.UpgradeShip, "RequestUpgradeShip", reqParams);
        }

               public void RequestUpgradingShip()
        {

            SendRequest(Request.Types.UpgradingShip, "RequestUpgradingShip", SFSObject.NewInstance());
        }

               public void RequestFinishUpgradingShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.FinishUpgradingShip, "RequestFinishUpgradingShip", reqParams);
        }

               public void RequestCustomizeShip(int shipId, int[] itemIDs, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Note the key "shipID" with a capital D, while the other ship requests use
                // "shipId". The server reads them as different keys.
                reqParams.PutInt("shipID", shipId);
                // All item IDs for the ship go in one int array, so several customizations are
                // requested together with a single currency.
                reqParams.PutIntArray("itemIDs", itemIDs);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.CustomizeShip, "RequestCustomizeShip", reqParams);
        }

               public void RequestRepairShip(int shipId, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.RepairShip, "RequestRepairShip", reqParams);
        }

               public void RequestRepairAllShips(bool onlyDefenceShips)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Sent as a boolean. true limits the repair to defence ships, and false sends the
                // same request without that limit.
                reqParams.PutBool("onlyDefenceShips", onlyDefenceShips);
            SendRequest(Request.Types.RepairAllShips, "RequestRepairAllShips", reqParams);
        }

               public void RequestRepairingShip()
        {

            SendRequest(Request.Types.RepairingShip, "RequestRepairingShip", SFSObject.NewInstance());
        }

               public void RequestFinishRepairingShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.FinishRepairingShip, "RequestFinishRepairingShip", reqParams);
        }

               public void RequestRepairShipsInOrder(int[] shipIDs, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The array order is kept in the SFS int array, so the caller's order of ship IDs
                // is the order the server receives.
                reqParams.PutIntArray("shipIDs", shipIDs);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.RepairShipsInOrder, "RequestRepairShipsInOrder", reqParams);
        }

               public void RequestRepairingShipsInOrder()
        {

            SendRequest(Request.Types.RepairingShipsInOrder, "RequestRepairingShipsInOrder", SFSObject.NewInstance());
        }

               public void RequestSetShipsRepairOrder(int[] shipIDs)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Sets the order only, without a currency, unlike RequestRepairShipsInOrder.
                reqParams.PutIntArray("shipIDs", shipIDs);
            SendRequest(Request.Types.SetShipsRepairOrder, "RequestSetShipsRepairOrder", reqParams);
        }

               public void RequestFinishRepairingOrder()
        {

            SendRequest(Request.Types.FinishRepairingOrder, "RequestFinishRepairingOrder", SFSObject.NewInstance());
        }

               public void RequestPlaceDefenceShip(int shipId, Point mapPoint)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // A Point is split into two ints, "pointX" and "pointY". Map point (4, 9) becomes
                // pointX 4 and pointY 9. The battle entry request uses different keys for
                // positions.
                reqParams.PutInt("shipId", shipId);
                reqParams.PutInt("pointX", mapPoint.X);
                reqParams.PutInt("pointY", mapPoint.Y);
            SendRequest(Request.Types.PlaceDefenceShip, "RequestPlaceDefenceShip", reqParams);
        }

               public void RequestCollectAllShips()
        {

            // No ship list is sent, so the collection covers whatever ships the server holds for
            // this player.
            SendRequest(Request.Types.CollectAllShips, "RequestCollectAllShips", SFSObject.NewInstance());
        }

               public void RequestSellShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.SellShip, "RequestSellShip", reqParams);
        }         public void RequestSellStructure(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Selling a structure sends only its ID, and no currency is involved.
                reqParams.PutInt("structureId", structureId);
            SendRequest(Request.Types.SellStructure, "RequestSellStructure", reqParams);
        }

               public void RequestPlaceStructure(int structureId, Point mapPoint)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Uses the same "pointX" and "pointY" keys as ship placement.
                reqParams.PutInt("structureId", structureId);
                reqParams.PutInt("pointX", mapPoint.X);
                reqParams.PutInt("pointY", mapPoint.Y);
            SendRequest(Request.Types.PlaceStructure, "RequestPlaceStructure", reqParams);
        }

               public void RequestCollectStructureResources(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
            SendRequest(Request.Types.CollectStructureResources, "RequestCollectStructureResources", reqParams);
        }

               public void RequestStructuresCollectedResources()
        {

            // Asks the server for collected resources across all structures, with no ID, unlike
            // RequestCollectStructureResources above.
            SendRequest(Request.Types.StructuresCollectedResources, "RequestStructuresCollectedResources", SFSObject.NewInstance());
        }

               public void RequestBuildStructure(StructureTypes structureType, Point mapPoint, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The structure type travels as its enum member name, while currency in the same
                // request travels as an integer. Renaming a StructureTypes member changes what is
                // sent.
                reqParams.PutUtfString("structureType", structureType.ToString());
                reqParams.PutInt("pointX", mapPoint.X);
                reqParams.PutInt("pointY", mapPoint.Y);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.BuildStructure, "RequestBuildStructure", reqParams);
        }

               public void RequestUpgradeStructure(int structureId, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.UpgradeStructure, "RequestUpgradeStructure", reqParams);
        }

               public void RequestConstarctionStructures()
        {

            // "Constarction" appears in both the type and the name string. The string is sent as
            // the request name, so correcting its spelling here would change the request the
            // server receives.
            SendRequest(Request.Types.ConstarctionStructures, "RequestConstarctionStructures", SFSObject.NewInstance());
        }

               public void RequestConstarctionStructure(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
            // Same spelling as above for the single-structure variant, which sends the structure
            // ID as its only field.
            SendRequest(Request.Types.ConstarctionStructure, "RequestConstarctionStructure", reqParams);
        }

               public void RequestFinishConstructionStructure(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
            SendRequest(Request.Types.FinishConstructionStructure, "RequestFinishConstructionStructure", reqParams);
        }

               public void RequestCancelConstructionStructure(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
            SendRequest(Request.Types.CancelConstructionStructure, "RequestCancelConstructionStructure", reqParams);
        }

               public void RequestRepairStructure(int structureId, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.RepairStructure, "RequestRepairStructure", reqParams);
        }

               public void RequestRepairAllStructures(StructureTypes structureTypes, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Only one structure type string is sent, with the key in the plural,
                // "structureTypes". The value is whatever ToString gives for the argument.
                reqParams.PutUtfString("structureTypes", structureTypes.ToString());
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.RepairAllStructures, "RequestRepairAllStructures", reqParams);
        }

               public void RequestRepairingStructures()
        {

            SendRequest(Request.Types.RepairingStructures, "RequestRepairingStructures", SFSObject.NewInstance());
        }

               public void RequestFinishRepairStructure(int structureId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("structureId", structureId);
            SendRequest(Request.Types.FinishRepairStructure, "RequestFinishRepairStructure", reqParams);
        }

               public void RequestBuyInventoryItem(InventoryItemType itemType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Item types go out as enum member names under "itemType" in every inventory and
                // equipment request here, so the server's type names must match the
                // InventoryItemType members.
                reqParams.PutUtfString("itemType", itemType.ToString());
            SendRequest(Request.Types.BuyInventoryItem, "RequestBuyInventoryItem", reqParams);
        }

               public void RequestSellInventoryItems(InventoryItemType itemType, int count)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("itemType", itemType.ToString());
                // count is sent unchanged. Zero or negative counts are not filtered here.
                reqParams.PutInt("count", count);
            SendRequest(Request.Types.SellInventoryItems, "RequestSellInventoryItems", reqParams);
        }

               public void RequestSellEquipementItem(InventoryItemType itemType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("itemType", itemType.ToString());
            SendRequest(Request.Types.SellEquipementItem, "RequestSellEquipementItem", reqParams);
        }

               public void RequestCreateCollection(int collectionId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Only the collection ID is sent. The items that make up the collection are not
                // listed in the request.
                reqParams.PutInt("collectionId", collectionId);
            SendRequest(Request.Types.CreateCollection, "RequestCreateCollection", reqParams);
        }

               public void RequestSelectActiveSkill(int cellIndex, string skillTypeStr)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // cellIndex picks the slot, and the skill type is a string chosen by the caller.
                reqParams.PutInt("cellIndex", cellIndex);
                reqParams.PutUtfString("skillType", skillTypeStr);
            SendRequest(Request.Types.SelectActiveSkill, "RequestSelectActiveSkill", reqParams);
        }

               public void RequestEquipItem(InventoryItemType itemType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("itemType", itemType.ToString());
            SendRequest(Request.Types.EquipItem, "RequestEquipItem", reqParams);
        }

               public void RequestUpHeroParam(CharacterData.HeroParams paramType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The hero parameter travels as the name of the CharacterData.HeroParams member.
                reqParams.PutUtfString("paramType", paramType.ToString());
            SendRequest(Request.Types.UpHeroParam, "RequestUpHeroParam", reqParams);
        }

               public void RequestRenameHero(string heroName, int avatarID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("heroName", heroName);
                // Renaming and choosing an avatar go in one request, so both change together.
                reqParams.PutInt("avatarID", avatarID);
            SendRequest(Request.Types.RenameHero, "RequestRenameHero", reqParams);
        }

               public void RequestBuyEquipment(InventoryItemType itemType, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The key order in the SFSObject does not matter, since values are looked up by
                // key. Putting currency first is equivalent to the order used elsewhere.
                reqParams.PutInt("currency", (int)currency);
                reqParams.PutUtfString("itemType", itemType.ToString());
            SendRequest(Request.Types.BuyEquipment, "RequestBuyEquipment", reqParams);
        }

               public void RequestFillResources(ResourceTypes resourceType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The resource is sent by name under "resourceType", with no currency field.
                reqParams.PutUtfString("resourceType", resourceType.ToString());
            SendRequest(Request.Types.FillResources, "RequestFillResources", reqParams);
        }

               public void RequestBuyShield(CharacterData.ShieldTypes shieldType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The shield type is cast to int, unlike the other CharacterData and inventory
                // enums here, which go out as names.
                reqParams.PutInt("shieldType", (int) shieldType);
            SendRequest(Request.Types.BuyShield, "RequestBuyShield", reqParams);
        }

               public void RequestObtainBuyedItems()
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Sends the stored player's ID, so this needs SetPlayer to have run, like the
                // other playerId requests.
                reqParams.PutUtfString("playerId", m_Player.PlayerID);
            SendRequest(Request.Types.ObtainBuyedItems, "RequestObtainBuyedItems", reqParams);
        }

               public void RequestLearnShipSkill(string shipTypeStr, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Learning a skill names the ship type as a string and pays in the given currency.
                // The progress and finish requests that follow send no parameters.
                reqParams.PutUtfString("shipType", shipTypeStr);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.LearnShipSkill, "RequestLearnShipSkill", reqParams);
        }

               public void RequestLearningShipSkill()
        {

            SendRequest(Request.Types.LearningShipSkill, "RequestLearningShipSkill", SFSObject.NewInstance());
        }

               public void RequestFinishLearnShipSkill()
        {

            SendRequest(Request.Types.FinishLearnShipSkill, "RequestFinishLearnShipSkill", SFSObject.NewInstance());
        }        public void RequestStartTutorialBattle()
        {

            // Every battle start in this group uses Request.Types.StartBattle. Only the request
            // name distinguishes them, and the two tutorial battles also send no parameters.
            SendRequest(Request.Types.StartBattle, "RequestStartTutorialBattle", SFSObject.NewInstance());
        }

               public void RequestStartTutorialBattle2()
        {

            // Identical to the first tutorial request except for the name string
            // "RequestStartTutorialBattle2".
            SendRequest(Request.Types.StartBattle, "RequestStartTutorialBattle2", SFSObject.NewInstance());
        }

               public void RequestStartSingleBattle(ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.StartBattle, "RequestStartSingleBattle", reqParams);
        }

               public void RequestStartBonusBattle(ResourceTypes currency, string regionType, int missionNum)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
                reqParams.PutUtfString("regionType", regionType);
                // The wire key is "missionNumber", while the argument is missionNum.
                reqParams.PutInt("missionNumber", missionNum);
            SendRequest(Request.Types.StartBattle, "RequestStartBonusBattle", reqParams);
        }

               public void RequestStartBossBattle(ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.StartBattle, "RequestStartBossBattle", reqParams);
        }

               public void RequestStartPvPBattle(ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.StartBattle, "RequestStartPvPBattle", reqParams);
        }

               public void RequestStartNextPvPBattle(ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.StartBattle, "RequestStartNextPvPBattle", reqParams);
        }

               public void RequestStartPVPRevange(int enemyId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("enemyId", enemyId);
            // The revenge request sends the enemy ID but no currency, unlike the other PvP starts.
            SendRequest(Request.Types.StartBattle, "RequestStartPVPRevange", reqParams);
        }

               public void RequestStartMultiplayerBattleAI()
        {

            // The AI variant of the multiplayer start sends no currency, while
            // RequestStartMultiplayerBattle below does.
            SendRequest(Request.Types.StartBattle, "RequestStartMultiplayerBattleAI", SFSObject.NewInstance());
        }

               public void RequestStartMultiplayerBattle(ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.StartBattle, "RequestStartMultiplayerBattle", reqParams);
        }

               public void RequestStartPvPTournamentBattle()
        {

            SendRequest(Request.Types.StartBattle, "RequestStartPvPTournamentBattle", SFSObject.NewInstance());
        }

               public void RequestCancelFindBattle()
        {

            // Shares CancelBattle with RequestCancelPrivateMultiplayerBattle. This variant sends
            // no battle ID, so it names no particular battle.
            SendRequest(Request.Types.CancelBattle, "RequestCancelFindBattle", SFSObject.NewInstance());
        }

               public void RequestCreatePrivateMultiplayerBattle(ResourceTypes currency, long battleID, int[] playerIDs)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
                // The battle ID is a long, sent with PutLong, while the player IDs are ints.
                reqParams.PutLong("battleID", battleID);
                reqParams.PutIntArray("playerIDs", playerIDs);
            SendRequest(Request.Types.StartBattle, "RequestCreatePrivateMultiplayerBattle", reqParams);
        }

               public void RequestStartPrivateMultiplayerBattle(ResourceTypes currency, long battleID, int[] playerIDs)
        {
            // Same payload as the create request. Only the name string tells the server to start
            // rather than create.
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("currency", (int) currency);
                reqParams.PutLong("battleID", battleID);
                reqParams.PutIntArray("playerIDs", playerIDs);
            SendRequest(Request.Types.StartBattle, "RequestStartPrivateMultiplayerBattle", reqParams);
        }

               public void RequestCancelPrivateMultiplayerBattle(long battleID, int[] playerIDs)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Cancelling names the battle and its players but sends no currency.
                reqParams.PutLong("battleID", battleID);
                reqParams.PutIntArray("playerIDs", playerIDs);
            SendRequest(Request.Types.CancelBattle, "RequestCancelPrivateMultiplayerBattle", reqParams);
        }         public void RequestBattleReplay(int reportID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Asks for a replay of one report by its int ID.
                reqParams.PutInt("reportID", reportID);
            SendRequest(Request.Types.BattleReplay, "RequestBattleReplay", reqParams);
        }

               /// <summary>
               /// Sends each object's starting position as a nested object. The key is the object
               /// ID as a decimal string and the value holds "ptX" and "ptY". For example, {5: (3,
               /// 7)} becomes "5" → {ptX: 3, ptY: 7}. An empty dictionary sends an empty SFSObject,
               /// and a null one throws when Keys is read.
               /// </summary>
               public void RequestEnterToBattle(Dictionary<int, Point> objectPositons)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                
                // Dictionary keys are unique, so no two nested objects can share a key. The
                // enumeration order does not matter because the server reads entries by key.
                foreach (int objId in objectPositons.Keys)
                {
            
                    Point mapPoint = objectPositons[objId];
                    SFSObject pointData = SFSObject.NewInstance();
                        // These keys are "ptX" and "ptY", not the "pointX" and "pointY" used by
                        // placement and movement requests.
                        pointData.PutInt("ptX", mapPoint.X);
                        pointData.PutInt("ptY", mapPoint.Y);
                    // The cast to ISFSObject matches the PutSFSObject parameter. Each nested
                    // object is freshly created, so no point data is shared between entries.
                    reqParams.PutSFSObject(objId.ToString(), (ISFSObject) pointData);
                }
            
            SendRequest(Request.Types.EnterToBattle, "RequestEnterToBattle", reqParams);
        }

               public void RequestBeginBattle()
        {

            // Enter, begin, exit and leave are separate requests with no parameters. The caller
            // decides the order in which they are sent.
            SendRequest(Request.Types.BeginBattle, "RequestBeginBattle", SFSObject.NewInstance());
        }

               public void RequestExitFromBattle()
        {

            SendRequest(Request.Types.ExitFromBattle, "RequestExitFromBattle", SFSObject.NewInstance());
        }

               public void RequestLeaveBattle()
        {

            SendRequest(Request.Types.LeaveBattle, "RequestLeaveBattle", SFSObject.NewInstance());
        }

               public void RequestAttack(int[] attackersIDs, int targetID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // All attackers go in one int array against one target, so a group attack is one
                // request.
                reqParams.PutIntArray("attackerIDs", attackersIDs);
                reqParams.PutInt("targetID", targetID);
            SendRequest(Request.Types.Attack, "RequestAttack", reqParams);
        }

               public void RequestMove(int shipID, Point pt)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Movement uses the key "shipID" with a capital D, and "pointX" and "pointY" for
                // the destination.
                reqParams.PutInt("shipID", shipID);
                reqParams.PutInt("pointX", pt.X);
                reqParams.PutInt("pointY", pt.Y);
            SendRequest(Request.Types.Move, "RequestMove", reqParams);
        }

               public void RequestUseSkill(int playerID, string skillType, int targetID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("playerID", playerID);
                reqParams.PutUtfString("skillType", skillType);
                reqParams.PutInt("targetID", targetID);
            // This is the only request sent without a Request.Types value. It goes through the
            // untyped SendRequest overload, and the playerID comes from the argument, not from
            // m_Player.
            SendRequest("RequestUseSkill", reqParams);
        }

               public void RequestUseBonus(string bonusType, int targetID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("bonusType", bonusType);
                // The bonus type is a caller-supplied string, not an enum.
                reqParams.PutInt("targetID", targetID);
            SendRequest(Request.Types.UseBonus, "RequestUseBonus", reqParams);
        }

               public void RequestTimeUp()
        {

            // Round and battle flow requests such as TimeUp, StartNextRound and FinishBattle carry
            // no data.
            SendRequest(Request.Types.TimeUp, "RequestTimeUp", SFSObject.NewInstance());
        }

               public void RequestStartNextRound()
        {

            SendRequest(Request.Types.StartNextRound, "RequestStartNextRound", SFSObject.NewInstance());
        }

               public void RequestFinishBattle()
        {

            SendRequest(Request.Types.FinishBattle, "RequestFinishBattle", SFSObject.NewInstance());
        }

               public void RequestSkipTutorial()
        {

            // Skipping the tutorial sends no parameters.
            SendRequest(Request.Types.SkipTutorial, "RequestSkipTutorial", SFSObject.NewInstance());
        }         public void RequestCreateGuild(string guildType, string guildName, string guildDescription, int levelRequired, int iconID, int iconBGid, int iconFGid, ResourceTypes currency)
        {
            // Guild creation sends the name, description and three icon IDs ("icon", "iconBG",
            // "iconFG") together with the required level and an integer currency.
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("type", guildType);
                reqParams.PutUtfString("name", guildName);
                reqParams.PutUtfString("description", guildDescription);
                reqParams.PutInt("levelRequired", levelRequired);
                reqParams.PutInt("icon", iconID);
                reqParams.PutInt("iconBG", iconBGid);
                reqParams.PutInt("iconFG", iconFGid);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.CreateGuild, "RequestCreateGuild", reqParams);
        }

               public void RequestSetGuild(string guildType, string guildDescription, int levelRequired, int iconID, int iconBGid, int iconFGid, ResourceTypes currency)
        {
            // Same fields as guild creation minus the name. Renaming is done only through
            // RequestRenameGuild.
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("type", guildType);
                reqParams.PutUtfString("description", guildDescription);
                reqParams.PutInt("levelRequired", levelRequired);
                reqParams.PutInt("icon", iconID);
                reqParams.PutInt("iconBG", iconBGid);
                reqParams.PutInt("iconFG", iconFGid);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.SetGuild, "RequestSetGuild", reqParams);
        }

               public void RequestRenameGuild(string name)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("name", name);
            SendRequest(Request.Types.RenameGuild, "RequestRenameGuild", reqParams);
        }

               public void RequestInviteToGuild(int accountId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Members are addressed by an int account ID under "invitedId", while guilds are
                // addressed by long IDs.
                reqParams.PutInt("invitedId", accountId);
            SendRequest(Request.Types.InviteToGuild, "RequestInviteToGuild", reqParams);
        }

               public void RequestJoinToGuild(long guildId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The guild ID is a long, sent with PutLong under "guildId".
                reqParams.PutLong("guildId", guildId);
            SendRequest(Request.Types.JoinToGuild, "RequestJoinToGuild", reqParams);
        }

               public void RequestLeaveGuild()
        {

            // Carries no guild ID, so it applies to the player's current guild as the server sees
            // it.
            SendRequest(Request.Types.LeaveGuild, "RequestLeaveGuild", SFSObject.NewInstance());
        }

               public void RequestDismissFromGuild(int accountId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The key is "dismissId", though the argument is called accountId.
                reqParams.PutInt("dismissId", accountId);
            SendRequest(Request.Types.DismissFromGuild, "RequestDismissFromGuild", reqParams);
        }

               public void RequestSetGuildRole(int accountId, string role)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The role is a free string. The accepted role names are whatever the server
                // understands.
                reqParams.PutInt("playerId", accountId);
                reqParams.PutUtfString("role", role);
            SendRequest(Request.Types.SetGuildRole, "RequestSetGuildRole", reqParams);
        }

               public void RequestGuildInviteRequests()
        {

            SendRequest(Request.Types.GuildInviteRequests, "RequestGuildInviteRequests", SFSObject.NewInstance());
        }

               public void RequestGuildJoinRequests()
        {

            SendRequest(Request.Types.GuildJoinRequests, "RequestGuildJoinRequests", SFSObject.NewInstance());
        }

               public void RequestDeclineInviteToGuild(long guildID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Note the key spelling "guildID" here and in RequestGuildMembers, against
                // "guildId" in RequestJoinToGuild.
                reqParams.PutLong("guildID", guildID);
            SendRequest(Request.Types.DeclineInviteToGuild, "RequestDeclineInviteToGuild", reqParams);
        }

               public void RequestDeclineJoinToGuild(int playerId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Declining a join request names the player with the key "player_id".
                reqParams.PutInt("player_id", playerId);
            SendRequest(Request.Types.DeclineJoinToGuild, "RequestDeclineJoinToGuild", reqParams);
        }

               public void RequestGuildMembers(long guildID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutLong("guildID", guildID);
            SendRequest(Request.Types.GuildMembers, "RequestGuildMembers", reqParams);
        }

               public void RequestFindGuildByName(string name)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The search text is sent under "guildName".
                reqParams.PutUtfString("guildName", name);
            SendRequest(Request.Types.FindGuildByName, "RequestFindGuildByName", reqParams);
        }

               public void RequestRecomendedGuilds()
        {

            SendRequest(Request.Types.RecomendedGuilds, "RequestRecomendedGuilds", SFSObject.NewInstance());
        }

               public void RequestTopGuilds()
        {

            SendRequest(Request.Types.TopGuilds, "RequestTopGuilds", SFSObject.NewInstance());
        }

               public void RequestTopTournamentGuilds()
        {

            SendRequest(Request.Types.TopTournamentGuilds, "RequestTopTournamentGuilds", SFSObject.NewInstance());
        }

               public void RequestGiveGuildShip(int playerId, int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Giving a guild ship names both the receiving player, under "player_id", and the
                // ship. Regain and return send only the ship.
                reqParams.PutInt("player_id", playerId);
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.GiveGuildShip, "RequestGiveGuildShip", reqParams);
        }

               public void RequestRegainGuildShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.RegainGuildShip, "RequestRegainGuildShip", reqParams);
        }

               public void RequestReturnGuildShip(int shipId)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutInt("shipId", shipId);
            SendRequest(Request.Types.ReturnGuildShip, "RequestReturnGuildShip", reqParams);
        }

               public void RequestSendItemToGuildMember(int playerId, string itemType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The receiving member goes under the key "reciverID" exactly as spelled.
                reqParams.PutInt("reciverID", playerId);
                reqParams.PutUtfString("itemType", itemType);
            SendRequest(Request.Types.SendItemToGuildMember, "RequestSendItemToGuildMember", reqParams);
        }

               public void RequestRemoveObtainItemMessage(long messageID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Message IDs are longs, sent with PutLong.
                reqParams.PutLong("messageID", messageID);
            SendRequest(Request.Types.RemoveObtainItemMessage, "RequestRemoveObtainItemMessage", reqParams);
        }

               public void RequestMakeBonusContribution(int bonusID, ResourceTypes currency)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Contributes to one bonus by its int ID, paid in the given currency sent as an
                // integer.
                reqParams.PutInt("bonusID", bonusID);
                reqParams.PutInt("currency", (int) currency);
            SendRequest(Request.Types.MakeBonusContribution, "RequestMakeBonusContribution", reqParams);
        }

               public void RequestGuildBonuses()
        {

            SendRequest(Request.Types.GuildBonuses, "RequestGuildBonuses", SFSObject.NewInstance());
        }

               public void RequestGuildBonusContributions()
        {

            SendRequest(Request.Types.GuildBonusContributions, "RequestGuildBonusContributions", SFSObject.NewInstance());
        }         public void RequestShieldLeftSeconds()
        {

            // Shield queries and cancellation carry no data, so they act on the player's current
            // shield on the server.
            SendRequest(Request.Types.ShieldLeftSeconds, "RequestShieldLeftSeconds", SFSObject.NewInstance());
        }

               public void RequestShieldCancel()
        {

            SendRequest(Request.Types.ShieldCancel, "RequestShieldCancel", SFSObject.NewInstance());
        }

        #endregion


        #region PLAYERSDATA_COMMANDS implementation
        public void RequestGetAchivementReward(AchivementTypes achivementType)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // Achievement types are sent as enum member names.
                reqParams.PutUtfString("achivementType", achivementType.ToString());
            SendRequest(Request.Types.GetAchivementReward, "RequestGetAchivementReward", reqParams);
        }

               public void RequestUpAchivementValue(AchivementTypes achivementType, int value)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                reqParams.PutUtfString("achivementType", achivementType.ToString());
                // value is sent unchanged, with no range or sign check here.
                reqParams.PutInt("value", value);
            SendRequest(Request.Types.UpAchivementValue, "RequestUpAchivementValue", reqParams);
        }

               public void RequestGetMonthlyLoginReward()
        {

            // The reward claims in this region send no data, so the server decides what is due.
            SendRequest(Request.Types.GetMonthlyLoginReward, "RequestGetMonthlyLoginReward", SFSObject.NewInstance());
        }

               public void RequestGetTimeLoginReward()
        {

            SendRequest(Request.Types.GetTimeLoginReward, "RequestGetTimeLoginReward", SFSObject.NewInstance());
        }

               public void RequestGetTournamentsReward()
        {

            SendRequest(Request.Types.GetTournamentsReward, "RequestGetTournamentsReward", SFSObject.NewInstance());
        }

               public void RequestObtainTournamentsReward()
        {

            SendRequest(Request.Types.ObtainTournamentsReward, "RequestObtainTournamentsReward", SFSObject.NewInstance());
        }

               public void RequestQuestsProgress()
        {

            // The type is GetQuestProgress while the name string is "RequestQuestsProgress". Both
            // are passed on unchanged.
            SendRequest(Request.Types.GetQuestProgress, "RequestQuestsProgress", SFSObject.NewInstance());
        }

               public void RequestObtainQuestReward(int questID)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // A quest reward is claimed by its int quest ID.
                reqParams.PutInt("questID", questID);
            SendRequest(Request.Types.ObtainQuestReward, "RequestObtainQuestReward", reqParams);
        }         public void RequestNews(string localization)
        {
            SFSObject reqParams = SFSObject.NewInstance();
                // The localization string goes under the short key "local".
                reqParams.PutUtfString("local", localization);
            SendRequest(Request.Types.News, "RequestNews", reqParams);
        }
        #endregion
    }
}
