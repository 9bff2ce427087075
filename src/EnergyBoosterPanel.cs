using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down the energy boost and clears the power-up state when it ends.
/// </summary>
public class EnergyBoosterPanel : MonoBehaviour
{
    public Text timeLabel;

    private System.DateTime startTime; // Use this for the timer

    void OnEnable()
    {
        startTime = System.DateTime.UtcNow;
    }

    void Update()
    {
        System.TimeSpan time = System.DateTime.UtcNow - startTime;

        string strPretime = string.Empty;
        // Whole seconds since the boost began, which shows 10 down to 0 and then −1 before closing.
        strPretime += (10 - (int)time.TotalSeconds);


        timeLabel.text = strPretime;

        if (time.TotalSeconds >= 11)
        {
            StageManager.ENERGY_MULTIPLIER = 1.5f;
            StageManager.POWER_UP_ACTIVE = false;
            TouchPowerUp.POWER_UP_ACTIVE = false;

            gameObject.SetActive(false);
        }
    }
}
