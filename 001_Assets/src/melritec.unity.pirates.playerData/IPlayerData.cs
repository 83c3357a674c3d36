/*
 * Declares achievement, unit-status and inbox enums alongside the player data interface. Most of
 * the interface's members start a request, covering sessions, chat, friends, ships, structures,
 * inventory, battles, guilds, rewards and quests. Every Request and Send member returns void, so
 * the call itself yields no result. Player, ship and structure identifiers are ints, while guild,
 * battle and message identifiers are longs.
 */
using System.Collections.Generic;
using melritec.unity.pirates.map;

namespace melritec.unity.pirates.playerData
{
	/// <summary>
	/// The enum has an explicit int base, and its values run from 0 (Progressive) to 19
	/// (Researcher); RequestGetAchivementReward and RequestUpAchivementValue take these values.
	/// </summary>
	public enum AchivementTypes : int
	{
		Progressive,
		Entrepreneur,
		Manufacturer,
		Flagship,
		Developer,
		Careerist,
		StormSeas,
		Defenser,
		Braveheart,
		Conquer,
		SuccessfulPirate,
		RumManufacturer,
		Decorator,
		Invader,
		LordOfTheSeas,
		Optimist,
		Inventor,
		Collector,
		Getter,
		Researcher
	}

	/// <summary>
	/// Available is 0, so a default UnitStatus reads as Available; the rest run from 1 (Blocked) to
	/// 6 (OrderRepair).
	/// </summary>
	public enum UnitStatus
	{
		Available = 0,
		Blocked,
		Build,
		Upgrade,
		Repair,
		Guild,
		OrderRepair
	}

	/// <summary>
	/// Gift is 0 and Message is 3, so a default InboxTypes value is Gift.
	/// </summary>
	public enum InboxTypes
	{
		Gift = 0,
		MessageWithOK,
		MessageWithOKAndCancel,
		Message
	}

	public interface IPlayerData
	{
		/// <summary>
		/// Takes a PlayerData; IPlayerDataController declares the same method.
		/// </summary>
		void SetPlayer(PlayerData player);
		ResponseReciver GetResponseReciver();

		bool IsConnected();

		bool IsModerator();

		void Disconnect();

		void RequestServerTime();
		void RequestKeepAlive();

		void RequestFullPlayerData();
		/// <summary>
		/// The resource type and the int value go together into a single conversion request.
		/// </summary>
		void RequestConvertResToCrystal(ResourceTypes resType, int value);
		void RequestSetConfirmGDPR();
		void SendMessage(string message);
		void SendGuildMessage(string message);
		void RequestShowPlayerIsland(int player_id);
        void RequestWatchVideoReward();

        /// <summary>
        /// Takes two strings, the notification id first and the language second.
        /// </summary>
        void RequestRegisterNotificationsID(string id, string language);

		void RequestClearWasAttack();
		void RequestSetViewedDefenceReports();
		void RequestGetMysteryBoxReward();

		void RequestRegisterPlayerID(string playerID);

		void RequestTopPlayers();
		void RequestPlayerLeague();
		void RequestTopPvPTournament();

		/// <summary>
		/// Takes the target's int id and a duration as whole minutes.
		/// </summary>
		void RequestBanPlayerChat(int targetID, int minutes);
		void RequestAssessmentPlayer(int targetID, int typeID);

		/// <summary>
		/// The social id and its type are both passed as strings.
		/// </summary>
		void RequestSocialLogin(string socialID, string type);
		void RequestLeaveCurrentAccount(string existID);
		void RequestReassignAccount(string existID);

		/// <summary>
		/// Friend ids are strings here, unlike the int target_id taken by the invite and removal
		/// calls below.
		/// </summary>
		void RequestFriendList(string[] friendsIDs);
		/// <summary>
		/// The gift type, player id and request id are strings; friendIDs lists every recipient.
		/// </summary>
		void RequestSendGiftToFriends(string giftType, string playerID, string[] friendIDs, string requestID);
		void RequestGetGiftFromFriend(string playerID, string friendID, string requestID);

		/// <summary>
		/// Takes several int recipient ids with a single message string.
		/// </summary>
		void RequestSendPrivateMessages(int[] recipientIDs, string message);
		void RequestPublicChatHistory(string roomName);
		void RequestChatHistory();
		void RequestVisitChat(int senderID);

		void RequestFriendInvite(int target_id);
		void RequestRemoveFriendInvite(int target_id);
		void RequestAcceptFriend(int target_id);
		void RequestDeclineFriend(int target_id);
		void RequestRemoveFriend(int target_id);
		void RequestFindFriends(string name);

