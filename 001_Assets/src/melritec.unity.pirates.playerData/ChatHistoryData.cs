using Sfs2X.Entities.Data;
using System.Collections.Generic;

namespace melritec.unity.pirates.playerData
{
    public class ChatHistoryData
    {
        public class ChatHistoryMessage
        {
            public string Message;
            public long Date;
            public int SenderID;
            public int RecepientID;
            public bool IsRead;

            public ChatHistoryMessage(string message, long date, int senderID, int recipientID, bool isRead = false)
            {
                Message = message;
                Date = date;
                SenderID = senderID;
                RecepientID = recipientID;
                IsRead = isRead;
            }

            public ChatHistoryMessage(SFSObject data)
            {
                Message = data.GetUtfString("message");
                Date = data.GetLong("date");
                SenderID = data.GetInt("sender_id");
                RecepientID = data.GetInt("account_id");
                IsRead = data.GetInt("visit") == 1? true : false;
            }
        }

        public int UnreadMessages;
        private List<ChatHistoryMessage> m_ChatHistoryMessages = new List<ChatHistoryMessage>();
        public ChatHistoryData()
        {
            
        }

        public void SetChatHistory(ISFSArray data)
        {
            m_ChatHistoryMessages.Clear();
            foreach (SFSObject chatData in data)
            {
                ChatHistoryMessage item = new ChatHistoryMessage(chatData);
                if (!item.IsRead)
                {
                    UnreadMessages++;
                }
                m_ChatHistoryMessages.Add(item);
            }
        }

        public void AddPrivateChatHistoryMessage(ChatHistoryMessage msg)
        {
            m_ChatHistoryMessages.Add(msg);
        }

        public List<ChatHistoryMessage> GetPrivateChatHistory()
        {
            return m_ChatHistoryMessages;
        }
    }
}
