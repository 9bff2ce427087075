/*
 * Holds player progress in static fields shared by all scripts and runs a life timer that grants
 * one life per 10 minutes, up to MAX_LIVES (20). Start loads the saved data, then credits lives
 * earned while the game was closed; after that, Update checks every frame. CHANGE_LIFE_TIMESTAMP
 * marks the start of the current interval, and spending a life from full restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    private static StatsManager _instance;

    // Public static variables
    public static int TOTAL_SCORE, LEVELS_COMPLETED, LIVES;
    public static List<int> LEVEL_HIGHSCORES;
    public static int CRYSTALS;
    public static bool STARTER_PROMO;
    // Public variables
    public static int MAX_LIVES = 20;

    // Private variables
    private int amountOfIntervalsPassed;
    public static DateTime CHANGE_LIFE_TIMESTAMP;
    private static TimeSpan newLifeInterval = new System.TimeSpan(0, 10, 0);
    public static TimeSpan REMAINING_TIME;

    // Object references
    public DataManager dataManager;

    private void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        } else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        dataManager.Load();
        CheckForTimeForLives(true);
    }

    void Update()
    {
        UpdateTimeForLives();
    }

    /// <summary>
    /// Sums all level highscores into TOTAL_SCORE, e.g. [120, 80] gives 200.
    /// </summary>
    private void UpdateKarma()
    {
        int tempTotal = 0;
        for (int i = 0; i < LEVEL_HIGHSCORES.Count; i++)
        {
            tempTotal += LEVEL_HIGHSCORES[i];

        }

        TOTAL_SCORE = tempTotal;
    }

    public void AddLives(int Amount)
    {
        // Dropping below full starts a fresh 10-minute interval; below full, the running interval
        // continues.
        if (LIVES == MAX_LIVES && Amount < 0)
        {
            CHANGE_LIFE_TIMESTAMP = DateTime.UtcNow;
        }
        LIVES += Amount;
        dataManager.Save();
    }

    public void SaveLevelHighscore(int level, int highscore)
    {
        // Levels are 1-based, so level 3 uses index 2. A replayed level keeps the higher score. A
        // new level must be LEVELS_COMPLETED + 1 so that Add lands at index level - 1, and it also
        // grants 10 crystals.
        if (level <= LEVELS_COMPLETED)
        {
            // check if highscore is higher than highscore of that level
            int LevelHighScore = LEVEL_HIGHSCORES[level - 1];
            if(highscore > LevelHighScore)
            {
                LEVEL_HIGHSCORES[level - 1] = highscore;
            }
            UpdateKarma();
            dataManager.Save();
        } else
        {
            // fill in new array
            LEVELS_COMPLETED = level;
            LEVEL_HIGHSCORES.Add(highscore);
            CRYSTALS += 10;
            UpdateKarma();
            dataManager.Save();
        }
    }

    private void UpdateTimeForLives()
    {
        if (LIVES < MAX_LIVES)
        {
            TimeSpan ts = DateTime.UtcNow - CHANGE_LIFE_TIMESTAMP;
            // REMAINING_TIME is kept for display; once it goes negative, a life is due.
            StatsManager.REMAINING_TIME = newLifeInterval - ts;

            // CheckForTimeForLives credits the due life and rebases the timestamp, and AddLives(0)
            // changes nothing except to trigger a save.
            if (REMAINING_TIME < new TimeSpan(0, 0, 0))
            {
                // reset time
                CheckForTimeForLives(false);

                // change artificialy
                AddLives(0);
            }
        }
    }

    private void CheckForTimeForLives(bool onStart)
    {
        if (LIVES < MAX_LIVES)
        {
            amountOfIntervalsPassed = 0;

            TimeSpan ts = DateTime.UtcNow - CHANGE_LIFE_TIMESTAMP;
            try
            {
                // Example: 25 minutes since the timestamp gives floor(1500 / 600) = 2 lives. The
                // timestamp then moves to 5 minutes ago, so the leftover time counts toward the
                // next life.
                double x = Math.Floor(ts.TotalSeconds / newLifeInterval.TotalSeconds);
                amountOfIntervalsPassed = Convert.ToInt32(x);
                CHANGE_LIFE_TIMESTAMP = DateTime.UtcNow - TimeSpan.FromSeconds(ts.TotalSeconds - (newLifeInterval.TotalSeconds * amountOfIntervalsPassed));
            }
            catch (OverflowException)
            {
                // If the interval count does not fit in an int, lives are simply filled.
                LIVES = MAX_LIVES;
            }

            LIVES += amountOfIntervalsPassed;
            if (LIVES >= MAX_LIVES) {
                LIVES = MAX_LIVES;
            }

            // Only the start-up call saves here; the per-frame path saves through AddLives(0).
            if (onStart)
            {
                dataManager.Save();
            }
        }
    }

    public static void AddToCrystals(int num)
    {
        CRYSTALS += num;
    }
}