		/// <summary>
		/// The ship type is passed as a string, and the currency as a ResourceTypes value.
		/// </summary>
		void RequestBuildShip(string shipTypeStr, string shipName, ResourceTypes currency);
		void RequestBuildingShip();
		void RequestFinishBuildingShip(int shipId);

		void RequestUpgradeShip(int shipId, string upgradeTypeStr, ResourceTypes currency);
		void RequestUpgradingShip();
		void RequestFinishUpgradingShip(int shipId);

		/// <summary>
		/// Takes one ship id and an array of item ids, paid for in the given currency.
		/// </summary>
		void RequestCustomizeShip(int shipId, int[] itemIDs, ResourceTypes currency);

		void RequestRepairShip(int shipId, ResourceTypes currency);
		/// <summary>
		/// Its only filter is the single bool onlyDefenceShips.
		/// </summary>
		void RequestRepairAllShips(bool onlyDefenceShips);
		void RequestRepairingShip();
		void RequestFinishRepairingShip(int shipId);

		/// <summary>
		/// The order calls take arrays of ship ids; RequestSetShipsRepairOrder passes its ids
		/// without a currency.
		/// </summary>
		void RequestRepairShipsInOrder(int[] shipIDs, ResourceTypes currency);
		void RequestRepairingShipsInOrder();
		void RequestSetShipsRepairOrder(int[] shipIDs);
		void RequestFinishRepairingOrder();

		/// <summary>
		/// Places a ship at a map Point, the same position type that structure placement uses.
		/// </summary>
		void RequestPlaceDefenceShip(int shipId, Point mapPoint);

		void RequestCollectAllShips();
		void RequestSellShip(int shipId);


		void RequestSellStructure(int structureId);
		void RequestPlaceStructure(int structureId, Point mapPoint);
		void RequestCollectStructureResources(int structureId);
		void RequestStructuresCollectedResources();
		/// <summary>
		/// Building takes a StructureTypes value, a map point and a currency, while upgrading acts
		/// on an existing structure id.
		/// </summary>
		void RequestBuildStructure(StructureTypes structureType, Point mapPoint, ResourceTypes currency);
		void RequestUpgradeStructure(int structureId, ResourceTypes currency);

		/// <summary>
		/// The plural form takes no arguments, and the singular form takes one building id.
		/// </summary>
		void RequestConstarctionStructures();
		void RequestConstarctionStructure(int buidingId);
		void RequestFinishConstructionStructure(int buildingId);
		void RequestCancelConstructionStructure(int buildingId);

		void RequestRepairStructure(int structureId, ResourceTypes currency);
		/// <summary>
		/// The repair-all call is scoped by a StructureTypes value and paid for in the given
		/// currency.
		/// </summary>
		void RequestRepairAllStructures(StructureTypes structureTypes, ResourceTypes currency);
		void RequestRepairingStructures();
		void RequestFinishRepairStructure(int structureId);

		void RequestBuyInventoryItem(InventoryItemType itemType);
		/// <summary>
		/// Selling takes an item type and a count, while the other inventory calls take only the
		/// type.
		/// </summary>
		void RequestSellInventoryItems(InventoryItemType itemType, int count);
		void RequestSellEquipementItem(InventoryItemType itemType);

		void RequestCreateCollection(int collectionId);

		void RequestSelectActiveSkill(int cellIndex, string skillTypeStr);

		void RequestEquipItem(InventoryItemType itemType);

		/// <summary>
		/// Hero parameters and shield types are nested CharacterData types.
		/// </summary>
		void RequestUpHeroParam(CharacterData.HeroParams paramType);
		void RequestRenameHero(string heroName, int avatarID);
		void RequestBuyEquipment(InventoryItemType itemType, ResourceTypes currency);

		void RequestFillResources(ResourceTypes resourceType);

		void RequestBuyShield(CharacterData.ShieldTypes shieldType);

		void RequestObtainBuyedItems();

		void RequestLearnShipSkill(string shipTypeStr, ResourceTypes currency);
		void RequestLearningShipSkill();
		void RequestFinishLearnShipSkill();

		void RequestStartTutorialBattle();
		void RequestStartTutorialBattle2();

