// Stand-in for namespaces the game imports but never uses a type of: DarkTonic.MasterAudio (Master Audio), UMP (Universal Media Player), comet.client.SFSExtensions.sfs2x.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
    }
}

namespace UMP
{
    public class MediaPlayer
    {
    }
}

namespace comet.client.SFSExtensions.sfs2x
{
    public static class SFSExtensions
    {
    }
}
