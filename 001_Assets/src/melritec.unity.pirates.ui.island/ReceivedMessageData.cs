namespace melritec.unity.pirates.ui.island
{
	public class ReceivedMessageData
	{
		public DeserializedChatMessage DeserializedChatMessage;
		public long Date;
		public bool IsRead;

		public ReceivedMessageData(DeserializedChatMessage deserializedChatMessage, long date, bool isRead)
		{
			DeserializedChatMessage = deserializedChatMessage;
			Date = date;
			IsRead = isRead;
		}
	}
}
