// Stand-in for UnityEngine.Application (Unity engine): a desktop player; level loads and opened URLs are recorded by EngineLoop.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly List<string> s_levels = new List<string> { "0" };
        static readonly string s_root = Path.Combine(Path.GetTempPath(), "unity-standin");
        static string s_streamingAssets;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string dataPath { get { return Folder("Data"); } }
        public static string streamingAssetsPath { get { return s_streamingAssets ?? Folder("StreamingAssets"); } set { s_streamingAssets = value; } }

        public static string loadedLevelName { get { return EngineLoop.LoadedLevel ?? ""; } }

        public static int loadedLevel
        {
            get
            {
                int index;
                return int.TryParse(loadedLevelName, out index) ? index : s_levels.IndexOf(loadedLevelName);
            }
        }

        static string Folder(string name)
        {
            string path = Path.Combine(s_root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void LoadLevel(string name)
        {
            if (!s_levels.Contains(name)) s_levels.Add(name);
            EngineLoop.RequestLevel(name);
        }

        public static void LoadLevel(int index)
        {
            EngineLoop.RequestLevel(index > 0 && index < s_levels.Count ? s_levels[index] : index.ToString());
        }

        public static void OpenURL(string url) { EngineLoop.OpenedUrls.Add(url); }

        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, BB10Player = 22 }

    public enum SystemLanguage { English = 10, Russian = 30 }
}
