// Test support: resets the engine, the server stand-in and the game's singletons, builds the start scene and runs the start.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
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

        // The start scene as the editor holds it: the Host's (MainScript with its prefabs).
        public static MainScript BuildStartScene()
        {
            return Program.BuildStartScene();
        }

        // Resets, builds the start scene and runs the start against the shipped server data (the player data changed by `change`)
        // until `until` (default: "Player_island" loaded).
        public static PlayerData StartGame(Action<ISFSObject> change = null, Func<bool> until = null)
        {
            Reset();
            if (change != null)
            {
                ISFSObject data = Shipped("ResponseFullPlayerData");
                change(data);
                GameServer.Answer("RequestFullPlayerData", data);
            }
            BuildStartScene();
            if (!EngineLoop.RunUntil(until ?? (() => EngineLoop.LoadedLevel == "Player_island"), 600))
                throw new InvalidOperationException("The start stopped short:\n" + string.Join("\n", EngineLoop.Logs));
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
