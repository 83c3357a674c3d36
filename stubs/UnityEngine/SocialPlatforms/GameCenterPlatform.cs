// Stand-in for UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform (Unity engine): the namespace is imported by game files; Game Center is not available here.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local { }
}
