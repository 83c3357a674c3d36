// Stand-in for UnityEngine.SystemInfo (Unity engine): device values, settable.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static int systemMemorySize { get; set; } = 4096;
    }
}
