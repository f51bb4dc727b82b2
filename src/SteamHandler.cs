/*
 * Wraps one Facepunch.Steamworks client to grant achievements and update stats. The constructor
 * keeps the client only if it is valid; otherwise it stores null. Every public method returns
 * early or returns null without a client, so the game runs without Steam. Achievement and stat
 * names are built from fixed strings plus world or train ids.
 */
using System.IO;
using Facepunch.Steamworks;
using UnityEngine;

public class SteamHandler {

    public Client client;
    // Steam app id placeholder
    static uint clientId = 0u;

    public SteamHandler()
    {
        Config.ForUnity(Application.platform.ToString());

        // Initialize Facepunch.Steamworks
        client = new Client(clientId);

        // Are we connected to steam? Steam must be open, and we must have initialized correctly.

        // You can still use Steamworks if this returns false - but some things won't be networked.
        // For instance the user stats won't be sent to steam and the server
        if (client == null || !client.IsValid)
        {
            // Dropping an invalid client to null is what the null checks in every method rely on.
            Debug.Log("Not logged in to Steam!");
            client = null;
        }
    }

    /// <summary>
    /// Data calls this from OnApplicationQuit.
    /// </summary>
    public void dispose()
    {
        if(client != null)
            client.Dispose();
    }

    public DirectoryInfo getInstallDirectory()
    {
        if(client == null)
        {
            return null;
        }
        return client.InstallFolder;
    }

    public void setAchievementForLevel(LevelId levelId)
    {
        if (client == null)
            return;
        // Fires only for level 1 of the world whose id is 4.
        if (levelId.level == 1 && levelId.world.id == 4)
        {
            client.Achievements.Trigger("win_first_level");
        }
    }

    public void setAchievementForWorldUnlock (WorldId world)
    {
        if (client == null)
            return;
        client.Achievements.Trigger("unlock_world_" + world.id);
    }

    public void setAchievementForTrainUnlock (string trainId)
    {
        if (client == null)
            return;
        client.Achievements.Trigger("unlock_train_" + trainId);
    }

    public void setAchievementAllTrainsUnlocked ()
    {
        if (client == null)
            return;
        client.Achievements.Trigger("unlock_all_trains");
    }



    /// <summary>
    /// The world with id 3 also grants "unlock_level_editor"; every world grants its own chest
    /// achievement.
    /// </summary>
    public void setAchievementForChestUnlock (WorldId worldId)
    {
        if (client == null)
            return;
        if (worldId.id == 3)
        {
            client.Achievements.Trigger("unlock_level_editor");
        }
        client.Achievements.Trigger("unlock_chest_world_" + worldId.id);
    }

    /// <summary>
    /// Star achievements accumulate: a twoStars rating for world 3 triggers "world_3_star_1" and
    /// "world_3_star_2". World 2 also triggers "complete_world_2" whatever the rating.
    /// </summary>
    public void setAchievementForWorld (WorldId world, Rating rating)
    {
        if (client == null)
            return;
        if (world.id == 2)
        {
            client.Achievements.Trigger("complete_world_2");
        }
        if (rating >= Rating.oneStar)
        {
            client.Achievements.Trigger("world_" + world.id + "_star_1");
        }
        if (rating >= Rating.twoStars)
        {
            client.Achievements.Trigger("world_" + world.id + "_star_2");
        }
        if (rating >= Rating.threeStars)
        {
            client.Achievements.Trigger("world_" + world.id + "_star_3");
        }
    }

    /// <summary>
    /// Reads back the Steam total after adding, and triggers every threshold reached so far. A
    /// total of 1500 triggers fatalities_100 and fatalities_1000 again on each call.
    /// </summary>
    public void incrementPassengersKilled(int amount)
    {
        if (client == null)
            return;
        client.Stats.Add("stat_passenger_fatalities", amount);
        int newTotal = client.Stats.GetInt("stat_passenger_fatalities");
        if (newTotal >= 100)
        {
            client.Achievements.Trigger("fatalities_100");
        }
        if (newTotal >= 1000)
        {
            client.Achievements.Trigger("fatalities_1000");
        }
        if (newTotal >= 10000)
        {
            client.Achievements.Trigger("fatalities_10000");
        }
        if (newTotal >= 100000)
        {
            client.Achievements.Trigger("fatalities_100000");
        }
        if (newTotal >= 1000000)
        {
            client.Achievements.Trigger("fatalities_1000000");
        }
    }

    public void incrementLevelsCompleted()
    {
        if (client == null)
            return;
        client.Stats.Add("stat_levels_completed", 1);
    }

}
