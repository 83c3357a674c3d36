using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island
{
	/// <summary>
	/// Class stores all data about saved messages
	/// </summary>
	public class SavedGlobalChatMessage
	{
		public string Message;
		public bool IsRead;
		
		public SavedGlobalChatMessage(string message, bool isRead = false)
		{
			Message = message;
			IsRead = isRead;
		}
	}
}
