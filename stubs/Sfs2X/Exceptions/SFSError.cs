// Stand-in for Sfs2X.Exceptions.SFSError (SmartFoxServer 2X client): the game imports Sfs2X.Exceptions but calls nothing in it.
using System;

namespace Sfs2X.Exceptions
{
    public class SFSError : Exception
    {
    }
}
