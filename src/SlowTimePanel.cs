/*
 * Counts the slow-time power-up down from 10 on screen. Eleven seconds after the panel is shown,
 * it restores normal bullet speed, clears both power-up flags and hides itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SlowTimePanel : MonoBehaviour
{
    public Text timeLabel;

    DateTime startTime;

    void OnEnable()
    {
        startTime = DateTime.UtcNow;
    }

    void Update()
    {
        TimeSpan ts = DateTime.UtcNow - startTime;
        string labelVal = string.Empty + (10 - (int)ts.TotalSeconds);

        timeLabel.text = labelVal;

        if (ts.TotalSeconds >= 11)
        {
            StageManager.BULLET_SPEED_MULTIPLIER = 1;
            StageManager.POWER_UP_ACTIVE = false;
            TouchPowerUp.POWER_UP_ACTIVE = false;
            gameObject.SetActive(false);
        }
    }
}
