// Stand-in for Sfs2X.SmartFox (SmartFoxServer 2X client): runs in process; the server side is Sfs2X.StandIn.GameServer.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.StandIn;

namespace Sfs2X
{
    public class SmartFox
    {
        private readonly Dictionary<string, EventListenerDelegate> m_Listeners = new Dictionary<string, EventListenerDelegate>();
        private readonly Queue<BaseEvent> m_Events = new Queue<BaseEvent>();
        private readonly Dictionary<string, Room> m_Rooms = new Dictionary<string, Room>();
        private Room m_LastJoinedRoom;

        public bool ThreadSafeMode { get; set; } = true;
        public bool IsConnected { get; private set; }
        public User MySelf { get; private set; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            m_Listeners.TryGetValue(eventType, out var listeners);
            m_Listeners[eventType] = listeners + listener;
        }

        public void RemoveAllEventListeners()
        {
            m_Listeners.Clear();
        }

        public void Connect(string host, int port)
        {
            GameServer.Client = this;
            IsConnected = !GameServer.RefuseConnect;
            Dispatch(SFSEvent.CONNECTION, "success", IsConnected);
        }

        public void Disconnect()
        {
            Lose("manual");
        }

        public Room GetRoomByName(string name)
        {
            m_Rooms.TryGetValue(name, out var room);
            return room;
        }

        public void Send(IRequest request)
        {
            if (!IsConnected)
                return;
            switch (request)
            {
                case LoginRequest login:
                    GameServer.Login = login;
                    if (GameServer.LoginErrorCode.HasValue)
                    {
                        Dispatch(SFSEvent.LOGIN_ERROR, "errorCode", GameServer.LoginErrorCode,
                            "errorMessage", SFSErrorCodes.GetErrorMessage(GameServer.LoginErrorCode.Value, GameServer.LoginErrorMessage));
                        break;
                    }
                    MySelf = new User(login.UserName, true);
                    Dispatch(SFSEvent.LOGIN, "user", MySelf, "zone", login.ZoneName, "data", new SFSObject());
                    break;
                case JoinRoomRequest join:
                    if (!m_Rooms.TryGetValue(join.Name, out m_LastJoinedRoom))
                        m_Rooms[join.Name] = m_LastJoinedRoom = new Room(join.Name);
                    Dispatch(SFSEvent.ROOM_JOIN, "room", m_LastJoinedRoom);
                    break;
                case PublicMessageRequest message:
                    Dispatch(SFSEvent.PUBLIC_MESSAGE, "room", message.Room ?? m_LastJoinedRoom, "sender", MySelf,
                        "message", message.Message, "data", message.Params);
                    break;
                case ExtensionRequest extension:
                    GameServer.Receive(this, extension.Cmd, extension.Params);
                    break;
            }
        }

        public void ProcessEvents()
        {
            for (var count = m_Events.Count; count > 0; count--)
            {
                var e = m_Events.Dequeue();
                if (m_Listeners.TryGetValue(e.Type, out var listeners))
                    listeners(e);
            }
        }

        internal void Lose(string reason)
        {
            if (!IsConnected)
                return;
            IsConnected = false;
            Dispatch(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        internal void Dispatch(string type, params object[] keysAndValues)
        {
            var args = new Hashtable();
            for (var i = 0; i < keysAndValues.Length; i += 2)
                args[keysAndValues[i]] = keysAndValues[i + 1];
            m_Events.Enqueue(new BaseEvent(type, args));
            if (!ThreadSafeMode)
                ProcessEvents();
        }
    }
}
