/*
 * Extends the chat message for guild chat, where one class carries several message kinds and the
 * constructor that runs picks the kind. The reinforcement, service, ask-item and guild-bonus
 * constructors each set only their own flag; the plain-text constructor sets none. Readers must
 * check these flags to know which extra fields were filled. Every constructor passes 0 as the
 * recipient account.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island
{
	/// <summary>
	/// Class stores all data about message for Island chat window
	/// </summary>
	public class DeserializedChatMessageGuild : DeserializedChatMessage
	{
		public int PlayerState;
		/// <summary>
		/// Stays 1 unless the reinforcement constructor supplies a level.
		/// </summary>
		public int ShipyardLevel = 1;
		
		public bool IsReinforcementMessage;
		
		public bool IsServiceMessage;
		
		public bool IsAskItemMessage;

        /// <summary>
        /// -1 means no send time; only the plain-text constructor sets it.
        /// </summary>
        public long SendTime = -1;
        /// <summary>
        /// InventoryItemType.Max marks that no item was asked for; only the ask-item constructor
        /// replaces it.
        /// </summary>
        public InventoryItemType ItemType = InventoryItemType.Max;
        
        public bool IsGuildBonusMessage;
        
        public int CurState;
        public GuildBonusesData.GuildBonusTypes GuildBonusType;
        
		public int[] UnitMaxLevels;

		public DeserializedChatMessageGuild (string message, string senderName, int senderTrophyCount,  int senderCharacterLevel, int playerAccountID,  
			 bool selfMessage, int playerState, long sendTime) :base(message, senderName, senderTrophyCount, 
		                                                                                               senderCharacterLevel, playerAccountID, 0, selfMessage)
		{
			PlayerState = playerState;
			SendTime = sendTime;
		}

        public DeserializedChatMessageGuild (string message, string senderName, int senderTrophyCount,  int senderCharacterLevel, int playerAccountID,  
			 bool selfMessage, int playerState, int shipyardLevel, int[] unitMaxLevels) :base(message, senderName, senderTrophyCount, 
		                                                                                               senderCharacterLevel, playerAccountID, 0, selfMessage)
		{
			PlayerState = playerState;
			IsReinforcementMessage = true;
			ShipyardLevel = shipyardLevel;
			UnitMaxLevels = unitMaxLevels;
		}

		/// <summary>
		/// A service message carries only text: empty sender, zero trophies, level and account, and
		/// not marked as the player's own.
		/// </summary>
		public DeserializedChatMessageGuild (string message) : base(message, string.Empty, 0,0, 0, 0, false)
		{
			IsServiceMessage = true;
		}
		
		public DeserializedChatMessageGuild (string senderName, int senderCharacterLevel, int playerAccountID,  
			bool selfMessage, int playerState, InventoryItemType itemType) :base(string.Empty, senderName, 0, 
			                                                                                      senderCharacterLevel, playerAccountID, 0, selfMessage)
		{
			PlayerState = playerState;
			IsAskItemMessage = true;
			ItemType = itemType;
		}
		
		/// <summary>
		/// A bonus message has empty text and zero trophies; only CurState and the bonus type
		/// describe it.
		/// </summary>
		public DeserializedChatMessageGuild (string senderName, int senderCharacterLevel, int playerAccountID,  
			 bool selfMessage, int playerState,int curState, GuildBonusesData.GuildBonusTypes type ) :base(string.Empty, senderName, 0, 
		                                                                                               senderCharacterLevel, playerAccountID, 0, selfMessage)
		{
			CurState = curState;
			GuildBonusType = type;
			IsGuildBonusMessage = true;
		}
		
	}
}
