// Stand-in for Sfs2X.Requests.JoinRoomRequest (SmartFoxServer 2X client): join a room by name.
namespace Sfs2X.Requests
{
    public class JoinRoomRequest : IRequest
    {
        internal readonly string Name;

        public JoinRoomRequest(string name, string pass, int roomIdToLeave)
        {
            Name = name;
        }
    }
}
