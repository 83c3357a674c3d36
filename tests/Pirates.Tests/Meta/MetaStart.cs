// Meta tests' helpers: the island scene with the test's prefab contents; the start scene's tutorial prefabs.
using System;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace Pirates.Tests.Meta
{
    static class MetaStart
    {
        // The island scene with the test's prefab contents, run until `up` holds; tips on the way are tapped away as IslandScene.Load does.
        public static void Island(Action prefabs, Func<bool> up)
        {
            IslandScene.Build();
            prefabs();
            bool done = EngineLoop.RunUntil(() =>
            {
                Input.MouseButtonsDown.Clear();
                if (up()) return true;
                if (UnityEngine.Object.FindObjectOfType<TutorialInformation>() != null && TutorialManager.Instance == null)
                    Input.MouseButtonsDown.Add(0);
                return false;
            }, 600);
            Input.MouseButtonsDown.Clear();
            if (!done)
                throw new InvalidOperationException(string.Join("\n", EngineLoop.Logs));
        }

        public static bool Loaded()
        {
            return IslandManager.BuildingsAreLoaded && IslandManager.Instance.LoadingIsFinished;
        }

        // The start scene's tutorial prefabs as the editor holds them (SceneSetup gives blank ones for GameObject fields).
        public static void TutorialPrefabs()
        {
            InformationWindowsManager.Instance.InfoTutorialPrefabLeft = SceneSetup.Prefab<TutorialInformation>();
            InformationWindowsManager.Instance.InfoTutorialPrefabRight = SceneSetup.Prefab<TutorialInformation>();
            PrefabsLibrary.Instance.TutorialUtilsPrefab = SceneSetup.Prefab<TutorialUtils>();
            PrefabsLibrary.Instance.TutorialPrefab = SceneSetup.Prefab<TutorialManager>();
        }

        public static ISFSObject Account(this ISFSObject data)
        {
            return data.GetSFSObject("account_data");
        }
    }
}
