// Stand-in for Sfs2X.Entities.User (SmartFoxServer 2X client): a logged-in user.
namespace Sfs2X.Entities
{
    public class User
    {
        public User(string name, bool isItMe)
        {
            Name = name;
            IsItMe = isItMe;
        }

        public string Name { get; }
        public bool IsItMe { get; }

        public bool IsModerator()
        {
            return false;
        }
    }
}
