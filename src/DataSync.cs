/*
 * Merges the local save held by Data with a string key-value cloud store reached through
 * CloudInterface. DefaultCloud, the only store built here, keeps nothing, returns null for every
 * key and never reports updates. syncGameState handles level ratings, then world unlocks and
 * ratings, then train unlocks, then coins, and finally asks Data to refresh the depot. Unlocks
 * merge as a union and ratings keep the higher side. Local changes go through Data's setters,
 * which also save to disk. Coins are kept per hashed device id, and the sum for the other devices
 * is cached in PlayerPrefs for Data.loadCoins.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


public sealed class DefaultCloud : CloudInterface
{
        public void setCloudValue(string key, string value)
        {

        }

        public string cloudValue(string key)
        {
            return null;
        }

        public bool hasCloudUpdates()
        {
            return false;
        }
}

public sealed class DataSync
{
    Data data;
    CloudInterface cloud;

    public DataSync(Data data, CloudInterface cloud)
    {
        this.data = data;
        this.cloud = cloud;
    }
    
    /// <summary>
    /// This always pairs Data with DefaultCloud.
    /// </summary>
    public static DataSync getPlatformSpecificCloud(Data data)
    {
        return new DataSync(data, new DefaultCloud());
    }

    public void syncGameState ()
    {
        syncLevelRatings();
        syncWorldStatus();
        syncTrains();
        syncCoins();
        data.didUpdate();
    }

    public bool hasCloudUpdates()
    {
        return cloud.hasCloudUpdates();
    }

    #region WorldStatusSync
    void syncWorldStatus()
    {
        foreach (var worldId in WorldId.allWorlds())
        {
            syncWorldStatusUnlocked(worldId);
            syncWorldStatusRating(worldId);
        }
    }

    void syncWorldStatusUnlocked(WorldId worldId)
    {
        bool localIsUnlocked = data.worldIsUnlocked(worldId);
        // Only the exact string "true" counts as unlocked. A missing key returns null and reads as
        // locked.
        bool cloudIsUnlocked = cloud.cloudValue("world_unlocked_" + worldId.id) == "true";
        if (localIsUnlocked && !cloudIsUnlocked)
        {
            cloud.setCloudValue("world_unlocked_" + worldId.id, "true");
        } else if (cloudIsUnlocked && ! localIsUnlocked)
        {
            // Going through Data saves locally, echoes the unlock back to the cloud and triggers
            // the Steam achievement.
            data.setWorldUnlocked(worldId);
        }
    }

    void syncWorldStatusRating(WorldId worldId)
    {
        Rating localRating = data.ratingForWorld(worldId);
        string cloudRatingString = cloud.cloudValue("world_rating_" + worldId.id);
        // Nothing is stored in the cloud yet, so the local rating is uploaded as its integer
        // value.
        if (string.IsNullOrEmpty(cloudRatingString))
        {
            cloud.setCloudValue("world_rating_" + worldId.id, "" + (int)localRating);
            return;
        }
        int intValue;
        if (!int.TryParse(cloudRatingString, out intValue))
        {
            // A non-numeric cloud value is not merged; the local rating is saved again through
            // Data.
            data.setRatingForWorld(worldId, localRating);
            return;
        }
        Rating cloudRating = (Rating)intValue;
        // The higher rating wins. Cloud 2 with local 1 raises the local rating to 2; local 3 with
        // cloud 2 overwrites the cloud value with "3".
        if (cloudRating > localRating)
        {
            data.setRatingForWorld(worldId, cloudRating);
        } else if (localRating > cloudRating)
        {
            cloud.setCloudValue("world_rating_" + worldId.id, ""+(int)localRating);
        }
    }
    #endregion
    #region LevelRatings
    void syncLevelRatings ()
    {
        int levelsCount = data.worldController.levels.Length;
        for (int i = 0; i < levelsCount; i++)
        {
            LevelId levelId = data.worldController.levels[i].levelId;
            // Uses LevelId.ToString, so world 4 level 1 gives the key "level_rating_4-1".
            string key = "level_rating_" +levelId.ToString();
            Rating localRating = data.getRating(levelId);
            string cloudRatingValue = cloud.cloudValue(key);
            if (cloudRatingValue == null)
            {
                cloud.setCloudValue(key, ""+(int)localRating);
            } else
            {
                // Unlike the world ratings, this expects an integer string, and int.Parse throws
                // on anything else.
                Rating cloudRating = (Rating)int.Parse(cloudRatingValue);
                if (cloudRating > localRating)
                {
                    // setRating also writes the same value back to the cloud.
                    data.setRating(levelId, cloudRating);
                } else if (localRating > cloudRating)
                {
                    cloud.setCloudValue(key, "" + (int)localRating);
                }
            }
        }
    }
    #endregion
    #region Trains
    void syncTrains()
    {
        TrainInfo[] trains = data.trainsController.trains;
        foreach (var train in trains)
        {
            bool localIsUnlocked = data.isTrainUnlocked(train.id);
            bool cloudIsUnlocked = cloud.cloudValue("train_unlocked_" + train.id) == "true";
            if (localIsUnlocked && !cloudIsUnlocked)
            {
                cloud.setCloudValue("train_unlocked_" + train.id, "true");
            } else if (cloudIsUnlocked && !localIsUnlocked)
            {
                data.setTrainUnlocked(train.id);
            }
        }
    }
    #endregion
    #region Coins
    /// <summary>
    /// Example: devices A (this one, cloud 10, local 15), B 20 and C 5. A is rewritten to 15, the
    /// sum for the others is 25, and loadCoins shows 40.
    /// </summary>
    void syncCoins()
    {
        string deviceID = this.deviceID();
        int sum = 0;
        bool updatedForThisDevice = false;
        string[] devices = getDevices();
        foreach (var device in devices)
        {
            string rawVal = cloud.cloudValue("coins_" + device);
            // Skips devices with no stored value, including the empty first entry that
            // registerDeviceIfNeeded leaves at the start of the list.
            if (rawVal == null) continue;
            int value;
            if (! int.TryParse(rawVal, out value)) continue;
            if (device == deviceID)
            {
                if (value != data.getSaveFile().coins)
                {
                    registerDeviceIfNeeded();
                    cloud.setCloudValue("coins_" + this.deviceID(), ""+data.getSaveFile().coins);
                    updatedForThisDevice = true;
                }
            } else
            {
                sum += value;
            }
        }
        // Ensures this device is registered and has a current entry even when it was missing from
        // the list or already matched.
        if (! updatedForThisDevice)
        {
            registerDeviceIfNeeded();
            cloud.setCloudValue("coins_" + this.deviceID(), "" + data.getSaveFile().coins);
        }
        // Only the other devices' total is cached. This device's coins come from the local save.
        PlayerPrefs.SetInt("coins_cloud", sum);

    }

    /// <summary>
    /// Parses a "coins-time" pair such as "120-300", giving 120 with time 300. Any part count other
    /// than two, or a part that is not an integer, yields 0 with time 0.
    /// </summary>
    int getCloudCoins(string raw, out int time)
    {
        string[] parts = raw.Split('-');
        if (parts.Length != 2)
        {
            time = 0;
            return 0;
        }
        int coins;
        if (! int.TryParse(parts[0], out coins))
        {
            time = 0;
            return 0;
        }
        if (! int.TryParse(parts[1], out time))
        {
            time = 0;
            return 0;
        }
        return coins;

    }

    /// <summary>
    /// Stable for as long as SystemInfo.deviceUniqueIdentifier stays the same on this device.
    /// </summary>
    string deviceID()
    {
        return hashedString(SystemInfo.deviceUniqueIdentifier);
    }

    void registerDeviceIfNeeded()
    {
        string deviceId = deviceID();
        // With no stored list, raw is "". Split gives one empty entry, nothing matches, and the
        // new value becomes "-" followed by the id.
        string raw = cloud.cloudValue("devices") ?? "";
        string[] devices = raw.Split('-');
        foreach (string d in devices)
        {
            if (d == deviceId)
            {
                return;
            }
        }
        // Base64 device ids never contain '-', so the separator cannot split an id.
        string value = raw + "-" + deviceId;
        cloud.setCloudValue("devices", value);
    }

    /// <summary>
    /// Returns an empty array when no device list has been stored.
    /// </summary>
    string[] getDevices()
    {
        string value = cloud.cloudValue("devices");
        if (value == null)
        {
            return new string[0];
        }
        return value.Split('-');
    }
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 when the key has never been set.
    /// </summary>
    public int cloudCoins
    {
        get
        {
            return PlayerPrefs.GetInt("coins_cloud");
        }
        set
        {
            PlayerPrefs.SetInt("coins_cloud", value);
        }
    }
    int coinsTime
    {
        get
        {
            return PlayerPrefs.GetInt("coinstime");
        }
        set
        {
            PlayerPrefs.SetInt("coinstime", value);
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// These push single changes straight to the cloud without reading it first.
    /// </summary>
    public void setCoinsForThisDevice (int coins)
    {
        cloud.setCloudValue("coins_" + deviceID(), ""+coins);
    }

    public void setWorldUnlocked(WorldId world)
    {
        cloud.setCloudValue("world_unlocked_" + world.id, "true");
    }

    public void setWorldCompleted(WorldId world)
    {
        cloud.setCloudValue("world_completed_" + world.id, "true");
    }

    public void setTrainUnlocked(string trainId)
    {
        cloud.setCloudValue("train_unlocked_" + trainId, "true");
    }

    public void setLevelRating(LevelId level, Rating rating)
    {
        cloud.setCloudValue("level_rating_" + level.ToString(), "" + (int)rating);
    }
    #endregion
    #region Utilities
    /// <summary>
    /// UTF-8 bytes are hashed with MD5 and Base64-encoded, so the 16-byte hash always becomes a
    /// 24-character string.
    /// </summary>
    string hashedString(string str)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] inputBytes = encoding.GetBytes(str);
        byte[] hash = hashing.ComputeHash(inputBytes);
        return System.Convert.ToBase64String(hash);
    }
    #endregion
    /// <summary>
    /// A single hash instance reused for every device id.
    /// </summary>
    MD5CryptoServiceProvider hashing = new MD5CryptoServiceProvider();
}
