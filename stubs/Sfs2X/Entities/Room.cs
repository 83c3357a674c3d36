// Stand-in for Sfs2X.Entities.Room (SmartFoxServer 2X client): a room, known by name.
namespace Sfs2X.Entities
{
    public class Room
    {
        public Room(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
