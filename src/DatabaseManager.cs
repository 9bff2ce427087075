/*
 * Syncs player progress with GameSparks and posts scores to a GameSparks leaderboard and to
 * Facebook. LoadData first loads the local file, then fetches the server copy. For an unknown
 * player it grants a one-time 500-crystal bonus and saves. Otherwise it merges server and local
 * values, taking the higher score and level count, and saves only when something changed. SaveData
 * sends the current stats as JSON and then submits scores. Because DataManager.Save calls SaveData
 * when signed in, any save in the merge also goes back to the server.
 */
using Facebook.Unity;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DatabaseManager : MonoBehaviour
{

    public DataManager dataManager;

    static DatabaseManager _instance;

    /// <summary>
    /// Static and reset only in Awake, so the new-user bonus is granted at most once per run even
    /// if LoadData runs again.
    /// </summary>
    public static bool LOGIN_NEW_USER;
    bool justSynced;

    void Awake()
    {
        if (!_instance)
            _instance = this;
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        LOGIN_NEW_USER = false;


    }

    public void SaveData()
    {
        PlayerData playerData = new PlayerData();
        playerData.TOTAL_SCORE = StatsManager.TOTAL_SCORE;
        playerData.LEVELS_COMPLETED = StatsManager.LEVELS_COMPLETED;
        playerData.CRYSTALS = StatsManager.CRYSTALS;
        playerData.LEVEL_HIGHSCORES = StatsManager.LEVEL_HIGHSCORES;
        playerData.STARTER_PROMO = StatsManager.STARTER_PROMO;
        // Read once, then cleared: only the first SaveData after a crystal overwrite from the
        // server sends JUST_SYNCED as true.
        playerData.JUST_SYNCED = justSynced;
        justSynced = false;

        // Lives and the life-change stamp are not copied into this object, so the server copy does
        // not include them.
        string data = JsonUtility.ToJson(playerData);

        new LogEventRequest().SetEventKey("SAVE_PLAYER").SetEventAttribute("DATA", data).Send((response) =>
        {

        });

        SetHighScoreOnLeaderboard();
    }

    public void LoadData()
    {
        // Local stats must be loaded before the server reply arrives, because the merge below
        // compares against them.
        dataManager.Load();

        new LogEventRequest().SetEventKey("LOAD_PLAYER").Send((response) =>
        {
            if (!response.HasErrors)
            {
                GSData player_Data = response.ScriptData.GetGSData("player_Data");

                // Null player data means the server has no record: the player gets a 500-crystal
                // bonus, the first-login flag, a save, a reward stamp and a score submission.
                if(player_Data == null)
                {
                    if (LOGIN_NEW_USER)
                        return;

                    // New user

                    StatsManager.CRYSTALS = StatsManager.CRYSTALS + 500;

                    // With this flag set, later syncs keep the local crystal count instead of
                    // taking the server's.
                    PlayerPrefs.SetInt("FIRST_TIME_LOGIN", 1); // set long sync flag

                    Debug.Log("NEW USER YAY!");

                    dataManager.Save(); // save first time login

                    SetDRTimeStamp();

                    SetHighScoreOnLeaderboard();

                    LOGIN_NEW_USER = true;

                    return;
                }

                string playerDataString = player_Data.GetString("playerDATA");

                PlayerData playerDataObj = JsonUtility.FromJson<PlayerData>(playerDataString);

                // Sync data

                bool isDataDirty = false;

                // DATA SYNC RULE HIGH SCORE WINS

                // Total Score

                if (playerDataObj.TOTAL_SCORE > StatsManager.TOTAL_SCORE)
                {
                    StatsManager.TOTAL_SCORE = playerDataObj.TOTAL_SCORE;
                    isDataDirty = true;
                }
                
                // Level Completed

                if (playerDataObj.LEVELS_COMPLETED > StatsManager.LEVELS_COMPLETED)
                {
                    StatsManager.LEVELS_COMPLETED = playerDataObj.LEVELS_COMPLETED;
                    isDataDirty = true;
                }

                // Level highscores

                if (playerDataObj.LEVEL_HIGHSCORES.Count >= StatsManager.LEVEL_HIGHSCORES.Count)
                {
                    if(playerDataObj.LEVEL_HIGHSCORES.Count != StatsManager.LEVEL_HIGHSCORES.Count)
                        isDataDirty = true;

                    for (int i = 0; i < StatsManager.LEVEL_HIGHSCORES.Count; i++)
                        if (StatsManager.LEVEL_HIGHSCORES[i] > playerDataObj.LEVEL_HIGHSCORES[i])
                            playerDataObj.LEVEL_HIGHSCORES[i] = StatsManager.LEVEL_HIGHSCORES[i]; // HIGHER SCORE PER LEVEL

                    StatsManager.LEVEL_HIGHSCORES = playerDataObj.LEVEL_HIGHSCORES;
                }

                // Crystals
                
                // Check First Time players Pref Flag

                if(PlayerPrefs.GetInt("FIRST_TIME_LOGIN") != 1)
                {
                    StatsManager.CRYSTALS = playerDataObj.CRYSTALS;
                    isDataDirty = true;
                    justSynced = true;


                    PlayerPrefs.SetInt("FIRST_TIME_LOGIN", 1); // set long sync flag
                }
                else if(playerDataObj.CRYSTALS != StatsManager.CRYSTALS)
                {
                    isDataDirty = true;
                }

                // SAVE IF DATA IS DIRTY

                if(isDataDirty)
                {
                    // Save writes the file and, while authenticated, calls SaveData, which sends
                    // the merged data to the server.
                    dataManager.Save();
                }

            }
            else
            {
                Debug.Log("Error loading player data");
            }
        });
    }

    public void SetDRTimeStamp()
    {
        new LogEventRequest().SetEventKey("DAILY_REWARD_SET").SetEventAttribute("TIMESTAMP", 0).Send((response) =>
        {
            if (!response.HasErrors)
            {

            }
            else
            {

            }
        });
    }

    public void SetHighScoreOnLeaderboard()
    {
        new LogEventRequest().SetEventKey("SUBMIT_SCORE").SetEventAttribute("SCORE", StatsManager.TOTAL_SCORE).SetEventAttribute("LEVELS_COMPLETED", StatsManager.LEVELS_COMPLETED).Send((response) =>
        {
            if (!response.HasErrors)
            {

            }
            else
            {

            }
        });

        // Set FB personal score

        if(FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
        {
            SetScores(StatsManager.LEVELS_COMPLETED);
        }
    }

    // Set scores only on facebook

    public void SetScores(int newScore, Action callback = null)
    {
        Dictionary<string, string> scores = new Dictionary<string, string>();
        scores["score"] = newScore.ToString();

        FB.API("/me/scores", Facebook.Unity.HttpMethod.POST, (result) =>
        {
            if (result.Error != null)
            {
                Debug.LogError(result.Error);
                return;
            }

            Debug.Log("Score submit result " + result.RawResult);

            if(callback != null)
            {
                callback();
            }


        }, scores);
    }

}
