/*
 * Keeps one game-state object alive across scenes and routes reads and writes of player progress
 * through it. Awake creates the Steam wrapper, builds the Steam-backed saver from its client, and
 * loads or creates the SaveFile. Only after that does it attach the cloud sync, so sync code
 * always finds a loaded save. Most setters change the SaveFile, write it through the saver at
 * once, and then pass the change to the cloud sync and Steam achievements. Update polls the cloud
 * and merges remote changes back through these same setters.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class Data : MonoBehaviour
{
    /// <summary>
    /// DataSync walks this controller's level list and trainsController's train list when it merges
    /// cloud data.
    /// </summary>
    public WorldController worldController;
    public TrainsController trainsController;
    public PostProcessingProfile postProcessingProfile;

    /// <summary>
    /// Null until loadData runs, so every cloud call in this class checks for null first.
    /// </summary>
    DataSync cloud;

    /// <summary>
    /// Created in Awake. Its client may be null when Steam is unavailable, and SteamHandler's own
    /// methods allow for that.
    /// </summary>
    public SteamHandler steam;

    static Data instance;

    /// <summary>
    /// Assigned in Awake before loadData, because saveData and loadData both call it.
    /// </summary>
    FileSaver saver;

    /// <summary>
    /// Serialized so it shows in the Inspector. Awake sets it to null and reloads it from the
    /// saver, so a value set in the Inspector does not survive startup.
    /// </summary>
    [SerializeField]
    SaveFile saveFile;

    #region Main Lifecycle
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // With DefaultCloud, hasCloudUpdates always returns false, so this merge runs only with a
        // cloud implementation that reports updates.
        if (cloud != null && cloud.hasCloudUpdates()) cloud.syncGameState();
    }
    void OnApplicationQuit()
    {
        if (steam != null) steam.dispose();
    }
    #endregion

    #region Singleton
    /// <summary>
    /// Lazily instantiates the "Data" prefab from Resources. Instantiating runs Awake, which
    /// registers the instance and loads the save, so the assignment below sets the same component
    /// again. An error is logged if the new object reports no scene name.
    /// </summary>
    public static Data data()
    {
        if (instance == null)
        {
            GameObject instanceGameObject = (GameObject)Instantiate(Resources.Load("Data"));
            instanceGameObject.name = "Data";
            instance = instanceGameObject.GetComponent<Data>();
            if (string.IsNullOrEmpty(instanceGameObject.scene.name))
            {
                Debug.LogError("Data created without scene!!");
            }
        }
        return instance;
    }
    #endregion

    #region Data Access
    /// <summary>
    /// Returns the live object. Changes made through it reach storage only on the next saveData.
    /// </summary>
    public SaveFile getSaveFile()
    {
        return saveFile;
    }

    /// <summary>
    /// ContextMenu lets these two methods be run from the component's menu in the Inspector.
    /// </summary>
    [ContextMenu("Save data")]
    public void saveData()
    {
        saver.writeSaveFile<SaveFile>(saveFile);
    }

    [ContextMenu("Load data")]
    public void loadData()
    {
        // readSaveFile yields null when nothing can be read or deserialized. A fresh SaveFile is
        // then written at once, so the next launch finds a save.
        saveFile = saver.readSaveFile<SaveFile>();
        if (saveFile == null)
        {
            saveFile = new SaveFile();
            saveData();
        }
        // The cloud is attached after saveFile is set, because every sync step reads it.
        cloud = DataSync.getPlatformSpecificCloud(this);
    }
    #endregion

    #region DataStuff
    // Use this for initialization
    void Awake()
    {
        // A second copy, for example one placed in a scene, destroys itself so that only the first
        // instance survives scene loads.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            steam = new SteamHandler();
            // Order matters here: the saver is built from the Steam client, and loadData needs the
            // saver. When Steam is unavailable the client is null, so reads return nothing and a
            // fresh SaveFile is used.
            saver = FileSaver.setSteamFileSaver(steam.client);
            saveFile = null;
            loadData();
        }
    }
    /// <summary>
    /// Only the local save is reset. Cloud values, Steam stats and the PlayerPrefs coin sum stay as
    /// they are, so loadCoins still adds the other devices' coins.
    /// </summary>
    public void resetEverything()
    {
        saveFile = new SaveFile();
        saveData();
    }
    #endregion

    #region SaveData
    #region LevelRatings
    /// <summary>
    /// The local save is written before the cloud copy. Without a cloud, the local write still
    /// happens.
    /// </summary>
    public void setRating(LevelId level, Rating rating)
    {
        saveFile.setLevelRating(level, rating);
        saveData();
        if (cloud == null) return;
        cloud.setLevelRating(level, rating);
    }
    /// <summary>
    /// A level with no stored entry reports notCompleted.
    /// </summary>
    public Rating getRating(LevelId level)
    {
        Rating? r = saveFile.getLevelRating(level);
        if (r != null) return (Rating)r;

        return Rating.notCompleted;
    }
    #endregion
    #region WorldRatings

    /// <summary>
    /// Ratings are stored only on root worlds. A sub-world recurses up parentWorldId until it
    /// reaches a world with no parent, and that world's stored rating is returned. A missing entry
    /// gives notCompleted.
    /// </summary>
    public Rating ratingForWorld(WorldId world)
    {
        WorldId? parent = WorldId.parentWorldId(world);
        if (parent != null)
        {
            return ratingForWorld((WorldId)parent);
        }

        Rating? r = saveFile.getWorldRating(world);
        if (r != null)
        {
            return (Rating)r;
        }
        return Rating.notCompleted;
    }

    /// <summary>
    /// Same parent walk as ratingForWorld, so the rating is stored on the root world and Steam
    /// achievements are granted for that root world's id.
    /// </summary>
    public void setRatingForWorld(WorldId world, Rating rating)
    {
        WorldId? parent = WorldId.parentWorldId(world);
        if (parent != null)
        {
            setRatingForWorld((WorldId)parent, rating);
            return;
        }
        saveFile.setWorldRating(world, rating);
        saveData();
        steam.setAchievementForWorld(world, rating);
    }
    #endregion

    #region Coins

    /// <summary>
    /// Adds the local count to the other devices' cached sum and clamps at zero. Local 10 with
    /// cloud 50 gives 60. Local -70 with cloud 50 gives -20, which is clamped to 0.
    /// </summary>
    public int loadCoins()
    {
        int coins = saveFile.coins;
        if (cloud != null)
        {
            coins += cloud.cloudCoins;
        }
        return Mathf.Max(coins, 0);
    }

    /// <summary>
    /// Called after a cloud merge. If a DepotController exists in the loaded scene it refreshes its
    /// trains; otherwise nothing happens.
    /// </summary>
    public void didUpdate()
    {
        DepotController depotController = UnityEngine.Object.FindObjectOfType<DepotController>();
        if (depotController != null)
        {
            depotController.updateTrains();
        }
    }

    /// <summary>
    /// The local total is saved before the Steam stat is incremented. The Steam call does nothing
    /// when no client is available.
    /// </summary>
    public void addFatalities(int count)
    {
        saveFile.fatalities += count;
        saveData();
        steam.incrementPassengersKilled(count);
    }

    public int totalFatalities()
    {
        return saveFile.fatalities;
    }

    /// <summary>
    /// Touches only Steam stats and achievements. The level's rating is stored separately through
    /// setRating.
    /// </summary>
    public void levelCompleted(LevelId level)
    {
        steam.incrementLevelsCompleted();
        steam.setAchievementForLevel(level);
    }

    #endregion
    #region Graphics Options
    /// <summary>
    /// A saved size is applied only if it matches a resolution the screen offers, and the
    /// fullscreen state is kept. The default 0x0, or a size the display no longer lists, falls
    /// through to the current screen size.
    /// </summary>
    public void setResolution()
    {
        var resolution = saveFile.graphics.resolution;
        foreach (var screenResolution in Screen.resolutions)
        {
            if (screenResolution.width == resolution.width && screenResolution.height == resolution.height)
            {
                Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
                return;
            }
        }
        // This replacement is not written to disk here; it persists with the next saveData.
        saveFile.graphics.resolution = new GraphicsSettings.ResolutionSetting { width = Screen.width, height = Screen.height };
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
    }
    #endregion
    #region Editor Items
    /// <summary>
    /// Linear scan comparing stored bundle ids with bundle.id.
    /// </summary>
    public bool pieceBundleUnlocked(LevelEditor.PieceBundle bundle)
    {
        int count = saveFile.pieceBundlesUnlocked.Count;
        for (int i = 0; i < count; i++)
        {
            if (saveFile.pieceBundlesUnlocked[i] == bundle.id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The early return keeps each bundle id in the list only once and skips a needless write.
    /// </summary>
    public void unlockPieceBundle(LevelEditor.PieceBundle bundle)
    {
        if (pieceBundleUnlocked(bundle)) return;
        saveFile.pieceBundlesUnlocked.Add(bundle.id);
        saveData();
    }
    #endregion
    #region Language

    public void setLanguage(SystemLanguage language)
    {
        // Stored with an offset of one, so 0 can mean "not chosen". A language whose enum value is
        // n is saved as n+1.
        saveFile.languageId = (int)language + 1;
        saveData();
    }

    public SystemLanguage currentLanguage()
    {
        // 0 means no language was chosen, so the system language is followed.
        if (saveFile.languageId == 0) return Application.systemLanguage;
        return (SystemLanguage)(saveFile.languageId - 1);
    }
    #endregion
    #endregion
    #region WorldsAndTrains
    public bool isTrainUnlocked(string id)
    {
        return saveFile.trainsUnlocked.Contains(id);
    }

    /// <summary>
    /// Saves only when the id is new, but pushes the unlock to the cloud on every call.
    /// </summary>
    public void setTrainUnlocked(string id)
    {
        if (!saveFile.trainsUnlocked.Contains(id))
        {
            saveFile.trainsUnlocked.Add(id);
            saveData();
        }
        if (cloud == null) return;
        cloud.setTrainUnlocked(id);
    }

    /// <summary>
    /// Like setTrainUnlocked, but the Steam unlock achievement is also triggered on every call, not
    /// only the first.
    /// </summary>
    public void setWorldUnlocked(WorldId world)
    {
        if (!saveFile.worldsUnlocked.Contains(world))
        {
            saveFile.worldsUnlocked.Add(world);
            saveData();
        }
        if (cloud != null)
        {
            cloud.setWorldUnlocked(world);
        }
        steam.setAchievementForWorldUnlock(world);
    }

    /// <summary>
    /// The tutorial and moon worlds always count as unlocked. A sub-world is checked through its
    /// direct parent, which is a single step up, unlike the recursive walk in ratingForWorld.
    /// </summary>
    public bool worldIsUnlocked(WorldId world)
    {
        if (world == WorldId.tutorialWorld || world == WorldId.moonWorld)
        {
            return true;
        }
        WorldId? parentWorld = WorldId.parentWorldId(world);
        if (parentWorld != null)
        {
            world = parentWorld.Value;
        }
        return saveFile.worldsUnlocked.Contains(world);
    }

    /// <summary>
    /// The setter saves immediately.
    /// </summary>
    public bool didPlayIntro
    {
        get
        {
            return saveFile.didPlayIntro;
        }
        set
        {
            saveFile.didPlayIntro = value;
            saveData();
        }
    }

    /// <summary>
    /// Each world lists the unlocked worlds it depends on. For example, industrialWorld is
    /// available once any one of winter, metro or woodlands is unlocked. A world not listed here is
    /// always available.
    /// </summary>
    public bool worldAvailable(WorldId world)
    {
        if (world == WorldId.rainbowRailWorld) { return worldIsUnlocked(WorldId.farawayWorld); }
        if (world == WorldId.grasslandsWorld) { return true; }
        if (world == WorldId.tutorialWorld) { return true; }
        if (world == WorldId.winterWorld) { return worldIsUnlocked(WorldId.grasslandsWorld); }
        if (world == WorldId.tropicalWorld) { return worldIsUnlocked(WorldId.grasslandsWorld); }
        if (world == WorldId.farmlandsWorld) { return worldIsUnlocked(WorldId.grasslandsWorld); }
        if (world == WorldId.harvestHaulWorld) { return worldIsUnlocked(WorldId.farmlandsWorld); }
        if (world == WorldId.christmasWorld) { return worldIsUnlocked(WorldId.metroWorld); }
        if (world == WorldId.industrialWorld) { return worldIsUnlocked(WorldId.winterWorld) || worldIsUnlocked(WorldId.metroWorld) || worldIsUnlocked(WorldId.woodlandsWorld); }
        if (world == WorldId.siloSafariWorld) { return worldIsUnlocked(WorldId.industrialWorld); }
        if (world == WorldId.woodlandsWorld) { return worldIsUnlocked(WorldId.tropicalWorld) || worldIsUnlocked(WorldId.industrialWorld); }
        if (world == WorldId.trunkTroubleWorld) { return worldIsUnlocked(WorldId.woodlandsWorld); }
        if (world == WorldId.metroWorld) { return worldIsUnlocked(WorldId.farmlandsWorld) || worldIsUnlocked(WorldId.industrialWorld); }
        if (world == WorldId.metroBossWorld) { return worldIsUnlocked(WorldId.metroWorld); }
        if (world == WorldId.rocketWorld) { return rocketWorldReady(); }
        if (world == WorldId.farawayWorld) { return worldIsUnlocked(WorldId.tropicalWorld); }
        if (world == WorldId.medievalPortalWorld) { return worldIsUnlocked(WorldId.farmlandsWorld); }
        if (world == WorldId.westernPortalWorld) { return worldIsUnlocked(WorldId.tropicalWorld); }
        if (world == WorldId.medievalForestWorld || world == WorldId.medievalCastleWorld || world == WorldId.medievalDragonWorld) { return worldIsUnlocked(WorldId.medievalPortalWorld); }
        if (world == WorldId.westernPrarieWorld || world == WorldId.westernDesertWorld || world == WorldId.westernMausoleumWorld) { return worldIsUnlocked(WorldId.westernPortalWorld); }
        return true;
    }

    /// <summary>
    /// Each of the five worlds must have a rating above notCompleted. The ratings are resolved
    /// through their root worlds by ratingForWorld.
    /// </summary>
    public bool rocketWorldReady()
    {
        return ratingForWorld(WorldId.rainbowRailWorld) > Rating.notCompleted &&
            ratingForWorld(WorldId.harvestHaulWorld) > Rating.notCompleted &&
            ratingForWorld(WorldId.trunkTroubleWorld) > Rating.notCompleted &&
            ratingForWorld(WorldId.metroBossWorld) > Rating.notCompleted &&
            ratingForWorld(WorldId.siloSafariWorld) > Rating.notCompleted;
    }
    #endregion
    #region Coins
    /// <summary>
    /// No clamp is applied, so spending coins earned on other devices can drive the local count
    /// negative. Local 10, cloud 50, delta -40 gives local -30 and a displayed total of 20.
    /// </summary>
    public void changeCoins(int coinsDelta)
    {
        int coins = saveFile.coins;
        coins += coinsDelta;
        saveCoins(coins);
    }
    /// <summary>
    /// The cloud stores only this device's own count, under its hashed device key.
    /// </summary>
    void saveCoins(int coins)
    {
        saveFile.coins = coins;
        saveData();
        if (cloud == null) return;
        cloud.setCoinsForThisDevice(coins);
    }
    #endregion


    #region NewLevelEditor
    /// <summary>
    /// The setter saves at once. Assigning null clears the stored level info.
    /// </summary>
    public SaveFile.JustCompletedLevel? justCompletedLevel
    {
        get
        {
            return saveFile.justCompletedLevelInfo;
        }
        set
        {
            saveFile.justCompletedLevelInfo = value;
            saveData();
        }
    }
    #endregion
}
