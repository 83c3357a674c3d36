// Stand-in for UnityEngine.GL (Unity engine): nothing is drawn, so a native plug-in's render event has no one to go to.
namespace UnityEngine
{
    public static class GL
    {
        public static void IssuePluginEvent(int eventID) { }
    }
}
