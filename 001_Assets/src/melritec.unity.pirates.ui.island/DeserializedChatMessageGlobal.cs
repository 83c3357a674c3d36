/*
 * Extends the chat message with the sender's guild membership, guild name and send time for the
 * global chat. Guild icon data is built only when the sender is in a guild, so IconData stays null
 * otherwise. The decal arguments reach GuildIconData in the order decal, foreground, background,
 * which is not the order of this constructor's parameters.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island
{
	/// <summary>
	/// Class stores all data about message for Island chat window
	/// </summary>
	public class DeserializedChatMessageGlobal : DeserializedChatMessage
	{
		public bool IsInGuild;
		public string GuildName;

		public long SendTime;
		public GuildIconCostumizer.GuildIconData IconData;

        public DeserializedChatMessageGlobal (string message, string senderName, int senderTrophyCount,  int senderCharacterLevel, int playerAccountID, int recepientAccountId,  bool selfMessage,
											bool isInGuild, string guildName, int decalBG, int decalFG, int decal, long sendTime ) : base (message, senderName, senderTrophyCount, senderCharacterLevel, playerAccountID, 
			recepientAccountId, selfMessage)
		{
			IsInGuild = isInGuild;
			GuildName = guildName;
			SendTime = sendTime;
			if (isInGuild)
			{
				IconData = new GuildIconCostumizer.GuildIconData(decal, decalFG, decalBG);
			}
		}
	}
}
