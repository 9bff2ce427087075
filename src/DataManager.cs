/*
 * Keeps one persistent DataManager that moves player progress between StatsManager's static fields
 * and a binary file in the app's persistent data folder. Save copies the stats into a PlayerData
 * object, overwrites the file, and pushes the same stats to the server through DatabaseManager
 * when signed in. Load reads the file back into StatsManager, or on first run fills in starting
 * values and writes them out at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


public class DataManager : MonoBehaviour
{
    public DatabaseManager databaseManager;

    static DataManager _instance;

    /// <summary>
    /// The first instance is kept. Later copies destroy their own GameObject so only one manager
    /// handles saves.
    /// </summary>
    void Awake()
    {
        if (!_instance)
            _instance = this;
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public void Save()
    {
        BinaryFormatter binaryForm = new BinaryFormatter();
        // File.Create truncates any existing file, so each save fully replaces the previous one.
        FileStream fileStream = File.Create(Application.persistentDataPath + "/playerInfo.dat");

        PlayerData _data = new PlayerData();

        _data.TOTAL_SCORE = StatsManager.TOTAL_SCORE;
        _data.LEVELS_COMPLETED = StatsManager.LEVELS_COMPLETED;
        _data.LIVES = StatsManager.LIVES;
        _data.LEVEL_HIGHSCORES = StatsManager.LEVEL_HIGHSCORES;
        _data.TIME_STAMP_LIFECHANGE = StatsManager.CHANGE_LIFE_TIMESTAMP;
        _data.STARTER_PROMO = StatsManager.STARTER_PROMO;
        _data.CRYSTALS = StatsManager.CRYSTALS;

        binaryForm.Serialize(fileStream, _data);

        fileStream.Close();

        // Remote sync happens only after the local write, and only for an authenticated session.
        if (GameSparks.Core.GS.Authenticated)
            databaseManager.SaveData();

    }

    public void Load()
    {
        
        if(File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            BinaryFormatter binaryForm = new BinaryFormatter();
            FileStream fileStream = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);

            PlayerData _data;
            // The finally block closes the stream even if deserialization throws. The exception
            // still escapes, and StatsManager is left unchanged.
            try
            {
                _data = (PlayerData)binaryForm.Deserialize(fileStream);
            }
            finally
            {
                fileStream.Close();
            }

            StatsManager.TOTAL_SCORE = _data.TOTAL_SCORE;
            StatsManager.LEVELS_COMPLETED = _data.LEVELS_COMPLETED;
            StatsManager.LIVES = _data.LIVES;
            StatsManager.LEVEL_HIGHSCORES = _data.LEVEL_HIGHSCORES;
            StatsManager.CHANGE_LIFE_TIMESTAMP = _data.TIME_STAMP_LIFECHANGE;
            StatsManager.STARTER_PROMO = _data.STARTER_PROMO;
            StatsManager.CRYSTALS = _data.CRYSTALS;
        } 
        else // New player
        {
            // New player defaults are 10 lives, 100 crystals, no high scores and a life-change
            // stamp of the current UTC time. They go into StatsManager and are written to disk
            // straight away.
            BinaryFormatter binaryForm = new BinaryFormatter();
            FileStream fileStream = File.Create(Application.persistentDataPath + "/playerInfo.dat");

            PlayerData newPlayer = new PlayerData();

            newPlayer.TOTAL_SCORE = 0;
            newPlayer.LEVELS_COMPLETED = 0;
            newPlayer.LIVES = 10;
            newPlayer.LEVEL_HIGHSCORES = new List<int>();
            newPlayer.CRYSTALS = 100;
            newPlayer.STARTER_PROMO = false;
            newPlayer.TIME_STAMP_LIFECHANGE = System.DateTime.UtcNow;

            StatsManager.TOTAL_SCORE = newPlayer.TOTAL_SCORE;
            StatsManager.LEVELS_COMPLETED = newPlayer.LEVELS_COMPLETED;
            StatsManager.LIVES = newPlayer.LIVES;
            StatsManager.LEVEL_HIGHSCORES = newPlayer.LEVEL_HIGHSCORES;
            StatsManager.CHANGE_LIFE_TIMESTAMP = newPlayer.TIME_STAMP_LIFECHANGE;
            StatsManager.STARTER_PROMO = newPlayer.STARTER_PROMO;
            StatsManager.CRYSTALS = newPlayer.CRYSTALS;

            

            binaryForm.Serialize(fileStream, newPlayer);

            fileStream.Close();
        }
    }
}

/// <summary>
/// Serializable is needed for BinaryFormatter. Its public fields are also what JsonUtility writes
/// in DatabaseManager.
/// </summary>
[System.Serializable]
class PlayerData
{
    public int TOTAL_SCORE;
    public int LEVELS_COMPLETED;
    public int LIVES;
    public System.DateTime TIME_STAMP_LIFECHANGE;
    public int CRYSTALS;
    /// <summary>
    /// Neither Save nor Load here sets this flag. DatabaseManager fills it from its own one-shot
    /// field when sending data.
    /// </summary>
    public bool JUST_SYNCED;
    public List<int> LEVEL_HIGHSCORES;
    public bool STARTER_PROMO;

}
