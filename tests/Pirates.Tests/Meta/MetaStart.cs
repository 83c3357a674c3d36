// Meta tests' helper: the player data's account part.
using Sfs2X.Entities.Data;

namespace Pirates.Tests.Meta
{
    static class MetaStart
    {
        public static ISFSObject Account(this ISFSObject data)
        {
            return data.GetSFSObject("account_data");
        }
    }
}
