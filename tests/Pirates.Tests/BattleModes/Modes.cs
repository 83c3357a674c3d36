// Helpers of the battle-mode tests: the start with a time-up row for every mission type, mode data, and the mode scenes.
using System;
using System.IO;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests.BattleModes
{
    internal static class Modes
    {
        // Runs `frames` frames (or until no tip is left), tapping away the tips a window shows as it appears, as a player would.
        public static void TapTips(int frames = 20)
        {
            IslandScene.RunTapping(() => --frames <= 0);
        }

        public static ISFSObject Data(string name)
        {
            return GameServer.FromJson(File.ReadAllText(Path.Combine(Game.Root, "tests", "Pirates.Tests", "BattleModes", "Data", name + ".json")));
        }

        // BattleScene.StartGame with info_time_up rows for the modes (the shipped start data has SinglePlayer only), the player data
        // changed by `change`; runs until `until` (default: "Player_island" loaded).
        public static PlayerData StartGame(Action<ISFSObject> change = null, Func<bool> until = null)
        {
            return BattleScene.StartGame(full =>
            {
                foreach (string type in new[] { "PvPMission", "MultiPlayer", "MultiplayerAI", "PvPTournament" })
                    full.GetSFSArray("info_time_up").AddSFSObject(GameServer.FromJson(
                        "{\"missionType\": \"" + type + "\", \"maxBuyAmount\": 1, \"timeUpAmount\": 60, \"crystalCost\": 5}"));
                if (change != null)
                    change(full);
            }, until);
        }

        // A mode's battle as the island starts it: BattleData set, the level loaded, the scene built, then the mission's Start.
        // The mode's scene holds its map baked (isInit): 12x12 with placement cells at x = 1, y = 3..6.
        public static T Start<T>(string level, ISFSObject data, Type info, Type ui) where T : MissionCreateObjects
        {
            StartGame();
            MissionCreateObjects.BattleData = data;
            Application.LoadLevel(level);
            EngineLoop.Step();
            return Scene<T>(info, ui);
        }

        // The mode's scene, built once its level is loaded, and the frame of the mission's Start.
        public static T Scene<T>(Type info, Type ui) where T : MissionCreateObjects
        {
            T mission = BattleScene.Build<T>(info, ui, m =>
            {
                m.SetMapSize(12, 12);
                for (int y = 3; y < 7; y++)
                    m.SetCellObstacleType(new Point(1, y), ObstacleType.UnitPlacement);
            });
            EngineLoop.Step();
            return mission;
        }
    }
}
