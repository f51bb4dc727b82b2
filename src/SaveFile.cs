/*
 * Holds everything the game persists through BinaryFormatter: progress, unlocks, settings and
 * counters. The constructor gives every list an empty instance and sets defaults, so a new file
 * can be used without null checks on its lists. Level and world ratings are kept as lists of pairs
 * with one entry per id; the getters return null for ids with no entry. GraphicsSettings groups
 * display choices, and a 0x0 resolution means no size has been chosen yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public struct GraphicsSettings
{
    public AntialiasSetting antialias;
    public ShadowSetting shadows;
    public VSyncSetting vsync;
    public bool ambientOcclusionOn;
    public bool colorblind;
    public ResolutionSetting resolution;

    /// <summary>
    /// The 0x0 resolution never matches a real screen mode, so Data.setResolution replaces it with
    /// the current screen size.
    /// </summary>
    public static GraphicsSettings defaultSettings()
    {
        return new GraphicsSettings
        {
            antialias = AntialiasSetting.low,
            shadows = ShadowSetting.medium,
            vsync = VSyncSetting.everyFrame,
            ambientOcclusionOn = false,
            resolution = new ResolutionSetting { width = 0, height = 0 },
            colorblind = false
        };
    }

    [Serializable]
    public struct ResolutionSetting
    {
        public int width;
        public int height;

        /// <summary>
        /// True if either dimension is 0, so 1920x0 also counts as unset.
        /// </summary>
        public bool isZero()
        {
            return width == 0 || height == 0;
        }
    }

    public enum AntialiasSetting
    {
        low, medium, high
    }
    public enum ShadowSetting
    {
        off, low, medium, high, veryHigh
    }
    public enum VSyncSetting
    {
        everyFrame, everySecondFrame, none
    }

}

[Serializable]
public sealed class SaveFile
{
    // Level Rating
    public List<LevelAndRating> ratings;
    /// <summary>
    /// Data stores only root worlds here, because worldIsUnlocked maps a sub-world to its parent
    /// before checking.
    /// </summary>
    public List<WorldId> worldsUnlocked;
    public List<WorldAndRating> worldRatings;
    public List<string> trainsUnlocked;
    public List<string> pieceBundlesUnlocked;
    public bool justStarted;
    public int soundsEnabled;
    public bool music;
    public bool colorblind;
    public int skin;
    public bool levelSelectFingerShown;
    public bool rocketAnimationShown;
    /// <summary>
    /// Holds zero or one element and is read and written through selectedWorld. Null or empty means
    /// no selection.
    /// </summary>
    public WorldId[] selectedWorldRaw;
    public JustCompletedLevel? justCompletedLevelInfo;
    /// <summary>
    /// 0 means follow the system language; otherwise the value is the SystemLanguage value plus
    /// one.
    /// </summary>
    public int languageId;
    public GraphicsSettings graphics;
    public bool didPlayIntro;
    public bool didVisitEditor;
    /// <summary>
    /// Can go negative, because Data.changeCoins does not clamp.
    /// </summary>
    public int coins;
    public int fatalities;

    public SaveFile()
    {
        // Null means no level has just been completed.
        justCompletedLevelInfo = null;
        // Set up the rating
        ratings = new List<LevelAndRating>();

        // Set up the worlds
        worldsUnlocked = new List<WorldId>();

        // Set ratings for world
        worldRatings = new List<WorldAndRating>();

        trainsUnlocked = new List<string>();
        pieceBundlesUnlocked = new List<string>();


        justStarted = true;
        soundsEnabled = 0;
        music = true;
        colorblind = false;
        skin = 0;
        levelSelectFingerShown = false;
        rocketAnimationShown = false;
        selectedWorld = null;
        languageId = 0;
        didPlayIntro = false;
        didVisitEditor = false;
        coins = 0;
        fatalities = 0;
        graphics = GraphicsSettings.defaultSettings();
    }

    [Serializable]
    public struct LevelAndRating
    {
        public LevelId level;
        public Rating rating;
    }

    [Serializable]
    public struct WorldAndRating
    {
        public WorldId world;
        public Rating rating;
    }

    [Serializable]
    public struct JustCompletedLevel
    {
        public LevelId levelId;
        public Rating previousRating;
    }

    public WorldId? selectedWorld
    {
        get { return (selectedWorldRaw == null || selectedWorldRaw.Length <= 0) ? (WorldId?)null : selectedWorldRaw[0]; }
        set
        {
            // Assigning null stores a null array; otherwise a one-element array is stored.
            selectedWorldRaw = value == null ? null : new WorldId[] { value.Value };
        }
    }

    /// <summary>
    /// Linear scan using LevelId equality. Data turns a null result into notCompleted.
    /// </summary>
    public Rating? getLevelRating(LevelId level)
    {

        for (int i = 0; i < ratings.Count; i++)
        {

            if (ratings[i].level == level)
            {
                return ratings[i].rating;
            }
        }
        return null;
    }
    /// <summary>
    /// An upsert that keeps one entry per level. Because the list holds structs, the whole element
    /// is replaced rather than edited in place.
    /// </summary>
    public void setLevelRating(LevelId level, Rating rating)
    {
        LevelAndRating lar;
        lar.level = level;
        lar.rating = rating;
        for (int i = 0; i < ratings.Count; i++)
        {
            if (ratings[i].level == level)
            {
                ratings[i] = lar;
                return;
            }
        }
        ratings.Add(lar);
    }
    public Rating? getWorldRating(WorldId world)
    {

        for (int i = 0; i < worldRatings.Count; i++)
        {

            if (worldRatings[i].world == world)
            {
                return worldRatings[i].rating;
            }
        }
        return null;
    }
    /// <summary>
    /// Same upsert as setLevelRating, keyed by world.
    /// </summary>
    public void setWorldRating(WorldId world, Rating rating)
    {
        WorldAndRating lar;
        lar.world = world;
        lar.rating = rating;
        for (int i = 0; i < worldRatings.Count; i++)
        {
            if (worldRatings[i].world == world)
            {
                worldRatings[i] = lar;
                return;
            }
        }
        worldRatings.Add(lar);
    }
}