		/// <summary>
		/// Most start calls take a currency; bonus battles add a region string and a mission
		/// number, revenge takes an enemy id, and the AI multiplayer start takes nothing.
		/// </summary>
		void RequestStartSingleBattle(ResourceTypes currency);
		void RequestStartBonusBattle(ResourceTypes currency, string regionType, int missionNum);
        void RequestStartBossBattle(ResourceTypes currency);
        void RequestStartPvPBattle(ResourceTypes currency);
        void RequestStartNextPvPBattle(ResourceTypes currency);
        void RequestStartPVPRevange(int enemyId);
		void RequestStartMultiplayerBattle(ResourceTypes currency);
		void RequestStartMultiplayerBattleAI();

		void RequestStartPvPTournamentBattle();

		void RequestCancelFindBattle();

		/// <summary>
		/// Private battles are keyed by a long battleID together with an int array of player ids;
		/// cancelling needs no currency.
		/// </summary>
		void RequestCreatePrivateMultiplayerBattle(ResourceTypes currency, long battleID, int[] playerIDs);
		void RequestStartPrivateMultiplayerBattle(ResourceTypes currency,long battleID, int[] playerIDs);
		void RequestCancelPrivateMultiplayerBattle(long battleID, int[] playerIDs);

		void RequestBattleReplay(int reportID);

		/// <summary>
		/// Maps int keys to Point positions, so the dictionary holds at most one position per key.
		/// </summary>
		void RequestEnterToBattle(Dictionary<int, Point> objectPositions);
		void RequestBeginBattle();
		void RequestExitFromBattle();
		void RequestLeaveBattle();

		/// <summary>
		/// Several attacker ids act against one target id.
		/// </summary>
		void RequestAttack(int[] attackerIDs, int targetID);
		void RequestMove(int shipID, Point pt);
		/// <summary>
		/// Skill and bonus types are passed as strings, like the ship and upgrade types above.
		/// </summary>
		void RequestUseSkill(int playerID, string skillType, int targetID);
		void RequestUseBonus(string bonusType, int targetID);

		void RequestStartNextRound();
		void RequestFinishBattle();
		void RequestSkipTutorial();
		void RequestTimeUp();

		/// <summary>
		/// Create and set share the guild type, description, level requirement, icon, background
		/// and foreground ids and currency; only create takes a name, which RequestRenameGuild
		/// changes separately.
		/// </summary>
		void RequestCreateGuild(string guildType, string guildName, string guildDescription, int levelRequired,
			int iconID, int iconBGid, int iconFGid, ResourceTypes currency);
		void RequestSetGuild(string guildType, string guildDescription, int levelRequired,
			int iconID, int iconBGid, int iconFGid, ResourceTypes currency);
		void RequestRenameGuild(string name);

		void RequestInviteToGuild(int accountId);
		void RequestJoinToGuild(long guildId);

		void RequestLeaveGuild();
		void RequestDismissFromGuild(int accountId);
		/// <summary>
		/// The role is passed as a string for the given account.
		/// </summary>
		void RequestSetGuildRole(int accountId, string role);

		void RequestGuildInviteRequests();
		void RequestGuildJoinRequests();

		void RequestDeclineInviteToGuild(long guildID);
		void RequestDeclineJoinToGuild(int playerId);

		void RequestGuildMembers(long guildID);

		void RequestFindGuildByName(string name);
		void RequestRecomendedGuilds();
		void RequestTopGuilds();
		void RequestTopTournamentGuilds();

		/// <summary>
		/// The guild ship calls identify ships by int id, and giving one also needs the player's
		/// id.
		/// </summary>
		void RequestGiveGuildShip(int playerId, int shipId);
		void RequestRegainGuildShip(int shipId);
		void RequestReturnGuildShip(int shipId);

		void RequestSendItemToGuildMember(int playerId, string itemType);
		/// <summary>
		/// Message ids are longs, unlike the int ids used elsewhere.
		/// </summary>
		void RequestRemoveObtainItemMessage(long messageID);

		void RequestMakeBonusContribution(int bonusID, ResourceTypes currency);
		void RequestGuildBonuses();
		void RequestGuildBonusContributions();

		void RequestShieldLeftSeconds();
		void RequestShieldCancel();

		void RequestGetAchivementReward(AchivementTypes achivementType);
		void RequestUpAchivementValue(AchivementTypes achivementType, int value);
		void RequestGetMonthlyLoginReward();
		void RequestGetTimeLoginReward();

		void RequestGetTournamentsReward();
		void RequestObtainTournamentsReward();

		void RequestQuestsProgress();
		void RequestObtainQuestReward(int questID);

		/// <summary>
		/// Takes the localization as a single string.
		/// </summary>
		void RequestNews(string localization);
	}
}
