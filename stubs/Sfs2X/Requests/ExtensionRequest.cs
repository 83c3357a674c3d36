// Stand-in for Sfs2X.Requests.ExtensionRequest (SmartFoxServer 2X client): a command to the server extension.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class ExtensionRequest : IRequest
    {
        internal readonly string Cmd;
        internal readonly ISFSObject Params;

        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            Cmd = extCmd;
            Params = parameters;
        }
    }
}
