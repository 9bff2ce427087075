/*
 * Keeps the level-select screen's UI in step with the static StatsManager values and drives its
 * panels. Start runs InitializeUI once; on the two listed device models it swaps in alternate
 * heart and crystal objects and rebinds the label fields to them. Update then rewrites lives,
 * crystals and the life timer every frame. When UpdateRewardCounter is called, Update also counts
 * the daily-reward time down and hands off to DailyRewardManager when it runs out. The remaining
 * public methods are UI callbacks that set chapter text and colours, tint the moon, and open
 * panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameSparks.Api.Requests;
using UnityEngine.Purchasing;

public class UIManager : MonoBehaviour {

    [SerializeField]
    public GameObject crystal_x, heart_x, heart, crystal;

    [SerializeField]
    public Text chapterHeading;
    [SerializeField]
    public Image moonImage;

    public Color CompletedColour;

    [SerializeField]
    public Text numberOfLivesLabel;
    [SerializeField]
    public Text livesTimeCounterLabel;
    [SerializeField]
    public Text totalKarmaLabel;

    [SerializeField]
    public Text CrystalAmountLabel;

    public GameObject ScrollingTutorialBubble;

    public GameObject storePanel;
    public Text karmaForLevelLabel;
    public GradientBackground gradBackground;

    public GameObject outOfLivesPanel;
    public GameObject transitionPanel;

    public Text levelSelectedLabel;
    public Text chapterSelectedLabel;

    /// <summary>
    /// Panels shown by the button callbacks below; each is only switched on here and is closed
    /// elsewhere.
    /// </summary>
    public GameObject FacebookRewardPanel, FacebookRewardPanel_X, 
        BuyLivesPanel, dialogueSuccess, dialogueInternetConnectivity, leaderboardWorldPanel, leaderboardFriendPanel, soundPanel;

    // Time until user can claim reward
    public GameObject rewardCounter;
    Text rewardCounterLabel;
    /// <summary>
    /// Becomes true only in UpdateRewardCounter and false again once the countdown runs out, so the
    /// reward is granted once per call.
    /// </summary>
    bool RewardCounterUpdatable = false;
    /// <summary>
    /// Milliseconds left until the daily reward, counted down by Update.
    /// </summary>
    double TimeRemaining = 0;
    DailyRewardManager drm;

    public Animator menuAnimator;

    bool menuIsActive = false;

    void Awake()
    {
        drm = GetComponent<DailyRewardManager>();
    }

    // Use this for initialization
    void Start ()
    {
        InitializeUI();
        // PlayerPrefs.GetInt returns 0 for a missing key, so the bubble shows on a fresh install
        // and keeps showing until the key is set to 4.
        if(PlayerPrefs.GetInt("FIRST_TIME") != 4)
        {
            ScrollingTutorialBubble.SetActive(true);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
        livesTimeCounterLabel.text = UpdateLifeCounter();
        numberOfLivesLabel.text = StatsManager.LIVES.ToString();
        CrystalAmountLabel.text = StatsManager.CRYSTALS.ToString();

        if (RewardCounterUpdatable)
        {
            // deltaTime is in seconds and TimeRemaining is in milliseconds, hence the factor 1000.
            TimeRemaining -= Time.deltaTime * 1000;

            if(TimeRemaining >= 0f)
            {
                System.TimeSpan t = System.TimeSpan.FromMilliseconds(TimeRemaining);

                int hrs = Mathf.FloorToInt(t.Hours);
                int mins = Mathf.FloorToInt(t.Minutes);
                int secs = Mathf.FloorToInt(t.Seconds);

                // Shows hours, minutes and seconds; for example 3,725,000 ms shows as 1:02:05.
                // TimeSpan.Hours is the hours component only, so any whole days are not shown.
                rewardCounterLabel.text = string.Format("{0:D1}:{1:D2}:{2:D2}", hrs, mins, secs);
            }else
            {
                // Once the count passes zero the counter is hidden, the reward is granted through
                // DailyRewardManager, and updating stops.
                rewardCounter.SetActive(false);
                drm.RewardDailyReward();
                RewardCounterUpdatable = false;
            }
        }
	}

    

    string UpdateLifeCounter()
    {
        string result;

        // At full lives the label is blank rather than showing a stale time.
        if(StatsManager.LIVES < StatsManager.MAX_LIVES)
        {
            // Calculates minutes and seconds...
            int _minutes = Mathf.FloorToInt(StatsManager.REMAINING_TIME.Minutes);
            int _seconds = Mathf.FloorToInt(StatsManager.REMAINING_TIME.Seconds);    
            // Only the Minutes and Seconds components are used, e.g. 4 min 7 s gives "4:07".
            result = string.Format("{0:0}:{1:00}", _minutes,_seconds);
        }
        else
        {
            
            result = string.Empty;
            
        }      

        return result;
    }

    public void UpdateRewardCounter(double timeRemaining)
    {
        TimeRemaining = timeRemaining;
        rewardCounter.SetActive(true);
        RewardCounterUpdatable = true;
        // The label is resolved here, so this method must run before Update counts down, which it
        // does because the flag is only set here.
        rewardCounterLabel = rewardCounter.transform.GetChild(0).GetComponent<Text>();

    }

    void InitializeUI()
    {
        // On these two device models the alternate heart and crystal objects replace the standard
        // ones.
        if(SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6")
        {
            heart_x.SetActive(true);
            crystal_x.SetActive(true);

            heart.SetActive(false);
            crystal.SetActive(false);

            // The label fields are rebound before the initial texts below are set, so those texts
            // and every later Update write go to the alternate objects.
            numberOfLivesLabel = heart_x.transform.GetChild(0).gameObject.GetComponent<Text>();
            CrystalAmountLabel = crystal_x.transform.GetChild(1).gameObject.GetComponent<Text>();
            livesTimeCounterLabel = heart_x.transform.GetChild(1).gameObject.GetComponent<Text>();
            
            RectTransform r = chapterHeading.GetComponent<RectTransform>();

            r.anchoredPosition = new Vector3(0f, 700f, 0f);

            
            chapterHeading.fontSize = 170;

        }

        numberOfLivesLabel.text = StatsManager.LIVES.ToString();
        totalKarmaLabel.text = StatsManager.TOTAL_SCORE.ToString();
        CrystalAmountLabel.text = StatsManager.CRYSTALS.ToString();
        
        
        if(DatabaseManager.LOGIN_NEW_USER) // Welcome new user to the game
        {
            // A new login gets the reward panel once; clearing the flag stops it reappearing the
            // next time this screen starts.
            ShowFacebookRewards(true);
            DatabaseManager.LOGIN_NEW_USER = false;
        }
       
    }

    
    public void InitializeStatUI(int level)
    {
        //make it a 'play' button for levels we haven't won
        if(level > StatsManager.LEVELS_COMPLETED)
        {
            karmaForLevelLabel.text = "play";
            karmaForLevelLabel.fontStyle = FontStyle.Normal;
        }else
        {
            // Levels are 1-based and the high-score array is 0-based; with 5 levels completed,
            // level 3 reads LEVEL_HIGHSCORES[2].
            int value = StatsManager.LEVEL_HIGHSCORES[level - 1];
            karmaForLevelLabel.text = value.ToString();
            karmaForLevelLabel.fontStyle = FontStyle.Italic;
        }
    }

    public void HandleChapters(int index)
    {
        if(index <= 20)
        {
            chapterHeading.text = "prologue";

            gradBackground.ChangeBackgroundColor(new Color(0.3882353f, 0.3882353f, 0.49019608f));

        }else if(index > 20 && index <= 40)
        {
            chapterHeading.text = "chapter I";
            gradBackground.ChangeBackgroundColor(new Color(0.4627451f, 0.3529412f, 0.627451f));
        }else if(index > 40 && index <= 60)
        {
            chapterHeading.text = "chapter II";
            gradBackground.ChangeBackgroundColor(new Color(0.54901963f, 0.34901962f, 0.46666667f));
        }else if(index > 60 && index <= 80)
        {
            chapterHeading.text = "chapter III";
            gradBackground.ChangeBackgroundColor(new Color(0.41960785f, 0.34901962f, 0.54901963f));
        }else if(index > 80 && index <= 100)
        {
            chapterHeading.text = "chapter IV";
            gradBackground.ChangeBackgroundColor(new Color(0.34901962f, 0.44705883f, 0.54901963f));
        }
    }

    public void HandleMoonComplete(int index)
    {

        // Levels at or below LEVELS_COMPLETED tint the moon with CompletedColour; all others fade
        // it back to white.
        if(index <= StatsManager.LEVELS_COMPLETED)
        {
            StartCoroutine(ChangeMoonColor(CompletedColour));
        }else
        {
            StartCoroutine(ChangeMoonColor(Color.white));
        }

    }

    public void HandleNotEnoughLives()
    {
        // The out-of-lives panel only opens while lives are below the maximum.
        if(StatsManager.LIVES < StatsManager.MAX_LIVES)
        {
            outOfLivesPanel.SetActive(true);            
        }
    }


    IEnumerator ChangeMoonColor(Color color)
    {
        float time = 0f;

        while(time <= 1f)
        {
            // Dividing by 0.5 makes the fade last about half a second.
            time += Time.deltaTime / 0.5f;

            // Each step lerps from the current colour rather than the starting one, so the colour
            // closes in faster than a straight linear fade.
            moonImage.color = Color.Lerp(moonImage.color, color, time);
            yield return new WaitForFixedUpdate();
        }

        // Sets the exact target colour, since the loop can stop just short of it.
        moonImage.color = color;

    }

    public void FacebookConnect_bttn_InGame()
    {
        LoginUI LUI = GameObject.Find("LoginManager").GetComponent<LoginUI>();

        if(LUI != null)
        {
            LUI.FacebookConnect_bttn();
        }
    }



    #region PANELS

    public void ShowFacebookRewards_X(bool show)
    {
        FacebookRewardPanel_X.SetActive(show);

        if (show)
        {
            // The pop-in animation is restarted from time 0 on every show, so reopening replays
            // it.
            FacebookRewardPanel_X.GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0);
        }
    }

    public void ShowFacebookRewards(bool show)
    {
        FacebookRewardPanel.SetActive(show);

        if (show)
        {
            FacebookRewardPanel.GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0);
        }
    }

    public void InternetConnectivity()
    {

        dialogueInternetConnectivity.SetActive(true);
    }
    public void SuccessDialogueIAP()
    {
        dialogueSuccess.SetActive(true);
    }

    #endregion

    #region Menu btns
    public void OnMenuClick()
    {
        // Both checks read the flag before it is flipped, so exactly one trigger fires per click.
        if (!menuIsActive)
        {
            menuAnimator.SetTrigger("Activate");
        }

        if (menuIsActive)
        {
            menuAnimator.SetTrigger("Deactivate");
        }

        menuIsActive = !menuIsActive;
    }

    public void OnMoonClick()
    {
        transitionPanel.SetActive(true);
        transitionPanel.GetComponent<Animator>().Play("Enter_TransitionPanel", -1,0);
        levelSelectedLabel.text = "LEVEL " + LevelScroller.RESULT;
        // Copies the current heading, which is only correct once HandleChapters has run for the
        // selected level.
        chapterSelectedLabel.text = chapterHeading.text;
    }

    public void OnLeaderboardWorldClick()
    {
        // An empty stored display name opens the X reward panel instead of the leaderboard; unlike
        // ShowFacebookRewards_X, no pop-in animation is played here.
        if(PlayerPrefs.GetString("DisplayName") == string.Empty)
        {
            FacebookRewardPanel_X.SetActive(true);
        }
        else
        {
            leaderboardWorldPanel.SetActive(true);
        }
    }

    public void OnLeaderboardFriendClick()
    {
        if (PlayerPrefs.GetString("DisplayName") == string.Empty)
        {
            FacebookRewardPanel_X.SetActive(true);
        }else
        {
            leaderboardFriendPanel.SetActive(true);
        }
    }

    public void OnSoundClick()
    {
        soundPanel.SetActive(true);
    }
    #endregion

    public void ReloadHomeScreen()
    {
        // Index 1 is the home screen scene that LevelManager.SelectLevel loads.
        LevelManager.SCENE_INDEX_TO_CHANGE = 1;
        LevelManager LM = GameObject.Find("Level Manager").GetComponent<LevelManager>();

        LM.SelectLevel();
    }

    public void ShowCrystalStore(bool OutOfCrystals)
    {
        // The animation is started and the store's flag set before the panel is activated.
        storePanel.GetComponent<Animator>().Play("Enter_StorePanel", -1, 0);
        storePanel.GetComponent<StoreManager>().LoadForOutOfCrystals = OutOfCrystals;
        storePanel.SetActive(true);
    }
}
