// Stand-in for Sfs2X.Requests.LoginRequest (SmartFoxServer 2X client): log in to a zone.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class LoginRequest : IRequest
    {
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            UserName = userName;
            ZoneName = zoneName;
            Params = parameters;
        }

        public string UserName { get; }
        public string ZoneName { get; }
        public ISFSObject Params { get; }
    }
}
