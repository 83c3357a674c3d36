// Helpers of the battle-mode tests: the start with a time-up row for every mission type, mode data, and the mode scenes.
using System;
using System.IO;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using Sfs2X.StandIn;
using UnityEngine;

namespace Pirates.Tests.BattleModes
{
    internal static class Modes
    {
        // Window prefabs as the editor holds them: every NGUI button with its collider.
        public static void Buttons(params Component[] prefabs)
        {
            foreach (Component prefab in prefabs)
                foreach (var button in prefab.GetComponentsInChildren<melritec.unity.pirates.UIButtonClick>(true))
                    if (button.GetComponent<Collider>() == null)
                        button.gameObject.AddComponent<BoxCollider>();
        }

        // The start scene's tutorial prefabs as the editor holds them (SceneSetup leaves GameObject prefab fields blank).
        public static void TutorialPrefabs()
        {
            InformationWindowsManager.Instance.InfoTutorialPrefabLeft = SceneSetup.Prefab<TutorialInformation>();
            InformationWindowsManager.Instance.InfoTutorialPrefabRight = SceneSetup.Prefab<TutorialInformation>();
            PrefabsLibrary.Instance.TutorialUtilsPrefab = SceneSetup.Prefab<TutorialUtils>();
        }

        // Runs frames, tapping away the tips a window shows as it appears, as a player would.
        public static void TapTips(int frames = 20)
        {
            for (int i = 0; i < frames; i++)
            {
                Input.MouseButtonsDown.Clear();
                if (UnityEngine.Object.FindObjectOfType<melritec.unity.pirates.windows.informationWindows.TutorialInformation>() != null)
                    Input.MouseButtonsDown.Add(0);
                EngineLoop.Step();
            }
            Input.MouseButtonsDown.Clear();
        }

        public static ISFSObject Data(string name)
        {
            return GameServer.FromJson(File.ReadAllText(Path.Combine(Game.Root, "tests", "Pirates.Tests", "BattleModes", "Data", name + ".json")));
        }

        // BattleScene.StartGame with info_time_up rows for the modes (the shipped start data has SinglePlayer only), the player data
        // changed by `change`; runs until `until` (default: "Player_island" loaded).
        public static PlayerData StartGame(Action<ISFSObject> change = null, Func<bool> until = null)
        {
            Game.Reset();
            ISFSObject full = Game.Shipped("ResponseFullPlayerData"), rows = BattleScene.Answer("PlayerData");
            foreach (string table in rows.GetKeys())
                foreach (ISFSObject row in rows.GetSFSArray(table))
                    full.GetSFSArray(table).AddSFSObject(row);
            foreach (string type in new[] { "PvPMission", "MultiPlayer", "MultiplayerAI", "PvPTournament" })
                full.GetSFSArray("info_time_up").AddSFSObject(GameServer.FromJson(
                    "{\"missionType\": \"" + type + "\", \"maxBuyAmount\": 1, \"timeUpAmount\": 60, \"crystalCost\": 5}"));
            if (change != null)
                change(full);
            GameServer.Answer("RequestFullPlayerData", full);
            Game.BuildStartScene();
            foreach (System.Reflection.FieldInfo f in typeof(AudioManager).GetFields())
                if (f.FieldType == typeof(AudioClipObj))
                    f.SetValue(PrefabsLibrary.Instance.AudioManager, new AudioClipObj { Clip = new AudioClip { length = 1 } });
                else if (f.FieldType == typeof(AudioClipObj[]))
                    f.SetValue(PrefabsLibrary.Instance.AudioManager, Array.ConvertAll(new int[16], i => new AudioClipObj { Clip = new AudioClip { length = 1 } }));
            if (!EngineLoop.RunUntil(until ?? (() => EngineLoop.LoadedLevel == "Player_island"), 600))
                throw new InvalidOperationException(string.Join("\n", EngineLoop.Logs));
            return GameSettings.Instance.Player;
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
