/*
 * Runs the level-complete screen: it sets button visibility for the level, counts the karma score
 * up, then enables the buttons. Awake and Start hide Share, Next or Home depending on level
 * number, login state and the FIRST_TIME preference. OnEnable starts calculateScores, which
 * animates the score, shows any first-clear reward and unlocks Next, Replay and Home. Those
 * buttons set LevelManager.SCENE_INDEX_TO_CHANGE and call SelectLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class WinScene : MonoBehaviour {

    public Button nextButton;
    public Button replayButton;
    public Button homeButton;

    public GameObject ShareButton;
    public Slider energySlider;
    public Text levelLabel;
    public Text karmaText;

    public GameObject firstTimeReward;
    /// <summary>
    /// Set from outside; when true, calculateScores shows the first-clear reward and plays its
    /// sound.
    /// </summary>
    public bool isFirstTime;

    public StageManager stageManager;

    LevelManager levelManager;

    TimeLabel timeLabel;

    AudioSource audioSource;

    // Use this for initialization
    void Awake ()
    {
        levelManager = GameObject.Find("Level Manager").GetComponent<LevelManager>();
        timeLabel = GameObject.Find("TimeLabel").GetComponent<TimeLabel>();
        audioSource = GetComponent<AudioSource>();


        // Sharing is only offered after level 4, and then only to a logged-in user.
        if (levelManager.CurrentLevel() > 4)
        {
            if (!LoginUI.USER_FB_LOGGED_IN)
            {
                ShareButton.SetActive(false);
            }
            else
            {
                ShareButton.SetActive(true);
            }
        }else if(ShareButton != null)
        {
            ShareButton.SetActive(false);
        }




    }
	
	void Start ()
    {
        if(levelManager.CurrentLevel() == 3)    //3rd level you cannot proceed
        {
            nextButton.gameObject.SetActive(false);
        }else if(PlayerPrefs.GetInt("FIRST_TIME") < 4 && levelManager.CurrentLevel() < 3)
        {
            homeButton.gameObject.SetActive(false);
        }
	}

    void OnEnable()
    {
        // Runs on every activation; Awake has already run, so levelManager and audioSource are
        // set.
        audioSource.volume = AudioScript.SFX_LEVEL;
        levelLabel.text = "LEVEL " + levelManager.CurrentLevel();
        StartCoroutine(calculateScores());
    }

    IEnumerator calculateScores()
    {

        yield return new WaitForSeconds(0.3f);
        float time = 0f;

        // The karma score falls with elapsed time. For level 7 and a time of 10, integer division
        // gives 3, and 103 × 0.981^10 ≈ 85.02 floors to 85.
        float karmaScore = Mathf.FloorToInt((((levelManager.CurrentLevel()/2) + 100) * Mathf.Pow(0.981f, timeLabel.GetTime())));

        // Counts the label up from 0 to the score over about one second.
        while (time <= 1f)
        {
            time += Time.deltaTime;

            float energyLerp = Mathf.Lerp(0, karmaScore, time);

            karmaText.text = Mathf.Round(energyLerp).ToString();

            yield return new WaitForFixedUpdate();
        }

        if (isFirstTime)
        {
            firstTimeReward.SetActive(true);
            firstTimeReward.GetComponent<Animator>().Play("Enter_RewardForFirstClear", -1, 0);
            audioSource.Play();
        }
        else
        {
            firstTimeReward.SetActive(false);
        }

        // The buttons are only enabled after the count finishes.
        nextButton.interactable = true;
        replayButton.interactable = true;
        homeButton.interactable = true;


        




        // Writes the exact score in case the last lerp step fell short.
        karmaText.text = karmaScore.ToString();
    }

    //-------------------BUTTONS-----------------
    public void Next()
    {

        // With no lives left, Next does nothing.
        if (StatsManager.LIVES > 0)
        {
            LevelManager.SCENE_INDEX_TO_CHANGE = SceneManager.GetActiveScene().buildIndex + 1;


            //Next level will load Home if last level
            if (LevelManager.SCENE_INDEX_TO_CHANGE != LevelManager.NUMBEROFLEVELS + 2)
                levelManager.SelectLevel();
            else
            {

                Home();
            }
        }else
        {
        }


    }

    public void Replay()
    {
        LevelManager.SCENE_INDEX_TO_CHANGE = SceneManager.GetActiveScene().buildIndex;
        levelManager.SelectLevel();
    }

    public void Home()
    {
        LevelManager.SCENE_INDEX_TO_CHANGE = 1;
        levelManager.SelectLevel();
    }

    public void ShareButtonClick()
    {
        LoginUI login = GameObject.Find("LoginManager").GetComponent<LoginUI>();
        login.Share(levelManager.CurrentLevel());
    }
}
