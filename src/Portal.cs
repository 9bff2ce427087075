/*
 * The end-of-level portal. When the player enters with every kid saved and the stage not frozen,
 * it takes away control, plays effects, pulls the player in, saves a score and records tutorial
 * progress in the FIRST_TIME PlayerPref. SuckPlayer freezes the stage and pulls the player into
 * the portal over about half a second. It then loads the next tutorial scene, returns to scene 1
 * after the last tutorial, or shows the win panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Portal : MonoBehaviour {

    public GameObject player;
    public GameObject playerLight;
    public VirtualJoystick virtualJoystick;
    public GameObject winPanel;
    public StageManager stageManager;

    private TimeLabel timeLabel;
    private StatsManager statsManager;
    private Animator animator;

    private LevelManager levelManager;

    private AudioSource audioSource;

    private void Awake()
    {
        animator = gameObject.GetComponent<Animator>();
        statsManager = GameObject.Find("StatsManager").GetComponent<StatsManager>();
        levelManager = GameObject.Find("Level Manager").GetComponent<LevelManager>();
        timeLabel = GameObject.Find("TimeLabel").GetComponent<TimeLabel>();

        audioSource = GetComponent<AudioSource>();
        audioSource.volume = AudioScript.SFX_LEVEL;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // All three must hold: every kid saved, stage not frozen, and the colliding object tagged
        // Player.
        if (Player.KID_COUNT == StageManager.NUMBER_OF_KIDS_TO_SAVE && !StageManager.GAME_FREEZE && col.tag == "Player")
        {
            audioSource.Play();

            VirtualJoystick.CAN_MOVE = false;
            // Turning off the player's collider stops its hazard triggers during the exit
            // animation.
            player.GetComponent<CircleCollider2D>().enabled = false;
            player.transform.GetChild(0).gameObject.SetActive(false);
            player.GetComponent<Animator>().enabled = false;

            // Playerlight particle
            GameObject playerLight_Particle = Instantiate(playerLight, transform.position, Quaternion.identity);
            playerLight_Particle.transform.position = player.transform.position;

            // A coroutine runs up to its first yield at once, so GAME_FREEZE is already true here;
            // any later GameOver call returns early.
            StartCoroutine(SuckPlayer());


            // == Score from level and elapsed time
            // Score = floor((level / 2 + 100) × 0.981^time), using integer division. For example,
            // level 10 with GetTime() of 30 gives floor(105 × 0.562) = 59.
            int score = Mathf.FloorToInt(((levelManager.CurrentLevel() / 2) + 100) * Mathf.Pow(0.981f, timeLabel.GetTime()));

            if(score < 0)
            {
                score = 0;
            }

            // This compares against the completed count as it stood when the player entered, since
            // the highscore is saved afterward.
            if (levelManager.CurrentLevel() > StatsManager.LEVELS_COMPLETED)
            {
                winPanel.GetComponent<WinScene>().isFirstTime = true;
            }

            statsManager.SaveLevelHighscore(levelManager.CurrentLevel(), score);


            // == Check first time player completes a level in a single user account (so that ads can pop up)
            if (levelManager.CurrentLevel() == 1 && PlayerPrefs.GetInt("FIRST_TIME") < 1)
            {
                PlayerPrefs.SetInt("FIRST_TIME", 1);
            }

            if (levelManager.CurrentLevel() == 2 && PlayerPrefs.GetInt("FIRST_TIME") < 2)
            {
                PlayerPrefs.SetInt("FIRST_TIME", 2);
            }

            if (levelManager.CurrentLevel() == 3 && PlayerPrefs.GetInt("FIRST_TIME") < 3)
            {
                PlayerPrefs.SetInt("FIRST_TIME", 3);
            }
        }

    }

    IEnumerator SuckPlayer()
    {
        StageManager.GAME_FREEZE = true;

        float time = 0;
        Transform player_T = player.GetComponent<Transform>();

        animator.SetTrigger("1");

        while (time <= 1f)
        {
            // The time counter reaches 1 after about half a second of frames. Each Lerp starts
            // from the current value, so the player covers a growing share of the remaining
            // distance each step.
            time += Time.deltaTime / 0.5f;
            player_T.localScale = Vector3.Lerp(player_T.localScale, Vector3.zero, time);
            player_T.position = Vector3.Lerp(player_T.position, gameObject.transform.position, time);
            yield return new WaitForFixedUpdate();
        }

        // The loop can stop short of the target, so the final scale and position are set exactly.
        player_T.localScale = Vector3.zero;
        player_T.position = gameObject.transform.position;

        // Scenes below index 4 go to the next build index, but only while lives remain; with no
        // lives, nothing further is triggered here.
        if (LevelManager.CURRENT_ACTIVE_SCENE - 2 < 2 )
        {
            // Scene is among the tutorial levels 

            if(StatsManager.LIVES > 0)
            {
                LevelManager.SCENE_INDEX_TO_CHANGE = SceneManager.GetActiveScene().buildIndex + 1;
                levelManager.SelectLevel();
            }
            
        }
        else if (LevelManager.CURRENT_ACTIVE_SCENE - 2 == 2)
        {
            // Last tutorial level, go back to scene 1

            LevelManager.SCENE_INDEX_TO_CHANGE = 1;
            // Scene index 4, the last tutorial, returns to scene 1.
            levelManager.SelectLevel();
        }
        else
        {
            winPanel.gameObject.SetActive(true);
        }
    }
}
