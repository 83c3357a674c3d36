// The start: a short host doing Unity's part: it builds the start scene (as tests/Pirates.Tests/Support/Game.cs does), runs the engine loop until a level is loaded and prints it.
using System;
using System.IO;
using System.Reflection;
using melritec.unity;
using melritec.unity.advertising;
using melritec.unity.pirates;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.quality;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.StandIn;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
        GameServer.DataFolder = Path.Combine(root, "stubs", "Sfs2X", "server");
        UnityEngine.Resources.DataFolder = Path.Combine(root, "001_Assets", "Resources");

        BuildStartScene();
        EngineLoop.RunUntil(() => EngineLoop.LoadedLevel != null, 600);

        Console.WriteLine("Requests: " + string.Join(", ", GameServer.Requests.ConvertAll(r => r.Name)));
        Console.WriteLine("Loaded level: " + (EngineLoop.LoadedLevel ?? "none"));
        return EngineLoop.LoadedLevel == null ? 1 : 0;
    }

    static string FindRoot(string dir)
    {
        while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs", "Sfs2X", "server")))
            dir = Path.GetDirectoryName(dir);
        return dir;
    }

    // The start scene as the editor holds it: MainScript with its prefabs (the tutorial's, a clip for every sound).
    public static MainScript BuildStartScene()
    {
        GameObject library = SceneSetup.Prefab<PrefabsLibrary>();
        var lib = library.GetComponent<PrefabsLibrary>();
        UnityEngine.Object.DestroyImmediate(lib.ResponseReciver.gameObject);
        lib.ResponseReciver = SceneSetup.Prefab<SFSResponseReciver>().GetComponent<SFSResponseReciver>();
        lib.TutorialPrefab = SceneSetup.Prefab<TutorialManager>();
        lib.TutorialUtilsPrefab = SceneSetup.Prefab<TutorialUtils>();
        foreach (FieldInfo f in typeof(AudioManager).GetFields())
            if (f.FieldType == typeof(AudioClipObj))
                f.SetValue(lib.AudioManager, new AudioClipObj { Clip = new AudioClip { length = 1 } });
            else if (f.FieldType == typeof(AudioClipObj[]))
                f.SetValue(lib.AudioManager, Array.ConvertAll(new int[16], i => new AudioClipObj { Clip = new AudioClip { length = 1 } }));
        GameObject windows = SceneSetup.Prefab<InformationWindowsManager>("WindowsController");
        SceneSetup.Fill(windows.AddComponent<StringShow>());
        var info = windows.GetComponent<InformationWindowsManager>();
        info.InfoTutorialPrefabLeft = SceneSetup.Prefab<TutorialInformation>();
        info.InfoTutorialPrefabRight = SceneSetup.Prefab<TutorialInformation>();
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
}
