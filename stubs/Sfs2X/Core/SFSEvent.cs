// Stand-in for Sfs2X.Core.SFSEvent (SmartFoxServer 2X client): the event type names.
namespace Sfs2X.Core
{
    public static class SFSEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string CONNECTION_RESUME = "connectionResume";
        public const string CONNECTION_RETRY = "connectionRetry";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string MODERATOR_MESSAGE = "moderatorMessage";
        public const string ADMIN_MESSAGE = "adminMessage";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
    }
}
