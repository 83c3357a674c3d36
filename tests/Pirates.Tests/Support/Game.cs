// Test support: resets the engine, the server stand-in and the game's singletons, builds the start scene and runs the start.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using melritec.unity;
using melritec.unity.advertising;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.quality;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests
{
    public static class Game
    {
        public static readonly string Root = FindRoot();

        public static void Reset()
        {
            Utils.clearSingletons();
            EngineLoop.Reset();
            GameServer.Reset();
            GameServer.DataFolder = Path.Combine(Root, "stubs", "Sfs2X", "server");
            UnityEngine.Resources.DataFolder = Path.Combine(Root, "001_Assets", "Resources");
            SystemInfo.systemMemorySize = 4096;
        }

        // The start scene as the editor holds it: MainScript with its prefabs.
        public static MainScript BuildStartScene()
        {
            GameObject library = SceneSetup.Prefab<PrefabsLibrary>();
            var lib = library.GetComponent<PrefabsLibrary>();
            UnityEngine.Object.DestroyImmediate(lib.ResponseReciver.gameObject);
            lib.ResponseReciver = SceneSetup.Prefab<SFSResponseReciver>().GetComponent<SFSResponseReciver>();
            GameObject windows = SceneSetup.Prefab<InformationWindowsManager>("WindowsController");
            SceneSetup.Fill(windows.AddComponent<StringShow>());
            GameObject settings = SceneSetup.Prefab<GameSettings>();
            SceneSetup.Fill(settings.AddComponent<AdvertisingManager>());
            return SceneSetup.Add<MainScript>("MainScript", m =>
            {
                m.settingsPrefab = settings;
                m.prefabsLibraryPrefab = library;
                m.windowsController = windows;
                m.qualityPrefab = SceneSetup.Prefab<QualityManager>();
            });
        }

        // Resets, builds the start scene and runs the start against the shipped server data until "Player_island" is loaded.
        public static PlayerData StartGame()
        {
            Reset();
            BuildStartScene();
            if (!EngineLoop.RunUntil(() => EngineLoop.LoadedLevel == "Player_island", 600))
                throw new InvalidOperationException("The start did not load Player_island:\n" + string.Join("\n", EngineLoop.Logs));
            return GameSettings.Instance.Player;
        }

        // The params of the last request of that name the game sent, or null.
        public static ISFSObject Sent(string request)
        {
            int i = GameServer.Requests.FindLastIndex(r => r.Name == request);
            return i < 0 ? null : GameServer.Requests[i].Params;
        }

        // The stand-in's shipped answer to a request, e.g. Shipped("ResponseFullPlayerData"), for a test to change and hand back.
        public static ISFSObject Shipped(string response)
        {
            return GameServer.FromJson(File.ReadAllText(Path.Combine(GameServer.DataFolder, response + ".json")));
        }

        static string FindRoot([CallerFilePath] string here = "")
        {
            for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "stubs", "Sfs2X", "server")))
                    return dir;
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", ".."));
        }
    }
}
