/*
 * Routes server replies, carried as SFSObject payloads or sender/message and room/player string
 * pairs, to callbacks that other code stores in public delegate fields. Each dispatch method
 * checks its field, invokes it if set, and in most cases then sets the field back to null. A
 * callback cleared this way runs for only one reply, and the caller has to assign it again before
 * the next request. A smaller set of dispatchers for chat, room presence, battle turns, friend and
 * guild notifications leave their field in place, so those callbacks keep firing until someone
 * replaces or clears them. Subclasses implement Init and call the protected or public dispatch
 * methods.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData
{
	/// <summary>
	/// Abstract MonoBehaviour, so only a concrete subclass can be attached to a GameObject, and
	/// that subclass must supply Init. The class keeps no queue or history. A reply that arrives
	/// while its field is null is dropped, and a later assignment does not replay it.
	/// </summary>
	public abstract class ResponseReciver : MonoBehaviour
	{
		/// <summary>
		/// Assigned only through SetPlayer in this class and null until then. Subclass code that
		/// reads it before SetPlayer runs sees null. The reference is stored as passed, so the
		/// PlayerData object is shared with the caller, not copied.
		/// </summary>
		protected PlayerData m_Player = null;
		/// <summary>
		/// These are plain public fields, not events, so any code can invoke, overwrite or null
		/// them. Assigning with = replaces the current subscriber. Combining with += gives a
		/// multicast delegate, and the one-shot dispatchers remove every combined subscriber at
		/// once when they reset the field.
		/// </summary>
		public DataInitHandler OnDataInit = null;
		/// <summary>
		/// One-shot: ServerTimeRecived invokes this field and then resets it to null. For example,
		/// if a caller assigns a handler and two server-time replies arrive, the first runs the
		/// handler and the second finds null and does nothing.
		/// </summary>
		public DataRecivedHandler OnServerTimeRecive = null;
		public DataRecivedHandler OnFullPlayerDataRecive = null;
		public DataRecivedHandler OnConvertResToCrystalRecive = null;
		public DataRecivedHandler OnSetConfirmGDPRRecive = null;
		/// <summary>
		/// The five chat fields take the sender and message text as separate strings. Their
		/// dispatchers never reset them, so one assignment receives every later message of that
		/// kind.
		/// </summary>
		public MessagesRecivedHadler OnPublicMessagesRecive = null;
		public MessagesRecivedHadler OnPrivateMessagesRecive = null;
		public MessagesRecivedHadler OnGuildMessagesRecive = null;
		public MessagesRecivedHadler OnModeratorMessageRecive = null;
		public MessagesRecivedHadler OnAdminMessageRecive = null;
		/// <summary>
		/// Room enter and exit callbacks get the room name and player ID strings. Like the chat
		/// fields, they are never reset by their dispatchers.
		/// </summary>
		public RoomPlayerEventHandler OnPlayerRoomEnterRecive = null;
		public RoomPlayerEventHandler OnPlayerRoomExitRecive = null;
		public DataRecivedHandler OnShowPlayerIslandRecive = null;
		public DataRecivedHandler OnWatchVideoRewardRecive = null;
		public DataRecivedHandler OnRegisterNotificationsIDRecive = null;
		public DataRecivedHandler OnClearWasAttackRecive = null;
		public DataRecivedHandler OnSetViewedDefenceReportsRecive = null;
		public DataRecivedHandler OnGetMysteryBoxRewardRecive = null;
		public DataRecivedHandler OnInviteToBattleRecive = null;
		public DataRecivedHandler OnRegisterPlayerIDRecive = null;
		public DataRecivedHandler OnTopPlayersRecive = null;
		public DataRecivedHandler OnPlayerLeagueRecive = null;
		public DataRecivedHandler OnTopPvPTournamentRecive = null;
		public DataRecivedHandler OnBanPlayerChatRecive = null;
		public DataRecivedHandler OnAssessmentPlayerRecive = null;
		public DataRecivedHandler OnSocialLoginRecive = null;
		public DataRecivedHandler OnLeaveCurrentAccountRecive = null;
		public DataRecivedHandler OnReassignAccountRecive = null;
		public DataRecivedHandler OnFriendListRecive = null;
		public DataRecivedHandler OnSendGiftToFriendsRecive = null;
		public DataRecivedHandler OnGetGiftFromFriendRecive = null;
		public DataRecivedHandler OnSendPrivateMessagesRecive = null;
		public DataRecivedHandler OnPublicChatHistoryRecive = null;
		public DataRecivedHandler OnChatHistoryRecive = null;
		public DataRecivedHandler OnVisitChatRecive = null;
		public DataRecivedHandler OnFriendInviteRecive = null;
		public DataRecivedHandler OnRemoveFriendInviteRecive = null;
		public DataRecivedHandler OnAcceptFriendRecive = null;
		public DataRecivedHandler OnDeclineFriendRecive = null;
		public DataRecivedHandler OnRemoveFriendRecive = null;
		public DataRecivedHandler OnFindFriendsRecive = null;
		public DataRecivedHandler OnBuildingShipRecive = null;
		public DataRecivedHandler OnBuildShipRecive = null;
		public DataRecivedHandler OnFinishBuildingShipRecive = null;
		public DataRecivedHandler OnUpgradeShipRecive = null;
		public DataRecivedHandler OnUpgradingShipRecive = null;
		public DataRecivedHandler OnFinishUpgradingShipRecive = null;
		public DataRecivedHandler OnCustomizeShipRecive = null;
		public DataRecivedHandler OnRepairShipRecive = null;
		public DataRecivedHandler OnRepairAllShipsRecive = null;
		public DataRecivedHandler OnRepairingShipRecive = null;
		public DataRecivedHandler OnFinishRepairingShipRecive = null;
		public DataRecivedHandler OnRepairShipsInOrderRecive = null;
		public DataRecivedHandler OnRepairingShipsInOrderRecive = null;
		public DataRecivedHandler OnSetShipsRepairOrderRecive = null;
		public DataRecivedHandler OnFinishRepairingOrderRecive = null;
		public DataRecivedHandler OnPlaceDefenceShipRecive = null;
		public DataRecivedHandler OnCollectAllShipsRecive = null;
		public DataRecivedHandler OnSellShipRecive = null;
		public DataRecivedHandler OnSellStructureRecive = null;
		public DataRecivedHandler OnPlaceStructureRecive = null;
		public DataRecivedHandler OnCollectStructureResourcesRecive = null;
		public DataRecivedHandler OnStructuresCollectedResourcesRecive = null;
		public DataRecivedHandler OnBuildStructureRecive = null;
		public DataRecivedHandler OnUpgradeStructureRecive = null;
		public DataRecivedHandler OnConstarctionStructuresRecive = null;
		public DataRecivedHandler OnConstarctionStructureRecive = null;
		public DataRecivedHandler OnFinishConstructionStructureRecive = null;
		public DataRecivedHandler OnCancelConstructionStructureRecive = null;
		public DataRecivedHandler OnRepairStructureRecive = null;
		public DataRecivedHandler OnRepairAllStructuresRecive = null;
		public DataRecivedHandler OnRepairingStructuresRecive = null;
		public DataRecivedHandler OnFinishRepairStructureRecive = null;
		public DataRecivedHandler OnBuyInventoryItemRecive = null;
		public DataRecivedHandler OnSellInventoryItemsRecive = null;
		public DataRecivedHandler OnSellEquipementItemRecive = null;
		public DataRecivedHandler OnCreateCollectionRecive = null;
		public DataRecivedHandler OnSelectActiveSkillRecive = null;
		public DataRecivedHandler OnEquipItemRecive = null;
		public DataRecivedHandler OnUpHeroParamRecive = null;
		public DataRecivedHandler OnRenameHeroRecive = null;
		public DataRecivedHandler OnBuyEquipmentRecive = null;
		public DataRecivedHandler OnFillResourcesRecive = null;
		public DataRecivedHandler OnBuyShieldRecive = null;
		public DataRecivedHandler OnObtainBuyedItemsRecive = null;
		public DataRecivedHandler OnLearnShipSkillRecive = null;
		public DataRecivedHandler OnLearningShipSkillRecive = null;
		public DataRecivedHandler OnFinishLearnShipSkillRecive = null;
		public DataRecivedHandler OnStartBattleRecive = null;
		public DataRecivedHandler OnStartMultiplayerBattleRecive = null;
		public DataRecivedHandler OnCancelBattleRecive = null;
		public DataRecivedHandler OnEnterToBattleRecive = null;
		public DataRecivedHandler OnBeginBattleRecive = null;
		public DataRecivedHandler OnLeaveBattleRecive = null;
		public DataRecivedHandler OnExitFromBattleRecive = null;
		public DataRecivedHandler OnAttackRecive = null;
		public DataRecivedHandler OnMoveRecive = null;
		public DataRecivedHandler OnStartNextRoundRecive = null;
		public DataRecivedHandler OnUseSkillRecive = null;
		public DataRecivedHandler OnUseBonusRecive = null;
		public DataRecivedHandler OnTimeUpRecive = null;
		public DataRecivedHandler OnFinishBattleRecive = null;
		public DataRecivedHandler OnSkipTutorialRecive = null;
		public DataRecivedHandler OnBattleMessageRecive = null;
		public DataRecivedHandler OnBattleReplayRecive = null;
		public DataRecivedHandler OnCreateGuildRecive = null;
		public DataRecivedHandler OnSetGuildRecive = null;
		public DataRecivedHandler OnRenameGuildRecive = null;
		public DataRecivedHandler OnInviteToGuildRecive = null;
		public DataRecivedHandler OnInviteToGuildRequestRecive = null;
		public DataRecivedHandler OnJoinToGuildRecive = null;
		public DataRecivedHandler OnJoinedToGuildRecive = null;
		public DataRecivedHandler OnJoinToGuildRequestRecive = null;
		public DataRecivedHandler OnLeaveGuildRecive = null;
		public DataRecivedHandler OnDismissFromGuildRecive = null;
		public DataRecivedHandler OnDismissedFromGuildRecive = null;
		public DataRecivedHandler OnSetGuildRoleRecive = null;
		public DataRecivedHandler OnGuildRoleSettedRecive = null;
		public DataRecivedHandler OnGuildInviteRequestsRecive = null;
		public DataRecivedHandler OnGuildJoinRequestsRecive = null;
		public DataRecivedHandler OnDeclineInviteToGuildRecive = null;
		public DataRecivedHandler OnDeclineJoinToGuildRecive = null;
		public DataRecivedHandler OnGuildMembersRecive = null;
		public DataRecivedHandler OnFindGuildByNameRecive = null;
		public DataRecivedHandler OnRecomendedGuildsRecive = null;
		public DataRecivedHandler OnTopGuildsRecive = null;
		public DataRecivedHandler OnTopTournamentGuildsRecive = null;
		public DataRecivedHandler OnGiveGuildShipRecive = null;
		public DataRecivedHandler OnGuildShipRecive = null;
		public DataRecivedHandler OnRegainGuildShipRecive = null;
		public DataRecivedHandler OnGivenShipReturnedRecive = null;
		public DataRecivedHandler OnReturnGuildShipRecive = null;
		public DataRecivedHandler OnTakenShipReturnedRecive = null;
		public DataRecivedHandler OnSendItemToGuildMemberRecive = null;
		public DataRecivedHandler OnObtainItemFromGuildMemberRecive = null;
		public DataRecivedHandler OnRemoveObtainItemMessageRecive = null;
		public DataRecivedHandler OnMakeBonusContributionRecive = null;
		public DataRecivedHandler OnUpdateBonusContributionRecive = null;
		public DataRecivedHandler OnGuildBonusesRecive = null;
		public DataRecivedHandler OnGuildBonusContributionsRecive = null;
		public DataRecivedHandler OnShieldLeftSecondsRecive = null;
		public DataRecivedHandler OnShieldCancelRecive = null;
		public DataRecivedHandler OnGetAchivementRewardRecive = null;
		public DataRecivedHandler OnUpAchivementValueRecive = null;
		public DataRecivedHandler OnGetMonthlyLoginRewardRecive = null;
		public DataRecivedHandler OnGetTimeLoginRewardRecive = null;
		public DataRecivedHandler OnGetTournamentsRewardRecive = null;
		public DataRecivedHandler OnObtainTournamentsRewardRecive = null;
		public DataRecivedHandler OnStartTournamentRecive = null;
		public DataRecivedHandler OnQuestsProgressRecive = null;
		public DataRecivedHandler OnObtainQuestRewardRecive = null;
		public DataRecivedHandler OnNewsRecive = null;

		/// <summary>
		/// Delegate with no arguments. In this class it only types OnDataInit.
		/// </summary>
		public delegate void DataInitHandler();
		/// <summary>
		/// Delegate for every SFSObject reply. The dispatchers pass the payload object straight
		/// through without reading or checking it, so a null payload reaches the callback as null.
		/// </summary>
		public delegate void DataRecivedHandler(SFSObject data);

		/// <summary>
		/// Delegate for the chat dispatchers: sender first, message second, matching the order the
		/// dispatch methods forward them.
		/// </summary>
		public delegate void MessagesRecivedHadler(string sender, string message);
		/// <summary>
		/// Delegate for room presence: room name first, player ID second.
		/// </summary>
		public delegate void RoomPlayerEventHandler(string roomName, string playerID);

		/// <summary>
		/// Subclasses put their setup here. Nothing in this class calls it, so the subclass or its
		/// owner decides when it runs.
		/// </summary>
		public abstract void Init();

		/// <summary>
		/// Replaces the stored player without a null check, so passing null resets m_Player to its
		/// initial state.
		/// </summary>
		public void SetPlayer(PlayerData player)
		{
			this.m_Player = player;
		}

		#region General

		/// <summary>
		/// Template for every one-shot dispatcher: test the field, invoke it, then reset it.
		/// Because the reset runs after the call returns, a callback that assigns a new handler to
		/// this same field during its run has that handler wiped straight away. A callback that
		/// throws skips the reset and stays registered.
		/// </summary>
		protected void ServerTimeRecived(SFSObject data)
		{
			if (this.OnServerTimeRecive != null)
			{
				this.OnServerTimeRecive(data);
				this.OnServerTimeRecive = null;
			}
		}

		/// <summary>
		/// One-shot. A caller waiting for full player data must register before each request,
		/// because the field is null after the first reply.
		/// </summary>
		protected void FullPlayerDataRecived(SFSObject data)
		{
			if (this.OnFullPlayerDataRecive != null)
			{
				this.OnFullPlayerDataRecive(data);
				this.OnFullPlayerDataRecive = null;
			}
		}

		/// <summary>
		/// One-shot, like the other general replies. Clearing after the call keeps a stale handler
		/// from firing on a later unrelated conversion reply.
		/// </summary>
		protected void ConvertResToCrystalRecived(SFSObject data)
		{
			if (this.OnConvertResToCrystalRecive != null)
			{
				this.OnConvertResToCrystalRecive(data);
				this.OnConvertResToCrystalRecive = null;
			}
		}

		/// <summary>
		/// One-shot. A second reply with no new registration is silently ignored.
		/// </summary>
		protected void SetConfirmGDPRRecived(SFSObject data)
		{
			if (this.OnSetConfirmGDPRRecive != null)
			{
				this.OnSetConfirmGDPRRecive(data);
				this.OnSetConfirmGDPRRecive = null;
			}
		}
		#endregion

		#region Chat

		/// <summary>
		/// Persistent dispatcher. There is no reset after the call, so the handler stays and must
		/// be nulled or replaced by the owner when it should stop receiving messages.
		/// </summary>
		protected void PublicMessageRecived(string sender, string message)
		{
			if (this.OnPublicMessagesRecive != null)
			{
				this.OnPublicMessagesRecive(sender, message);
			}
		}

		/// <summary>
		/// Persistent, same as public messages. The two string arguments are forwarded unchanged in
		/// the same order.
		/// </summary>
		protected void PrivateMessageRecived(string sender, string message)
		{
			if (this.OnPrivateMessagesRecive != null)
			{
				this.OnPrivateMessagesRecive(sender, message);
			}
		}

		/// <summary>
		/// Persistent guild-chat dispatch. A registered handler receives every guild message until
		/// it is removed.
		/// </summary>
		protected void GuildMessageRecived(string sender, string message)
		{
			if (this.OnGuildMessagesRecive != null)
			{
				this.OnGuildMessagesRecive(sender, message);
			}
		}

		/// <summary>
		/// Persistent moderator-message dispatch, forwarding sender and message untouched.
		/// </summary>
		protected void ModeratorMessageRecived(string sender, string message)
		{
			if (this.OnModeratorMessageRecive != null)
			{
				this.OnModeratorMessageRecive(sender, message);
			}
		}

		/// <summary>
		/// Persistent admin-message dispatch, the last of the chat group.
		/// </summary>
		protected void AdminMessageRecived(string sender, string message)
		{
			if (this.OnAdminMessageRecive != null)
			{
				this.OnAdminMessageRecive(sender, message);
			}
		}

		/// <summary>
		/// Persistent. Each player entering a room produces a call with that room name and player
		/// ID, for as long as the handler is set.
		/// </summary>
		protected void PlayerRoomEnterRecived(string roomName, string playerID)
		{
			if (this.OnPlayerRoomEnterRecive != null)
			{
				this.OnPlayerRoomEnterRecive(roomName, playerID);
			}
		}

		/// <summary>
		/// Persistent exit notification, mirroring PlayerRoomEnterRecived.
		/// </summary>
		protected void PlayerRoomExitRecived(string roomName, string playerID)
		{
			if (this.OnPlayerRoomExitRecive != null)
			{
				this.OnPlayerRoomExitRecive(roomName, playerID);
			}
		}

		#endregion

		#region Island

		/// <summary>
		/// One-shot island reply. The handler set for one request is consumed by the first reply.
		/// </summary>
		protected void ShowPlayerIslandRecived(SFSObject data)
		{
			if (this.OnShowPlayerIslandRecive != null)
			{
				this.OnShowPlayerIslandRecive(data);
				this.OnShowPlayerIslandRecive = null;
			}
		}

		/// <summary>
		/// One-shot. A reward reply clears the callback, so watching another video needs a fresh
		/// registration.
		/// </summary>
		protected void WatchVideoRewardRecived(SFSObject data)
		{
			if (this.OnWatchVideoRewardRecive != null)
			{
				this.OnWatchVideoRewardRecive(data);
				this.OnWatchVideoRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot registration reply.
		/// </summary>
		protected void RegisterNotificationsIDRecived(SFSObject data)
		{
			if (this.OnRegisterNotificationsIDRecive != null)
			{
				this.OnRegisterNotificationsIDRecive(data);
				this.OnRegisterNotificationsIDRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ClearWasAttackRecived(SFSObject data)
		{
			if (this.OnClearWasAttackRecive != null)
			{
				this.OnClearWasAttackRecive(data);
				this.OnClearWasAttackRecive = null;
			}
		}

		/// <summary>
		/// Public, unlike most dispatchers here, so code outside the class hierarchy can trigger it
		/// directly. Still one-shot.
		/// </summary>
		public void SetViewedDefenceReportsRecived(SFSObject data)
		{
			if (this.OnSetViewedDefenceReportsRecive != null)
			{
				this.OnSetViewedDefenceReportsRecive(data);
				this.OnSetViewedDefenceReportsRecive = null;
			}
		}

		/// <summary>
		/// Public and persistent. Unlike its one-shot neighbours it keeps the callback after
		/// invoking it, so several mystery box replies all reach the same handler.
		/// </summary>
		public void GetMysteryBoxRewardRecived(SFSObject data)
		{
			if (this.OnGetMysteryBoxRewardRecive != null)
			{
				this.OnGetMysteryBoxRewardRecive(data);
			}
		}

		/// <summary>
		/// Public and persistent. Every battle invitation goes to the same registered handler until
		/// it is cleared.
		/// </summary>
		public void InviteToBattleRecived(SFSObject data)
		{
			if (this.OnInviteToBattleRecive != null)
			{
				this.OnInviteToBattleRecive(data);
			}
		}

		/// <summary>
		/// Public and one-shot.
		/// </summary>
		public void RegisterPlayerIDRecived(SFSObject data)
		{
			if (this.OnRegisterPlayerIDRecive != null)
			{
				this.OnRegisterPlayerIDRecive(data);
				this.OnRegisterPlayerIDRecive = null;
			}
		}

		/// <summary>
		/// One-shot leaderboard reply. The field is cleared even if the payload is empty.
		/// </summary>
		protected void TopPlayersRecived(SFSObject data)
		{
			if (this.OnTopPlayersRecive != null)
			{
				this.OnTopPlayersRecive(data);
				this.OnTopPlayersRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void PlayerLeagueRecived(SFSObject data)
		{
			if (this.OnPlayerLeagueRecive != null)
			{
				this.OnPlayerLeagueRecive(data);
				this.OnPlayerLeagueRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void TopPvPTournamentRecived(SFSObject data)
		{
			if (this.OnTopPvPTournamentRecive != null)
			{
				this.OnTopPvPTournamentRecive(data);
				this.OnTopPvPTournamentRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Every chat-ban reply reaches the handler.
		/// </summary>
		protected void BanPlayerChatRecived(SFSObject data)
		{
			if (this.OnBanPlayerChatRecive != null)
			{
				this.OnBanPlayerChatRecive(data);
			}
		}

		/// <summary>
		/// Persistent. The callback is not cleared after a reply.
		/// </summary>
		protected void AssessmentPlayerRecived(SFSObject data)
		{
			if (this.OnAssessmentPlayerRecive != null)
			{
				this.OnAssessmentPlayerRecive(data);
			}
		}

		/// <summary>
		/// One-shot. Account-related replies in this group all clear their handler after one call.
		/// </summary>
		protected void SocialLoginRecived(SFSObject data)
		{
			if (this.OnSocialLoginRecive != null)
			{
				this.OnSocialLoginRecive(data);
				this.OnSocialLoginRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void LeaveCurrentAccountRecived(SFSObject data)
		{
			if (this.OnLeaveCurrentAccountRecive != null)
			{
				this.OnLeaveCurrentAccountRecive(data);
				this.OnLeaveCurrentAccountRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ReassignAccountRecived(SFSObject data)
		{
			if (this.OnReassignAccountRecive != null)
			{
				this.OnReassignAccountRecive(data);
				this.OnReassignAccountRecive = null;
			}
		}

		/// <summary>
		/// One-shot friend list reply.
		/// </summary>
		protected void FriendListRecived(SFSObject data)
		{
			if (this.OnFriendListRecive != null)
			{
				this.OnFriendListRecive(data);
				this.OnFriendListRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SendGiftToFriendsRecived(SFSObject data)
		{
			if (this.OnSendGiftToFriendsRecive != null)
			{
				this.OnSendGiftToFriendsRecive(data);
				this.OnSendGiftToFriendsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GetGiftFromFriendRecived(SFSObject data)
		{
			if (this.OnGetGiftFromFriendRecive != null)
			{
				this.OnGetGiftFromFriendRecive(data);
				this.OnGetGiftFromFriendRecive = null;
			}
		}

		/// <summary>
		/// One-shot confirmation for sending a private message. Received private messages go
		/// through the persistent PrivateMessageRecived instead.
		/// </summary>
		protected void SendPrivateMessagesRecived(SFSObject data)
		{
			if (this.OnSendPrivateMessagesRecive != null)
			{
				this.OnSendPrivateMessagesRecive(data);
				this.OnSendPrivateMessagesRecive = null;
			}
		}

		/// <summary>
		/// Persistent, while the neighbouring ChatHistoryRecived is one-shot. Public history keeps
		/// arriving at the same handler.
		/// </summary>
		protected void PublicChatHistoryRecived(SFSObject data)
		{
			if (this.OnPublicChatHistoryRecive != null)
			{
				this.OnPublicChatHistoryRecive(data);
			}
		}

		/// <summary>
		/// One-shot, unlike PublicChatHistoryRecived just above.
		/// </summary>
		protected void ChatHistoryRecived(SFSObject data)
		{
			if (this.OnChatHistoryRecive != null)
			{
				this.OnChatHistoryRecive(data);
				this.OnChatHistoryRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void VisitChatRecived(SFSObject data)
		{
			if (this.OnVisitChatRecive != null)
			{
				this.OnVisitChatRecive(data);
				this.OnVisitChatRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Invites, invite removals, accepts, declines and removals in this run all
		/// keep their handler, so each incoming friend event is delivered.
		/// </summary>
		protected void FriendInviteRecived(SFSObject data)
		{
			if (this.OnFriendInviteRecive != null)
			{
				this.OnFriendInviteRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		protected void RemoveFriendInviteRecived(SFSObject data)
		{
			if (this.OnRemoveFriendInviteRecive != null)
			{
				this.OnRemoveFriendInviteRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		protected void AcceptFriendRecived(SFSObject data)
		{
			if (this.OnAcceptFriendRecive != null)
			{
				this.OnAcceptFriendRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		protected void DeclineFriendRecived(SFSObject data)
		{
			if (this.OnDeclineFriendRecive != null)
			{
				this.OnDeclineFriendRecive(data);
			}
		}

		/// <summary>
		/// Persistent, the last of the persistent friend group.
		/// </summary>
		protected void RemoveFriendRecived(SFSObject data)
		{
			if (this.OnRemoveFriendRecive != null)
			{
				this.OnRemoveFriendRecive(data);
			}
		}

		/// <summary>
		/// One-shot search reply. A second search needs its callback set again.
		/// </summary>
		protected void FindFriendsRecived(SFSObject data)
		{
			if (this.OnFindFriendsRecive != null)
			{
				this.OnFindFriendsRecive(data);
				this.OnFindFriendsRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Every ship build, upgrade, customize and repair dispatcher below also resets
		/// its field after one call.
		/// </summary>
		protected void BuildShipRecived(SFSObject data)
		{
			if (this.OnBuildShipRecive != null)
			{
				this.OnBuildShipRecive(data);
				this.OnBuildShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void BuildingShipRecived(SFSObject data)
		{
			if (this.OnBuildingShipRecive != null)
			{
				this.OnBuildingShipRecive(data);
				this.OnBuildingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot. A finish reply that arrives after the field was already consumed is dropped.
		/// </summary>
		protected void FinishBuildingShipRecived(SFSObject data)
		{
			if (this.OnFinishBuildingShipRecive != null)
			{
				this.OnFinishBuildingShipRecive(data);
				this.OnFinishBuildingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void UpgradeShipRecived(SFSObject data)
		{
			if (this.OnUpgradeShipRecive != null)
			{
				this.OnUpgradeShipRecive(data);
				this.OnUpgradeShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void UpgradingShipRecived(SFSObject data)
		{
			if (this.OnUpgradingShipRecive != null)
			{
				this.OnUpgradingShipRecive(data);
				this.OnUpgradingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishUpgradingShipRecived(SFSObject data)
		{
			if (this.OnFinishUpgradingShipRecive != null)
			{
				this.OnFinishUpgradingShipRecive(data);
				this.OnFinishUpgradingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void CustomizeShipRecived(SFSObject data)
		{
			if (this.OnCustomizeShipRecive != null)
			{
				this.OnCustomizeShipRecive(data);
				this.OnCustomizeShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairShipRecived(SFSObject data)
		{
			if (this.OnRepairShipRecive != null)
			{
				this.OnRepairShipRecive(data);
				this.OnRepairShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairAllShipsRecived(SFSObject data)
		{
			if (this.OnRepairAllShipsRecive != null)
			{
				this.OnRepairAllShipsRecive(data);
				this.OnRepairAllShipsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairingShipRecived(SFSObject data)
		{
			if (this.OnRepairingShipRecive != null)
			{
				this.OnRepairingShipRecive(data);
				this.OnRepairingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishRepairingShipRecived(SFSObject data)
		{
			if (this.OnFinishRepairingShipRecive != null)
			{
				this.OnFinishRepairingShipRecive(data);
				this.OnFinishRepairingShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Each repair-order step needs its own registration.
		/// </summary>
		protected void RepairShipsInOrderRecived(SFSObject data)
		{
			if (this.OnRepairShipsInOrderRecive != null)
			{
				this.OnRepairShipsInOrderRecive(data);
				this.OnRepairShipsInOrderRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairingShipsInOrderRecived(SFSObject data)
		{
			if (this.OnRepairingShipsInOrderRecive != null)
			{
				this.OnRepairingShipsInOrderRecive(data);
				this.OnRepairingShipsInOrderRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SetShipsRepairOrderRecived(SFSObject data)
		{
			if (this.OnSetShipsRepairOrderRecive != null)
			{
				this.OnSetShipsRepairOrderRecive(data);
				this.OnSetShipsRepairOrderRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishRepairingOrderRecived(SFSObject data)
		{
			if (this.OnFinishRepairingOrderRecive != null)
			{
				this.OnFinishRepairingOrderRecive(data);
				this.OnFinishRepairingOrderRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void PlaceDefenceShipRecived(SFSObject data)
		{
			if (this.OnPlaceDefenceShipRecive != null)
			{
				this.OnPlaceDefenceShipRecive(data);
				this.OnPlaceDefenceShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void CollectAllShipsRecived(SFSObject data)
		{
			if (this.OnCollectAllShipsRecive != null)
			{
				this.OnCollectAllShipsRecive(data);
				this.OnCollectAllShipsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SellShipRecived(SFSObject data)
		{
			if (this.OnSellShipRecive != null)
			{
				this.OnSellShipRecive(data);
				this.OnSellShipRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Structure dispatchers from here follow the same invoke-then-clear order.
		/// </summary>
		protected void SellStructureRecived(SFSObject data)
		{
			if (this.OnSellStructureRecive != null)
			{
				this.OnSellStructureRecive(data);
				this.OnSellStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void PlaceStructureRecived(SFSObject data)
		{
			if (this.OnPlaceStructureRecive != null)
			{
				this.OnPlaceStructureRecive(data);
				this.OnPlaceStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void CollectStructureResourcesRecived(SFSObject data)
		{
			if (this.OnCollectStructureResourcesRecive != null)
			{
				this.OnCollectStructureResourcesRecive(data);
				this.OnCollectStructureResourcesRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void StructuresCollectedResourcesRecived(SFSObject data)
		{
			if (this.OnStructuresCollectedResourcesRecive != null)
			{
				this.OnStructuresCollectedResourcesRecive(data);
				this.OnStructuresCollectedResourcesRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void BuildStructureRecived(SFSObject data)
		{
			if (this.OnBuildStructureRecive != null)
			{
				this.OnBuildStructureRecive(data);
				this.OnBuildStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void UpgradeStructureRecived(SFSObject data)
		{
			if (this.OnUpgradeStructureRecive != null)
			{
				this.OnUpgradeStructureRecive(data);
				this.OnUpgradeStructureRecive = null;
			}
		}

		/// <summary>
		/// Dispatches the plural field OnConstarctionStructuresRecive. The singular one is handled
		/// by the next method, so the two must not be swapped.
		/// </summary>
		protected void ConstarctionStructuresRecivd(SFSObject data)
		{
			if (this.OnConstarctionStructuresRecive != null)
			{
				this.OnConstarctionStructuresRecive(data);
				this.OnConstarctionStructuresRecive = null;
			}
		}

		/// <summary>
		/// One-shot, singular counterpart of the method above.
		/// </summary>
		protected void ConstarctionStructureRecived(SFSObject data)
		{
			if (this.OnConstarctionStructureRecive != null)
			{
				this.OnConstarctionStructureRecive(data);
				this.OnConstarctionStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishConstructionStructureRecived(SFSObject data)
		{
			if (this.OnFinishConstructionStructureRecive != null)
			{
				this.OnFinishConstructionStructureRecive(data);
				this.OnFinishConstructionStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void CancelConstructionStructureRecived(SFSObject data)
		{
			if (this.OnCancelConstructionStructureRecive != null)
			{
				this.OnCancelConstructionStructureRecive(data);
				this.OnCancelConstructionStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairStructureRecived(SFSObject data)
		{
			if (this.OnRepairStructureRecive != null)
			{
				this.OnRepairStructureRecive(data);
				this.OnRepairStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairAllStructuresRecived(SFSObject data)
		{
			if (this.OnRepairAllStructuresRecive != null)
			{
				this.OnRepairAllStructuresRecive(data);
				this.OnRepairAllStructuresRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RepairingStructuresRecived(SFSObject data)
		{
			if (this.OnRepairingStructuresRecive != null)
			{
				this.OnRepairingStructuresRecive(data);
				this.OnRepairingStructuresRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishRepairStructureRecived(SFSObject data)
		{
			if (this.OnFinishRepairStructureRecive != null)
			{
				this.OnFinishRepairStructureRecive(data);
				this.OnFinishRepairStructureRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Inventory, equipment and hero replies below all clear their callback after a
		/// single call.
		/// </summary>
		protected void BuyInventoryItemRecived(SFSObject data)
		{
			if (this.OnBuyInventoryItemRecive != null)
			{
				this.OnBuyInventoryItemRecive(data);
				this.OnBuyInventoryItemRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SellInventoryItemsRecived(SFSObject data)
		{
			if (this.OnSellInventoryItemsRecive != null)
			{
				this.OnSellInventoryItemsRecive(data);
				this.OnSellInventoryItemsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SellEquipementItemRecived(SFSObject data)
		{
			if (this.OnSellEquipementItemRecive != null)
			{
				this.OnSellEquipementItemRecive(data);
				this.OnSellEquipementItemRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void CreateCollectionRecived(SFSObject data)
		{
			if (this.OnCreateCollectionRecive != null)
			{
				this.OnCreateCollectionRecive(data);
				this.OnCreateCollectionRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SelectActiveSkillRecived(SFSObject data)
		{
			if (this.OnSelectActiveSkillRecive != null)
			{
				this.OnSelectActiveSkillRecive(data);
				this.OnSelectActiveSkillRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void EquipItemRecived(SFSObject data)
		{
			if (this.OnEquipItemRecive != null)
			{
				this.OnEquipItemRecive(data);
				this.OnEquipItemRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void UpHeroParamRecived(SFSObject data)
		{
			if (this.OnUpHeroParamRecive != null)
			{
				this.OnUpHeroParamRecive(data);
				this.OnUpHeroParamRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RenameHeroRecived(SFSObject data)
		{
			if (this.OnRenameHeroRecive != null)
			{
				this.OnRenameHeroRecive(data);
				this.OnRenameHeroRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void BuyEquipmentRecived(SFSObject data)
		{
			if (this.OnBuyEquipmentRecive != null)
			{
				this.OnBuyEquipmentRecive(data);
				this.OnBuyEquipmentRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FillResourcesRecived(SFSObject data)
		{
			if (this.OnFillResourcesRecive != null)
			{
				this.OnFillResourcesRecive(data);
				this.OnFillResourcesRecive = null;
			}
		}

		/// <summary>
		/// One-shot shield purchase reply.
		/// </summary>
		protected void BuyShieldRecived(SFSObject data)
		{
			if (this.OnBuyShieldRecive != null)
			{
				this.OnBuyShieldRecive(data);
				this.OnBuyShieldRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ObtainBuyedItemsRecived(SFSObject data)
		{
			if (this.OnObtainBuyedItemsRecive != null)
			{
				this.OnObtainBuyedItemsRecive(data);
				this.OnObtainBuyedItemsRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Ship skill learning uses three separate one-shot fields for the learn,
		/// learning and finish replies.
		/// </summary>
		protected void LearnShipSkillRecived(SFSObject data)
		{
			if (this.OnLearnShipSkillRecive != null)
			{
				this.OnLearnShipSkillRecive(data);
				this.OnLearnShipSkillRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void LearningShipSkillRecived(SFSObject data)
		{
			if (this.OnLearningShipSkillRecive != null)
			{
				this.OnLearningShipSkillRecive(data);
				this.OnLearningShipSkillRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FinishLearnShipSkillRecived(SFSObject data)
		{
			if (this.OnFinishLearnShipSkillRecive != null)
			{
				this.OnFinishLearnShipSkillRecive(data);
				this.OnFinishLearnShipSkillRecive = null;
			}
		}

		/// <summary>
		/// Public battle dispatchers start here. Start, multiplayer start, cancel, begin, skip
		/// tutorial and replay are one-shot. The rest leave their handler set for the whole battle.
		/// </summary>
		public void StartBattleRecived(SFSObject data)
		{
			if (this.OnStartBattleRecive != null)
			{
				this.OnStartBattleRecive(data);
				this.OnStartBattleRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		public void StartMultiplayerBattleRecived(SFSObject data)
		{
			if (this.OnStartMultiplayerBattleRecive != null)
			{
				this.OnStartMultiplayerBattleRecive(data);
				this.OnStartMultiplayerBattleRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		public void CancelBattleRecived(SFSObject data)
		{
			if (OnCancelBattleRecive != null)
			{
				this.OnCancelBattleRecive(data);
				this.OnCancelBattleRecive = null;
			}
		}

		/// <summary>
		/// Persistent. The enter-battle handler is not cleared, so repeated enter replies all reach
		/// it.
		/// </summary>
		public void EnterToBattleRecived(SFSObject data)
		{
			if (this.OnEnterToBattleRecive != null)
			{
				this.OnEnterToBattleRecive(data);
			}
		}

		/// <summary>
		/// One-shot, between persistent enter and leave dispatchers.
		/// </summary>
		public void BeginBattleRecived(SFSObject data)
		{
			if (this.OnBeginBattleRecive != null)
			{
				this.OnBeginBattleRecive(data);
				this.OnBeginBattleRecive = null;
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		public void LeaveBattleRecived(SFSObject data)
		{
			if (this.OnLeaveBattleRecive != null)
			{
				this.OnLeaveBattleRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		public void ExitFromBattleRecived(SFSObject data)
		{
			if (this.OnExitFromBattleRecive != null)
			{
				this.OnExitFromBattleRecive(data);
			}
		}

		/// <summary>
		/// Persistent. Each attack reply during a battle goes to the same handler, so the owner
		/// must null it when the battle ends or it keeps firing.
		/// </summary>
		public void AttackRecived(SFSObject data)
		{
			if (this.OnAttackRecive != null)
			{
				this.OnAttackRecive(data);
			}
		}

		/// <summary>
		/// Persistent move dispatch.
		/// </summary>
		public void MoveRecived(SFSObject data)
		{
			if (this.OnMoveRecive != null)
			{
				this.OnMoveRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		public void UseSkillRecived(SFSObject data)
		{
			if (this.OnUseSkillRecive != null)
			{
				this.OnUseSkillRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		public void UseBonusRecived(SFSObject data)
		{
			if (this.OnUseBonusRecive != null)
			{
				this.OnUseBonusRecive(data);
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		public void TimeUpRecived(SFSObject data)
		{
			if (this.OnTimeUpRecive != null)
			{
				this.OnTimeUpRecive(data);
			}
		}

		/// <summary>
		/// Persistent. Every round start reaches the handler.
		/// </summary>
		public void StartNextRoundRecived(SFSObject data)
		{
			if (this.OnStartNextRoundRecive != null)
			{
				this.OnStartNextRoundRecive(data);
			}
		}

		/// <summary>
		/// Persistent, so a finish handler left set also receives the finish reply of any later
		/// battle.
		/// </summary>
		public void FinishBattleRecived(SFSObject data)
		{
			if (this.OnFinishBattleRecive != null)
			{
				this.OnFinishBattleRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		public void SkipTutorialRecived(SFSObject data)
		{
			if (this.OnSkipTutorialRecive != null)
			{
				this.OnSkipTutorialRecive(data);
				this.OnSkipTutorialRecive = null;
			}
		}

		/// <summary>
		/// Persistent. The method name begins with On like the fields, but it dispatches the field
		/// OnBattleMessageRecive.
		/// </summary>
		public void OnBattleMessageRecived(SFSObject data)
		{
			if (this.OnBattleMessageRecive != null)
			{
				this.OnBattleMessageRecive(data);
			}
		}

		/// <summary>
		/// One-shot replay reply. The method likewise uses an On prefix.
		/// </summary>
		public void OnBattleReplayRecived(SFSObject data)
		{
			if (this.OnBattleReplayRecive != null)
			{
				this.OnBattleReplayRecive(data);
				this.OnBattleReplayRecive = null;
			}
		}


		/// <summary>
		/// One-shot. Guild request replies clear their handler, while guild notifications further
		/// down stay registered.
		/// </summary>
		protected void CreateGuildRecived(SFSObject data)
		{
			if (this.OnCreateGuildRecive != null)
			{
				this.OnCreateGuildRecive(data);
				this.OnCreateGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SetGuildRecived(SFSObject data)
		{
			if (this.OnSetGuildRecive != null)
			{
				this.OnSetGuildRecive(data);
				this.OnSetGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RenameGuildRecived(SFSObject data)
		{
			if (this.OnRenameGuildRecive != null)
			{
				this.OnRenameGuildRecive(data);
				this.OnRenameGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot reply to sending an invite.
		/// </summary>
		protected void InviteToGuildRecived(SFSObject data)
		{
			if (this.OnInviteToGuildRecive != null)
			{
				this.OnInviteToGuildRecive(data);
				this.OnInviteToGuildRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Incoming guild invite requests keep reaching the same handler.
		/// </summary>
		protected void InviteToGuildRequestRecived(SFSObject data)
		{
			if (this.OnInviteToGuildRequestRecive != null)
			{
				this.OnInviteToGuildRequestRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void JoinToGuildRecived(SFSObject data)
		{
			if (this.OnJoinToGuildRecive != null)
			{
				this.OnJoinToGuildRecive(data);
				this.OnJoinToGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void JoinedToGuildRecived(SFSObject data)
		{
			if (this.OnJoinedToGuildRecive != null)
			{
				this.OnJoinedToGuildRecive(data);
				this.OnJoinedToGuildRecive = null;
			}
		}

		/// <summary>
		/// Persistent, like the invite-request dispatcher.
		/// </summary>
		protected void JoinToGuildRequestRecived(SFSObject data)
		{
			if (this.OnJoinToGuildRequestRecive != null)
			{
				this.OnJoinToGuildRequestRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void LeaveGuildRecived(SFSObject data)
		{
			if (this.OnLeaveGuildRecive != null)
			{
				this.OnLeaveGuildRecive(data);
				this.OnLeaveGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot reply to dismissing someone.
		/// </summary>
		protected void DismissFromGuildRecived(SFSObject data)
		{
			if (this.OnDismissFromGuildRecive != null)
			{
				this.OnDismissFromGuildRecive(data);
				this.OnDismissFromGuildRecive = null;
			}
		}

		/// <summary>
		/// Persistent, unlike DismissFromGuildRecived. Every dismissal notice reaches the handler.
		/// </summary>
		protected void DismissedFromGuildRecived(SFSObject data)
		{
			if (this.OnDismissedFromGuildRecive != null)
			{
				this.OnDismissedFromGuildRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SetGuildRoleRecived(SFSObject data)
		{
			if (this.OnSetGuildRoleRecive != null)
			{
				this.OnSetGuildRoleRecive(data);
				this.OnSetGuildRoleRecive = null;
			}
		}

		/// <summary>
		/// Persistent counterpart of SetGuildRoleRecived.
		/// </summary>
		protected void GuildRoleSettedRecived(SFSObject data)
		{
			if (this.OnGuildRoleSettedRecive != null)
			{
				this.OnGuildRoleSettedRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GuildInviteRequestsRecived(SFSObject data)
		{
			if (this.OnGuildInviteRequestsRecive != null)
			{
				this.OnGuildInviteRequestsRecive(data);
				this.OnGuildInviteRequestsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GuildJoinRequestsRecived(SFSObject data)
		{
			if (this.OnGuildJoinRequestsRecive != null)
			{
				this.OnGuildJoinRequestsRecive(data);
				this.OnGuildJoinRequestsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void DeclineInviteToGuildRecived(SFSObject data)
		{
			if (this.OnDeclineInviteToGuildRecive != null)
			{
				this.OnDeclineInviteToGuildRecive(data);
				this.OnDeclineInviteToGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void DeclineJoinToGuildRecived(SFSObject data)
		{
			if (this.OnDeclineJoinToGuildRecive != null)
			{
				this.OnDeclineJoinToGuildRecive(data);
				this.OnDeclineJoinToGuildRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GuildMembersRecived(SFSObject data)
		{
			if (this.OnGuildMembersRecive != null)
			{
				this.OnGuildMembersRecive(data);
				this.OnGuildMembersRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void FindGuildByNameRecived(SFSObject data)
		{
			if (this.OnFindGuildByNameRecive != null)
			{
				this.OnFindGuildByNameRecive(data);
				this.OnFindGuildByNameRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RecomendedGuildsRecived(SFSObject data)
		{
			if (this.OnRecomendedGuildsRecive != null)
			{
				this.OnRecomendedGuildsRecive(data);
				this.OnRecomendedGuildsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void TopGuildsRecived(SFSObject data)
		{
			if (this.OnTopGuildsRecive != null)
			{
				this.OnTopGuildsRecive(data);
				this.OnTopGuildsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void TopTournamentGuildsRecived(SFSObject data)
		{
			if (this.OnTopTournamentGuildsRecive != null)
			{
				this.OnTopTournamentGuildsRecive(data);
				this.OnTopTournamentGuildsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GiveGuildShipRecived(SFSObject data)
		{
			if (this.OnGiveGuildShipRecive != null)
			{
				this.OnGiveGuildShipRecive(data);
				this.OnGiveGuildShipRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Guild ship notices do not clear their handler.
		/// </summary>
		protected void GuildShipRecived(SFSObject data)
		{
			if (this.OnGuildShipRecive != null)
			{
				this.OnGuildShipRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RegainGuildShipRecived(SFSObject data)
		{
			if (this.OnRegainGuildShipRecive != null)
			{
				this.OnRegainGuildShipRecive(data);
				this.OnRegainGuildShipRecive = null;
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		protected void GivenShipReturnedRecived(SFSObject data)
		{
			if (this.OnGivenShipReturnedRecive != null)
			{
				this.OnGivenShipReturnedRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ReturnGuildShipRecived(SFSObject data)
		{
			if (this.OnReturnGuildShipRecive != null)
			{
				this.OnReturnGuildShipRecive(data);
				this.OnReturnGuildShipRecive = null;
			}
		}

		/// <summary>
		/// Persistent.
		/// </summary>
		protected void TakenShipReturnedRecived(SFSObject data)
		{
			if (this.OnTakenShipReturnedRecive != null)
			{
				this.OnTakenShipReturnedRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void SendItemToGuildMemberRecived(SFSObject data)
		{
			if (this.OnSendItemToGuildMemberRecive != null)
			{
				this.OnSendItemToGuildMemberRecive(data);
				this.OnSendItemToGuildMemberRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Each item received from a guild member reaches the handler.
		/// </summary>
		protected void ObtainItemFromGuildMemberRecived(SFSObject data)
		{
			if (this.OnObtainItemFromGuildMemberRecive != null)
			{
				this.OnObtainItemFromGuildMemberRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void RemoveObtainItemMessageRecived(SFSObject data)
		{
			if (this.OnRemoveObtainItemMessageRecive != null)
			{
				this.OnRemoveObtainItemMessageRecive(data);
				this.OnRemoveObtainItemMessageRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void MakeBonusContributionRecived(SFSObject data)
		{
			if (this.OnMakeBonusContributionRecive != null)
			{
				this.OnMakeBonusContributionRecive(data);
				this.OnMakeBonusContributionRecive = null;
			}
		}

		/// <summary>
		/// Persistent, unlike MakeBonusContributionRecived above.
		/// </summary>
		protected void UpdateBonusContributionRecived(SFSObject data)
		{
			if (this.OnUpdateBonusContributionRecive != null)
			{
				this.OnUpdateBonusContributionRecive(data);
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GuildBonusesRecived(SFSObject data)
		{
			if (this.OnGuildBonusesRecive != null)
			{
				this.OnGuildBonusesRecive(data);
				this.OnGuildBonusesRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GuildBonusContributionsRecived(SFSObject data)
		{
			if (this.OnGuildBonusContributionsRecive != null)
			{
				this.OnGuildBonusContributionsRecive(data);
				this.OnGuildBonusContributionsRecive = null;
			}
		}

		/// <summary>
		/// One-shot shield timer reply. Asking again needs a new callback.
		/// </summary>
		protected void ShieldLeftSecondsRecived(SFSObject data)
		{
			if (this.OnShieldLeftSecondsRecive != null)
			{
				this.OnShieldLeftSecondsRecive(data);
				this.OnShieldLeftSecondsRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ShieldCancelRecived(SFSObject data)
		{
			if (this.OnShieldCancelRecive != null)
			{
				this.OnShieldCancelRecive(data);
				this.OnShieldCancelRecive = null;
			}
		}

		/// <summary>
		/// One-shot. Reward and tournament dispatchers below follow the same pattern, except
		/// StartTournamentRecived and QuestsProgressRecived.
		/// </summary>
		protected void GetAchivementRewardRecived(SFSObject data)
		{
			if (this.OnGetAchivementRewardRecive != null)
			{
				this.OnGetAchivementRewardRecive(data);
				this.OnGetAchivementRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void UpAchivementValueRecived(SFSObject data)
		{
			if (this.OnUpAchivementValueRecive != null)
			{
				this.OnUpAchivementValueRecive(data);
				this.OnUpAchivementValueRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GetMonthlyLoginRewardRecived(SFSObject data)
		{
			if (this.OnGetMonthlyLoginRewardRecive != null)
			{
				this.OnGetMonthlyLoginRewardRecive(data);
				this.OnGetMonthlyLoginRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GetTimeLoginRewardRecived(SFSObject data)
		{
			if (this.OnGetTimeLoginRewardRecive != null)
			{
				this.OnGetTimeLoginRewardRecive(data);
				this.OnGetTimeLoginRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void GetTournamentsRewardRecived(SFSObject data)
		{
			if (this.OnGetTournamentsRewardRecive != null)
			{
				this.OnGetTournamentsRewardRecive(data);
				this.OnGetTournamentsRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot.
		/// </summary>
		protected void ObtainTournamentsRewardRecived(SFSObject data)
		{
			if (this.OnObtainTournamentsRewardRecive != null)
			{
				this.OnObtainTournamentsRewardRecive(data);
				this.OnObtainTournamentsRewardRecive = null;
			}
		}

		/// <summary>
		/// Persistent. Every tournament start reaches the handler.
		/// </summary>
		protected void StartTournamentRecived(SFSObject data)
		{
			if (this.OnStartTournamentRecive != null)
			{
				this.OnStartTournamentRecive(data);
			}
		}

		/// <summary>
		/// Persistent. Progress updates keep arriving at the same handler.
		/// </summary>
		protected void QuestsProgressRecived(SFSObject data)
		{
			if (this.OnQuestsProgressRecive != null)
			{
				this.OnQuestsProgressRecive(data);
			}
		}

		/// <summary>
		/// One-shot, unlike the progress dispatcher just above.
		/// </summary>
		protected void ObtainQuestRewardRecived(SFSObject data)
		{
			if (this.OnObtainQuestRewardRecive != null)
			{
				this.OnObtainQuestRewardRecive(data);
				this.OnObtainQuestRewardRecive = null;
			}
		}

		/// <summary>
		/// One-shot. The last dispatcher, with the same invoke-then-clear order as
		/// ServerTimeRecived.
		/// </summary>
		protected void NewsRecived(SFSObject data)
		{
			if (this.OnNewsRecive != null)
			{
				this.OnNewsRecive(data);
				this.OnNewsRecive = null;
			}
		}

		#endregion
	}
}
