/// <summary>
/// Wraps the Types enum, which names each request kind in one flat list. No member has an explicit
/// value, so each value depends on its position: ServerTime is 0 and every later member is one
/// higher. Blank lines and the section comments only group the names for reading and do not change
/// any number. Inserting, removing or reordering a member renumbers every member after it. That
/// matters anywhere these values are turned into integers, stored or compared by number.
/// </summary>
public class Request
{
    public enum Types
    {
    	/// <summary>
    	/// The first member, so its underlying value is 0.
    	/// </summary>
    	ServerTime,
    	/// <summary>
    	/// The underlying value is 1, one past ServerTime.
    	/// </summary>
    	KeepAlive,
        FullPlayerData,
    	ConvertResToCrystal,
    	SetConfirmGDPR,
        ShowPlayerIsland,

        /// <summary>
        /// Numbering carries straight on across the blank line, so WatchVideoReward is 6.
        /// </summary>
        WatchVideoReward,
        RegisterNotificationsID,
        ClearWasAttack,
        ObtainTrialPayReward,
        SetViewedDefenceReports,
        GetMysteryBoxReward,
        RegisterPlayerID,

        /// <summary>
        /// TopPlayers is 13, continuing the run from RegisterPlayerID at 12.
        /// </summary>
        TopPlayers,
        PlayerLeague,
        TopPvPTournament,
        BanPlayerChat,

        AssessmentPlayer,

        SocialLogin,
        LeaveCurrentAccount,
        ReassignAccount,

        // Social
        FriendList,
        /// <summary>
        /// FriendList, just above, is 21, so SendGiftToFriends is 22.
        /// </summary>
        SendGiftToFriends,
        GetGiftFromFriend,
        SendPrivateMessages,
        PublicChatHistory,
        ChatHistory,
        VisitChat,

        FriendInvite,
        RemoveFriendInvite,
        AcceptFriend,
        DeclineFriend,
        RemoveFriend,
        FindFriends,

        // Ship Building
        BuildShip,
        /// <summary>
        /// BuildShip, just above, is 34, which makes BuildingShip 35.
        /// </summary>
        BuildingShip,
        FinishBuildingShip,

        // Ship Upgrading
        UpgradeShip,
        UpgradingShip,
        FinishUpgradingShip,

        // Ship Customizing
        CustomizeShip,

        // Ship Repairing
        RepairShip,
        RepairAllShips,
        RepairingShip,
        FinishRepairingShip,

        /// <summary>
        /// The repair-order group starts at 45. It runs straight on from FinishRepairingShip at 44.
        /// </summary>
        RepairShipsInOrder,
        RepairingShipsInOrder,
        SetShipsRepairOrder,
        FinishRepairingOrder,

        // Defence
        PlaceDefenceShip,
        
        // Island State
        CollectAllShips,
        SellShip,
        SellStructure,
        PlaceStructure,

        // Collect
        CollectStructureResources,
        StructuresCollectedResources,

        // Structure Building
        BuildStructure,

        // Structure Upgrading
        UpgradeStructure,
        /// <summary>
        /// The names ConstarctionStructures and ConstarctionStructure are spelled this way. Any
        /// code that matches these names as text must use the same spelling.
        /// </summary>
        ConstarctionStructures,

        ConstarctionStructure,
        FinishConstructionStructure,
        CancelConstructionStructure,

        // Repair
        RepairStructure,
        RepairAllStructures,
        RepairingStructures,
        FinishRepairStructure,

        // Inventory
        BuyInventoryItem,
        SellInventoryItems,
        SellEquipementItem,

        // Collection
        CreateCollection,

        // Active skill
        SelectActiveSkill,

        // Hero Equipments
        EquipItem,
        UpHeroParam,
        RenameHero,
        BuyEquipment,

        // Resources
        FillResources,
        BuyShield,

        ObtainBuyedItems,

        // Skill Learning
        LearnShipSkill,
        LearningShipSkill,
        FinishLearnShipSkill,

        // Battle
        StartBattle,
        /// <summary>
        /// StartBattle, just above, is 81, so CancelBattle is 82.
        /// </summary>
        CancelBattle,

        EnterToBattle,

        BeginBattle,
        ExitFromBattle,
        LeaveBattle,

        Attack,
        Move,
        StartNextRound,
        UseActiveSkill,

        UseBonus,

        /// <summary>
        /// FinishBattle is 92, and the run of ten members down to BattleReplay ends at 101.
        /// </summary>
        FinishBattle,
        SkipTutorial,
        TimeUp,
        TimeUpParams,
        BeginTutorialBattle,
        BeginSingleBattle,
        BeginBonusBattle,
        BeginBossBattle,
        BeginPVPBattle,
        BattleReplay,

        // Guilds
        CreateGuild,
        /// <summary>
        /// CreateGuild, just above, is 102, so SetGuild is 103.
        /// </summary>
        SetGuild,
        RenameGuild,
        InviteToGuild,
        JoinToGuild,
        LeaveGuild,
        DismissFromGuild,
        SetGuildRole,

        GuildInviteRequests,
        GuildJoinRequests,
        DeclineInviteToGuild,
        DeclineJoinToGuild,

        GuildMembers,
        FindGuildByName,

        RecomendedGuilds,
        TopGuilds,
        TopTournamentGuilds,

        GiveGuildShip,
        RegainGuildShip,
        ReturnGuildShip,

        SendItemToGuildMember,
        RemoveObtainItemMessage,

        MakeBonusContribution,
        GuildBonuses,
        GuildBonusContributions,

        ShieldLeftSeconds,
        ShieldCancel,

        GetAchivementReward,
        UpAchivementValue,

        GetMonthlyLoginReward,
        GetTimeLoginReward,

        GetTournamentsReward,
        ObtainTournamentsReward,

        GetQuestProgress,
        ObtainQuestReward,

        /// <summary>
        /// The last member, with value 137, so the enum has 138 members. A new member added after
        /// it takes 138 without shifting any existing value.
        /// </summary>
        News
    }
}
