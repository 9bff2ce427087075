/*
 * Drives the game-over screen. It shows the level number and live lives count, with a countdown to
 * the next life or MAX. It offers replay, which needs at least one life, and a home button, both
 * routed through LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverScene : MonoBehaviour
{
    public Text levelLabel;
    public Text amountOfLivesLeft;
    public Text livesTimeCounterLabel;

    public Button homeButton;
    public Button replayButton;

    public GameObject OutOfLivesPanel;

    LevelManager levelManager;

    void Awake()
    {
        levelManager = GameObject.Find("Level Manager").GetComponent<LevelManager>();
    }

    void Update()
    {
        livesTimeCounterLabel.text = UpdateLifeCounter();
        amountOfLivesLeft.text = StatsManager.LIVES + string.Empty;
    }

    void OnEnable()
    {
        levelLabel.text = "LEVEL " + levelManager.CurrentLevel();

        homeButton.interactable = replayButton.interactable = true;

        amountOfLivesLeft.text = StatsManager.LIVES.ToString();
    }

    string UpdateLifeCounter()
    {

        // Minutes and Seconds are TimeSpan components, so for example 4 min 5 s shows as "4:05".
        // Any whole hours are not shown.
        if (StatsManager.LIVES < StatsManager.MAX_LIVES)
        {
            int minutes = Mathf.FloorToInt(StatsManager.REMAINING_TIME.Minutes);
            int seconds = Mathf.FloorToInt(StatsManager.REMAINING_TIME.Seconds);

            string time = string.Format("{0:0}:{1:00}", minutes, seconds);

            return time;
        }
        else
        {
            return "MAX";
        }
    }

    public void Replay()
    {
        // Replay reloads the current scene by build index. With no lives left, the out-of-lives
        // panel opens instead.
        if (StatsManager.LIVES > 0)
        {
            LevelManager.SCENE_INDEX_TO_CHANGE = SceneManager.GetActiveScene().buildIndex;
            levelManager.SelectLevel();
        }
        else
        {
            OutOfLivesPanel.SetActive(true);
        }
    }

    public void Home()
    {
        // Home goes to build index 1.
        LevelManager.SCENE_INDEX_TO_CHANGE = 1;
        levelManager.SelectLevel();
    }

    public void ResetReplayButton()
    {
        replayButton.interactable = true;
    }

}
