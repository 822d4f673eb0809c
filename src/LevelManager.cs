/*
 * Singleton that owns the session's fixed list of levels, built in Start, and the level chosen for
 * play. Other scripts reach it through the static instance set in Awake, but the list stays empty
 * until Start has run. CompleteLevel, CompleteCurrentLevel and PlayLevel set a flag on a Level and
 * save that level's file straight away. Lookups by id never return null; an unknown id yields a
 * fresh placeholder Level.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever LevelManager awakes last is the one every caller sees.
    /// </summary>
    public static LevelManager instance;
    private Level currentLevel;

    List<Level> levels = new List<Level>();

    /// <summary>
    /// Used as id, name and description key of the placeholder that FindLevelById builds when no
    /// level matches.
    /// </summary>
    const string nullId = "null";

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Each Level constructor reads its own save file, so building the list also loads all
        // saved progress.
        AddLevels();
    }

    public void SetCurrentLevel(Level lvl)
    {
        currentLevel = lvl;
    }

    public Level GetCurrentLevel()
    {
        return currentLevel; 
    }

    public GameObject GetCurrentLevelPrefab()
    {
        // Needs SetCurrentLevel to have been called first; currentLevel starts as null.
        return currentLevel.GetLevelPrefab();
    }

    private void AddLevels()
    {

        // List order is the menu order. Arguments are id, displayed name, description key, type,
        // speed, target count (cubes to collect or skips to make), camera angle and whether the
        // player rotates.
        levels.Add(new Level("level1", "1", "reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("belrovio-mario", "2", "collect_level", LevelType.Coins, 1.05f, 5, 37f, true));
        levels.Add(new Level("level2", "3", "reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("testlevel-wigglereverse", "4", "skip_level", LevelType.Skips, 1.15f, 2, 37f, true));
        levels.Add(new Level("testlevel-toggles", "5", "reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("testlevel-circles-collect", "6", "collect_level", LevelType.Coins, 0.9f, 12, 31f, false));
        levels.Add(new Level("testlevel-spiral", "7", "skip_level", LevelType.Skips, 1f, 3, 35f, true));
        levels.Add(new Level("testlevel-jumps", "8", "reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));

        levels.Add(new Level("belrovio-collect", "9", "collect_level", LevelType.Coins, 1.1f, 15, 34f, true));
        levels.Add(new Level("belrovio-skip", "10", "skip_level", LevelType.Skips, 1.1f, 7, 37f, true));
        levels.Add(new Level("belrovio-thins", "11", "reach_end_level", LevelType.ReachEnd, 1.1f, 1, 37f, true));
        levels.Add(new Level("belrovio-skip2", "12","skip_level", LevelType.Skips, 1.3f, 9, 37f, true));
        levels.Add(new Level("testlevel-parallels", "13", "reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("belrovio-lines", "14", "collect_level", LevelType.Coins, 1f, 7, 37f, true));
        levels.Add(new Level("belrovio-skip-thin", "15","reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("belrovio-timed", "16","race_level", LevelType.Race, 1.4f, 1, 37f, true));
        levels.Add(new Level("collect-chain", "17","collect_level", LevelType.Coins, 1.2f, 30, 37f, true));
        levels.Add(new Level("belrovio-sloper", "18","reach_end_level", LevelType.ReachEnd, 1f, 1, 37f, true));
        levels.Add(new Level("ThinningCirclesCollect", "19","collect_level", LevelType.Coins, 1.2f, 11, 32f, false));
        levels.Add(new Level("belrovio-skip-thin-2", "20","skip_level", LevelType.Skips, 1.25f, 4, 37f, true));
        levels.Add(new Level("belrovio-segments", "21","reach_end_level", LevelType.ReachEnd, 1.25f, 1, 37f, true));
        levels.Add(new Level("SingleCubeChallengeCollect", "22","collect_level", LevelType.Coins, 1.05f, 1, 34f, true));
        levels.Add(new Level("belrovio-race2", "23","race_level", LevelType.Race, 1.3f, 1, 37f, true));
        levels.Add(new Level("SquareSpiral", "24","reach_end_level", LevelType.ReachEnd, 1.25f, 1, 37f, false));
        levels.Add(new Level("CircleSticksLayeredCollect", "25","collect_level", LevelType.Coins, 1.25f, 8, 32f, false));
    }

    /// <summary>
    /// For an unknown id the flag is set and saved on the placeholder, so its file is written under
    /// nullId and no real level changes.
    /// </summary>
    public void CompleteLevel(string id)
    {
        Level levelToComplete = FindLevelById(id);
        levelToComplete.isCompleted = true;
        levelToComplete.Save();
    }

    public void CompleteCurrentLevel()
    {
        currentLevel.isCompleted = true;
        currentLevel.Save();
    }

    public void PlayLevel(string id)
    {
        Level levelToPlay = FindLevelById(id);
        levelToPlay.hasPlayed = true;
        levelToPlay.Save();
    }

    public float GetCompletedPercent()
    {
        int completed = 0;
        foreach(Level level in levels)
        {
            if (level.isCompleted)
                completed++;
        }

        // Fraction from 0 to 1, for example 5 of 25 completed gives 0.2. Before Start fills the
        // list this is 0/0 in float math, which gives NaN.
        return (1f * completed) / levels.Count;
    }

    public int GetNumberCompleted()
    {
        int completed = 0;
        foreach (Level level in levels)
        {
            if (level.isCompleted)
                completed++;
        }

        return completed; 
    }

    /// <summary>
    /// True as soon as any level has not been played yet.
    /// </summary>
    public bool HasNewLevels()
    {
        foreach (Level level in levels)
        {
            if (!level.hasPlayed)
                return true;
        }
        return false;
    }

    public Level GetLevel(string id)
    {
        return FindLevelById(id);
    }

    public List<Level> GetAllLevels()
    {
        // Returns the live list, not a copy, so callers share it with this manager.
        return levels;
    }

    public void SaveLevel(string id)
    {
        Level levelToSave = FindLevelById(id);
        levelToSave.Save();
    }

    /// <summary>
    /// Linear scan where the first match wins. Each miss builds a new placeholder, whose
    /// constructor also runs localization and tries to load a file named after nullId.
    /// </summary>
    private Level FindLevelById(string id)
    {
        foreach(Level level in levels)
        {
            if (level.id == id)
                return level;
        }

        return new Level(nullId, nullId, nullId,LevelType.Null);
    }


    // Update is called once per frame
    void Update()
    {
        
    }
}
