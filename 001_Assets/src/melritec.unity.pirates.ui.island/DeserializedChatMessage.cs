/*
 * Holds the fields of one received chat message that chat rows display: text, sender name, level,
 * trophy count, sender and recipient accounts, and whether the local player sent it. The
 * constructor only copies its arguments into the public fields. Its parameter order differs from
 * the field order: trophy count and level come before the two account IDs.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island
{
	/// <summary>
	/// Class stores all data about message for Island chat window
	/// </summary>
	public class DeserializedChatMessage
	{
		public string Message;
		public string SenderName;
		public int PlayerAccountID;
		public int RecepientAccountID;
		public int SenderTrophyCount;
		public int SenderCharacterLevel;
		public bool IsSelfMessage;

        public DeserializedChatMessage (string message, string senderName, int senderTrophyCount,  int senderCharacterLevel, int playerAccountID, int recepientAccountId,  bool selfMessage )
		{
			Message = message;
			SenderName = senderName;
			PlayerAccountID = playerAccountID;
			RecepientAccountID = recepientAccountId;
			SenderTrophyCount = senderTrophyCount;
			SenderCharacterLevel = senderCharacterLevel;
			IsSelfMessage = selfMessage;
		}
	}
}
