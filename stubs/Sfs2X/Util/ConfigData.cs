// Stand-in for Sfs2X.Util.ConfigData (SmartFoxServer 2X client): the game imports Sfs2X.Util but calls nothing in it.
namespace Sfs2X.Util
{
    public class ConfigData
    {
    }
}
