/*
 * Sets up a stage and sells in-stage power-ups. Awake resets static flags that persist across
 * scene loads, and Start counts the kids to save. Each of the three POWERUP methods costs 50
 * crystals, with at most three per stage. Each one changes a shared static that other scripts
 * read: ENERGY_MULTIPLIER, BULLET_SPEED_MULTIPLIER or Player.HAS_SHIELD. SlowTimePanel later
 * restores bullet speed and clears the active flags.
 */
using UnityEngine;

public class StageManager : MonoBehaviour
{
    public static int NUMBER_OF_KIDS_TO_SAVE;
    public static bool GAME_FREEZE, GAME_START;

    public static int POWER_UPS_REMAINING;
    public static bool SHIELD, SLOWTIME, ENERGY;
    public static bool POWER_UP_ACTIVE;
    public static float ENERGY_MULTIPLIER, BULLET_SPEED_MULTIPLIER;

    public GameObject energyPanel;
    public GameObject slowTimePanel;
    public GameObject shieldPanel;
    public GameObject abilitiesPanel;
    public GameObject dialogueInternetCon;
    public WinScene winScene;
    public GameObject portal;

    private DataManager dataManager;

    /// <summary>
    /// Statics keep their values between stages, so every stage load restores the defaults here.
    /// For example, a bullet speed left at 0.6 by slow time is reset to 1.
    /// </summary>
    private void Awake()
    {
        POWER_UP_ACTIVE = false;
        SHIELD = false;
        SLOWTIME = false;
        ENERGY = false;

        ENERGY_MULTIPLIER = 1.5f;
        BULLET_SPEED_MULTIPLIER = 1;
        GAME_FREEZE = false;
        GAME_START = false;
        POWER_UPS_REMAINING = 3;

        // Expects an active object named DataManager in the scene when the stage loads.
        dataManager = GameObject.Find("DataManager").GetComponent<DataManager>();
    }
    
     private void Start()
    {
        // Kids are counted by tag at start; with none, the portal animator gets the trigger "0"
        // straight away.
        GameObject[] kidsToSave = GameObject.FindGameObjectsWithTag("InactiveKid");
        NUMBER_OF_KIDS_TO_SAVE = kidsToSave.Length;
        if (NUMBER_OF_KIDS_TO_SAVE == 0)
        {
            portal.GetComponent<Animator>().SetTrigger("0");
        }
        for (int i = 0; i < kidsToSave.Length; i++)
        {
            // Random.value gives each kid an animation speed between 0 and 1.
            kidsToSave[i].GetComponent<Animator>().SetFloat("Speed", Random.value);
        }
    }

    public void POWERUP_Shield()
    {
        // Spends 50 crystals and one of the three power-ups, then saves. It marks a power-up
        // active in both StageManager and TouchPowerUp, which keeps the abilities panel from
        // reopening. With enough crystals but no power-ups left, nothing happens; below 50
        // crystals the shop opens instead.
        if(StatsManager.CRYSTALS >= 50 && POWER_UPS_REMAINING > 0)
        {
            POWER_UP_ACTIVE = true;
            POWER_UPS_REMAINING -= 1;
            StatsManager.CRYSTALS -= 50;
            dataManager.Save();

            TouchPowerUp.POWER_UP_ACTIVE = true;
            Player.HAS_SHIELD = true;
            shieldPanel.SetActive(true);
            shieldPanel.GetComponent<Animator>().Play("Activate_AbilitiesPanel", -1, 0f);
            abilitiesPanel.GetComponent<Animator>().SetTrigger("Exit");
        }
        else if (StatsManager.CRYSTALS < 50)
        {
            GameObject.Find("AbilitiesPanel").GetComponent<AbilitiesPanel>().ShowShopPanel();
        }
    }

    public void POWERUP_Energy()
    {
        if (StatsManager.CRYSTALS >= 50 && POWER_UPS_REMAINING > 0)
        {
            POWER_UP_ACTIVE = true;
            POWER_UPS_REMAINING -= 1;
            StatsManager.CRYSTALS -= 50;
            dataManager.Save();

            TouchPowerUp.POWER_UP_ACTIVE = true;
            // Energy drops the multiplier from its default of 1.5 to 0.
            ENERGY_MULTIPLIER = 0f;
            energyPanel.SetActive(true);
            energyPanel.GetComponent<Animator>().Play("Activate_AbilitiesPanel", -1, 0f);
            abilitiesPanel.GetComponent<Animator>().SetTrigger("Exit");
        }
        else if (StatsManager.CRYSTALS < 50)
        {
            GameObject.Find("AbilitiesPanel").GetComponent<AbilitiesPanel>().ShowShopPanel();
        }
    }

    public void POWERUP_SlowTime()
    {
        if (StatsManager.CRYSTALS >= 50 && POWER_UPS_REMAINING > 0)
        {
            POWER_UP_ACTIVE = true;
            POWER_UPS_REMAINING -= 1;
            StatsManager.CRYSTALS -= 50;
            dataManager.Save();

            TouchPowerUp.POWER_UP_ACTIVE = true;
            // Slow time cuts bullet speed to 0.6 until SlowTimePanel sets it back to 1.
            BULLET_SPEED_MULTIPLIER = 0.6f;
            slowTimePanel.SetActive(true);
            slowTimePanel.GetComponent<Animator>().Play("Activate_AbilitiesPanel", -1, 0f);
            abilitiesPanel.GetComponent<Animator>().SetTrigger("Exit");
        }
        else if (StatsManager.CRYSTALS < 50)
        {
            GameObject.Find("AbilitiesPanel").GetComponent<AbilitiesPanel>().ShowShopPanel();
        }
    }

    public void InternetConnectivity()
    {
        dialogueInternetCon.SetActive(true);
    }
}
