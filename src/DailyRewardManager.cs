/*
 * Handles the timed daily crystal reward for players signed in to GameSparks. Start asks the
 * server for the player's last reward stamp and the server's current epoch time, but only when
 * signed in. If enough time has passed, a random crystal amount is granted, saved and shown.
 * Otherwise the remaining time goes to UIManager's counter. Granting the reward sends a new stamp
 * to the server, which runs the stamp check again, and the player then taps a gift box four times
 * to reveal the amount.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardManager : MonoBehaviour
{
    public GameObject showRewards_NotLoginPanel;
    public GameObject dailyRewardPanel;
    public GameObject giftBox;
    public GameObject flash;
    public GameObject exitButton;
    public GameObject facebookLoginRecButton;
    public GameObject rewardContainer;

    public Animator fadeOutPanelAnimator;

    public TextMeshProUGUI amountRewardedLabel;

    /// <summary>
    /// Counts gift-box taps from 0 to 3 and drops back to 0 once the fourth tap reveals the reward.
    /// </summary>
    int giftBoxCount;

    DataManager dataManager;

    /// <summary>
    /// Compared with the difference of two server epoch values, so it must use the same unit those
    /// values use.
    /// </summary>
    static double TIME_FOR_DAILY_REWARD = 14400000; // 4 hours

    public AudioClip[] clips;

    AudioSource audioSource;

    void Awake()
    {
        dataManager = GameObject.Find("DataManager").GetComponent<DataManager>();
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        // Only a signed-in player has the reward checked. A reachable but signed-out service shows
        // the login button, and an unreachable one hides it.
        if (GS.Authenticated)
        {
            facebookLoginRecButton.SetActive(false);
            GetDRTimeStamp();
        }
        else if (GS.Available)
        {
            facebookLoginRecButton.SetActive(true);
        }
        else // Game Sparks not available
        {
            facebookLoginRecButton.SetActive(false);
        }

        audioSource.volume = AudioScript.SFX_LEVEL / 2.0f;
    }

    public void SetDRTimeStamp()
    {
        // The request carries 0 as TIMESTAMP. On success the stamp is fetched again, so the timer
        // restarts from whatever the server now holds.
        new LogEventRequest().SetEventKey("DAILY_REWARD_SET").SetEventAttribute("TIMESTAMP", 0).Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Player Timestamp saved...");

                GetDRTimeStamp();

            }
            else
            {
                Debug.Log("Error in saving player timestamp...");
                Debug.Log(response.JSONString);
            }
        });
    }

    public void GetDRTimeStamp()
    {
        new LogEventRequest().SetEventKey("DAILY_REWARD_GET").Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Recieved data from gamesparks...");
                GSData player_Data = response.ScriptData.GetGSData("player_Data");
                double epochTimeNow = response.ScriptData.GetDouble("TIME_IN_EPOCH").Value;

                // Without player data from the server, neither the reward nor the counter is
                // touched.
                if (player_Data == null || epochTimeNow == double.NaN)
                    return;

                double lastPlayerStamp = player_Data.GetDouble("dr_TIMESTAMP").Value;

                // Check last timestamp

                if ((epochTimeNow - lastPlayerStamp) >= TIME_FOR_DAILY_REWARD)
                {
                    // Give player daily reward
                    RewardDailyReward();
                }
                else // Update timer
                {
                    // Passes the time still left. For example, if 3600000 has passed, the counter
                    // gets 14400000 - 3600000 = 10800000.
                    gameObject.GetComponent<UIManager>().UpdateRewardCounter(TIME_FOR_DAILY_REWARD - (epochTimeNow - lastPlayerStamp));
                }
            }
            else
            {
                Debug.Log("Error on getDRTimeStamp: " + response.Errors.JSON);
            }
        });
    }

    public void PressOnGiftBox()
    {
        Animator giftBoxAnimator = giftBox.GetComponent<Animator>();
        giftBoxAnimator.Play("Stagger_GiftBox", -1, 0.0f);

        // SFX

        if (giftBoxCount == 0)
        {
            audioSource.clip = clips[0];
            audioSource.Play();
        }
        // Taps one to three play clips 0 to 2. The fourth tap starts with the count at 3, plays
        // nothing here, and is handled after the increment, so clips needs at least four entries.
        if (giftBoxCount == 1)
        {
            audioSource.clip = clips[1];
            audioSource.Play();
        }
        if (giftBoxCount == 2)
        {
            audioSource.clip = clips[2];
            audioSource.Play();
        }

        giftBoxCount++;

        // Reveals the reward and hides the box. Resetting the count lets the sequence run again
        // next time.
        if (giftBoxCount == 4)
        {
            audioSource.clip = clips[3];
            audioSource.Play();
            exitButton.SetActive(true);
            flash.SetActive(true);
            flash.GetComponent<Animator>().Play("Flash_Flash", -1, 0.0f);

            rewardContainer.SetActive(true);

            dailyRewardPanel.GetComponent<Animator>().SetTrigger("Trigger");

            giftBox.SetActive(false);

            giftBoxCount = 0;
        }
    }

    public void RewardDailyReward()
    {
        // The integer overload excludes the upper bound, so the grant is 1 to 49 crystals.
        int amountToReward = UnityEngine.Random.Range(1, 50);
        StatsManager.CRYSTALS += amountToReward;

        // The stamp request is asynchronous, so Save writes the new crystal total before the
        // server answers.
        SetDRTimeStamp();

        dataManager.Save();

        ShowRewardScene(amountToReward);
    }

    void ShowRewardScene(int numberOfWonCrystals)
    {
        dailyRewardPanel.SetActive(true);
        Animator dailyRewardAnimator = dailyRewardPanel.GetComponent<Animator>();
        dailyRewardAnimator.Play("PopIn_PopUpPanel", -1, 0.0f);

        amountRewardedLabel.text = numberOfWonCrystals + " CRYSTALS";
    }

    public void ShowFacebookShouldLogIn()
    {
        if (!GS.Authenticated)
        {
            showRewards_NotLoginPanel.SetActive(true);
            showRewards_NotLoginPanel.GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0.0f);
        }
    }

    /// <summary>
    /// Runs only if started as a coroutine. After the wait it hides the reward panel and plays the
    /// fade-out at 1.5 times speed.
    /// </summary>
    IEnumerator CloseDailyrewardPanel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        dailyRewardPanel.SetActive(false);
        fadeOutPanelAnimator.SetTrigger("FadeOut");
        fadeOutPanelAnimator.speed = 1.5f;
    }


}
