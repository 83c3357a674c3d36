// Stand-in for Sfs2X.Requests.PublicMessageRequest (SmartFoxServer 2X client): a message to everyone in a room.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class PublicMessageRequest : IRequest
    {
        internal readonly string Message;
        internal readonly ISFSObject Params;
        internal readonly Room Room;

        public PublicMessageRequest(string message, ISFSObject parameters, Room targetRoom)
        {
            Message = message;
            Params = parameters;
            Room = targetRoom;
        }
    }
}
