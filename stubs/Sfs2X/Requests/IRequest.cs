// Stand-in for Sfs2X.Requests.IRequest (SmartFoxServer 2X client): what SmartFox.Send takes.
namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }
}
