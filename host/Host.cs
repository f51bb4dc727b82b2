// The start: does the engine's part for the first scene, "Wait". It registers the Data prefab where
// Resources.Load("Data") finds it, builds the Wait scene when it loads (scenes are not written),
// and runs frames until WaitScreen loads the next scene.
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public static class Host
{
    static void Main()
    {
        registerDataPrefab();
        string scene = null;
        SceneManager.sceneLoaded += (loaded, mode) =>
        {
            scene = loaded.name;
            Console.WriteLine("Scene loaded: " + scene);
            if (scene == "Wait") buildWaitScene();
        };
        SceneManager.LoadScene("Wait");
        for (int frame = 0; frame < 1000 && (scene == null || scene == "Wait"); frame++) Application.RunFrame();
    }

    /// <summary>Prefabs live under this inactive object that scene loads keep, as assets do.</summary>
    public static Transform assets()
    {
        var holder = GameObject.Find("Assets") ?? FindInactive("Assets");
        if (holder != null) return holder.transform;
        holder = new GameObject("Assets");
        holder.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder);
        return holder.transform;
    }

    static GameObject FindInactive(string name)
    {
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) if (root.name == name) return root;
        return null;
    }

    /// <summary>The Data prefab: Data, a WorldController with a small catalogue, a TrainsController with two trains.</summary>
    public static GameObject registerDataPrefab()
    {
        var prefab = new GameObject("Data");
        prefab.transform.SetParent(assets(), false);
        var worlds = prefab.AddComponent<WorldController>();
        var tutorial = new LevelId(WorldId.tutorialWorld, 1);
        var first = new LevelId(WorldId.grasslandsWorld, 1);
        var second = new LevelId(WorldId.grasslandsWorld, 2);
        worlds.levels = new[] {
            new Level { levelId = tutorial, worldId = WorldId.tutorialWorld, timeLimit = 60, passengerTarget = 5, dependencies = new LevelId[0], nextLevelRaw = new[] { first } },
            new Level { levelId = first, worldId = WorldId.grasslandsWorld, timeLimit = 90, passengerTarget = 10, dependencies = new[] { tutorial }, nextLevelRaw = new[] { second } },
            new Level { levelId = second, worldId = WorldId.grasslandsWorld, timeLimit = 120, passengerTarget = 15, dependencies = new[] { first }, nextLevelRaw = new LevelId[0], freeGift = "steam" },
        };
        worlds.worlds = new[] { WorldId.tutorialWorld, WorldId.grasslandsWorld };
        var hats = ScriptableObject.CreateInstance<HatTheme>();
        setField(worlds, "worldData", new[] {
            new WorldController.WorldData { world = WorldId.tutorialWorld, hats = hats },
            new WorldController.WorldData { world = WorldId.grasslandsWorld, hats = hats, unlockTrainId = "steam" },
        });
        var trains = prefab.AddComponent<TrainsController>();
        trains.trains = new[] {
            new TrainInfo { title = "High speed", index = 0, id = "hst", country = "uk", year = "1976", available = true },
            new TrainInfo { title = "Steam", index = 1, id = "steam", country = "uk", year = "1923", available = true },
        };
        var data = prefab.AddComponent<Data>();
        data.worldController = worlds;
        data.trainsController = trains;
        Resources.Register("Data", prefab);
        return prefab;
    }

    /// <summary>Sets a serialized field as a scene or prefab would.</summary>
    public static void setField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>The Wait scene: a main camera with ChangeGraphicsSettings, a VideoPlayer with WaitScreen.</summary>
    public static void buildWaitScene()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(PostProcessingBehaviour));
        camera.tag = "MainCamera";
        camera.GetComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        setField(camera.AddComponent<ChangeGraphicsSettings>(), "purpleMaterial", new Material(Shader.Find("Standard")) { name = "Purple" });
        var video = new GameObject("Video");
        video.AddComponent<VideoPlayer>().clip = new VideoClip { name = "intro video", length = 2 };
        video.AddComponent<WaitScreen>();
    }
}
