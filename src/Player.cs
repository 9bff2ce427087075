/*
 * Runs the player avatar during a level: joystick movement, energy drain, collisions with hazards
 * and kids, shield absorption and the game-over sequence. Static flags (HAS_SHIELD, KID_COUNT,
 * ON_JOYSTICK_DOWN) are reset in Awake and Start and are shared with other scripts; Portal reads
 * KID_COUNT. FixedUpdate moves the player and drains energy only while the joystick is held.
 * Hitting a bullet or triangle with no shield and no god mode, or draining the energy to zero,
 * calls GameOver. GameOver freezes the stage once, plays the death effects, and after a delay
 * shows the game-over panel or, on the first levels, returns to level selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {

    private float moveSpeed = 5f;


    /// <summary>
    /// Energy lost per physics step is this constant times the joystick magnitude times
    /// ENERGY_MULTIPLIER. For example, 0.1 × 1 × 1 takes 1000 steps at full deflection to drain the
    /// full 100.
    /// </summary>
    public float energyReductionConstant = 0.1f;

    public bool GODMODE; 

    public VirtualJoystick virtualJoystick;
    public GameObject gameOverPanel;
    public Slider energyBar;
    /// <summary>
    /// Reset to 0 in Start; Portal compares it with NUMBER_OF_KIDS_TO_SAVE before it lets the
    /// player finish.
    /// </summary>
    public static int KID_COUNT;
    private GameObject timer;
    public GameObject portal;

    private Rigidbody2D rigidBody2d;
    private Animator animator;

    private Vector2 moveVector;

    /// <summary>
    /// Static, so it outlives scene loads; Awake resets it, and the first absorbed hit clears it.
    /// </summary>
    public static bool HAS_SHIELD;
    public GameObject shieldDeactivate;
    public GameObject shieldDeactivate_Particle;
    public TouchPowerUp touchPowerUp;

    /// <summary>
    /// Kept on a 0–100 scale and shown on the slider as energy / 100.
    /// </summary>
    private float energy;
    public static bool ON_JOYSTICK_DOWN;

    private Camera cam;

    public GameObject PS_DeathParticle;
    private ParticleSystem.MainModule ps_death_main;
    private Animator energySliderAnimator;

    private StatsManager statManager;

    public AudioClip[] audioClips;
    private AudioSource audioSource;
    private AudioScript audioScript;

    public Sprite iphone_X_sliderBackground;

    private void Awake()
    {
        HAS_SHIELD = false;
        rigidBody2d = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        statManager = GameObject.Find("StatsManager").GetComponent<StatsManager>();
        ps_death_main = PS_DeathParticle.GetComponent<ParticleSystem>().main;
        energySliderAnimator = energyBar.GetComponent<Animator>();
        audioSource = gameObject.GetComponent<AudioSource>();
        audioSource.volume = AudioScript.SFX_LEVEL;
        audioScript = GameObject.Find("AudioSource").GetComponent<AudioScript>();
        timer = GameObject.Find("TimeLabel");
    }

    private void Start()
    {
        // Checks if the device is an iPhone X
        if (SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6")
        {
            SetUpUi_iPhoneX();
        }

        ON_JOYSTICK_DOWN = false;
        KID_COUNT = 0;
        energy = 100;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
            GODMODE = !GODMODE;
    }

    void FixedUpdate()
    {
        if(ON_JOYSTICK_DOWN)
        {
            Move();
            UpdateEnergyBar();
        }
        else
        {
            // While the joystick is released, velocity is zeroed every physics step, so the player
            // stops at once instead of drifting.
            rigidBody2d.velocity = Vector2.zero;
        }
    }

    IEnumerator setActiveGameOverPanel(bool enabled, float seconds)
    {
        yield return new WaitForSeconds(seconds);

        // Only scene indices of 5 or above show the panel. For example, scene 4 gives 4 − 2 = 2,
        // so it goes back through SelectLevel.
        if (LevelManager.CURRENT_ACTIVE_SCENE - 2 >= 3)
        {
            gameOverPanel.SetActive(enabled);
        }
        else 
        {
            // Game Over, but for first 3 levels, don't show panel
            GameObject.Find("Level Manager").GetComponent<LevelManager>().SelectLevel();
        }
    }

    void Move()
    {
        // Velocity is set directly each step instead of adding forces. The Vector3 is converted to
        // the Rigidbody2D's Vector2, and the z value is dropped.
        rigidBody2d.velocity = new Vector3(virtualJoystick.Horizontal() * moveSpeed, virtualJoystick.Vertical() * moveSpeed, 0);
        // The drain scales with how far the joystick is pushed, so small tilts cost less energy.
        energy -= energyReductionConstant * virtualJoystick.Vector() * StageManager.ENERGY_MULTIPLIER;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.tag == "Bullet" || col.gameObject.tag == "Triangle")
        {
            if (StageManager.GAME_FREEZE == false)
            {
                if (col.gameObject.tag == "Bullet")
                {
                    Bullet bulletScript = col.gameObject.GetComponent<Bullet>();
                    // The hasBeenHit flag makes each bullet count once, even if its trigger fires
                    // again.
                    if (bulletScript.hasBeenHit) { return; }
                    bulletScript.hasBeenHit = true;

                    // When shielded, only bullets are destroyed; a triangle stays in place.
                    if (HAS_SHIELD)
                        // Destroy the bullet that hits the player
                        Destroy(col.gameObject);
                }

                // A shield absorbs exactly one hit of either kind. It then clears both power-up
                // flags and hides the ShieldPanel.
                if (HAS_SHIELD)
                {
                    // Reset booleans
                    TouchPowerUp.POWER_UP_ACTIVE = false;
                    StageManager.POWER_UP_ACTIVE = false;

                    // Remove shield
                    GameObject.Find("ShieldPanel").SetActive(false);
                    HAS_SHIELD = false;

                    // Instantiate shield deactivate effect
                    GameObject _shieldDeactivate = Instantiate(shieldDeactivate, transform.position, Quaternion.identity);
                    // Both effects copy the player's position and scale so they match the player's
                    // current size.
                    _shieldDeactivate.transform.position = transform.position;
                    _shieldDeactivate.transform.localScale = transform.localScale;

                    GameObject _shieldDeactivate_Particle = Instantiate(shieldDeactivate_Particle, transform.position, Quaternion.identity);
                    _shieldDeactivate_Particle.transform.position = transform.position;
                    _shieldDeactivate_Particle.transform.localScale = transform.localScale;

                }
                else if (!GODMODE)
                {
                    // Disabling the collider stops further triggers. It also keeps
                    // UpdateEnergyBar, which needs the collider enabled, from calling GameOver a
                    // second time.
                    if (GetComponent<CircleCollider2D>().enabled)
                        GetComponent<CircleCollider2D>().enabled = false;

                    GameOver(true);
                }
            }
        }
        else if(col.gameObject.tag == "InactiveKid")
        {
            if(StageManager.GAME_FREEZE == false)
            {
                // Clip 0 plays when touching an inactive kid; clip 1 is the death sound.
                audioSource.clip = audioClips[0];
                audioSource.Play();
            }
        }
        
    }

    private void UpdateEnergyBar()
    {
        energyBar.value = energy / 100;

        // A slider value of 0.3 is an energy of 30, so energy of 30 or below turns on the danger
        // animation.
        if (energyBar.value <= 0.3)
        {
            // Danger level
            energySliderAnimator.SetBool("Danger", true);
        }
        else
        {
            // Not Danger level
            energySliderAnimator.SetBool("Danger", false);
        }

        // The slider clamps its value to its minimum. With a minimum of 0, energy that has dropped
        // below zero still reads as 0 here and ends the game.
        if (energyBar.value == 0)
            if (GetComponent<CircleCollider2D>().enabled)
                GameOver(true);
    }

    public void GameOver(bool playerHit)
    {
        // GAME_FREEZE makes the death sequence run once; later calls return before touching the
        // joystick or starting another coroutine.
        if (StageManager.GAME_FREEZE == false)
        {
            StageManager.GAME_FREEZE = true;
            audioScript.GetComponent<AudioSource>().Stop();
            audioSource.clip = audioClips[1];
            audioSource.Play();
            animator.SetTrigger("Die");

            // This uses the same scene threshold as setActiveGameOverPanel, so lives are only
            // taken on scenes that show the game-over panel.
            if (LevelManager.CURRENT_ACTIVE_SCENE - 2 >= 3)
            {
                // Reduce a life only if the player is past the tutorial levels
                statManager.AddLives(-1);
            }
        }
        else return;

        VirtualJoystick.CAN_MOVE = false;

        float time;

        if (playerHit)
        {
            // When hit, the panel waits for the death particle's duration; otherwise it waits a
            // fixed 0.2 seconds.
            time = ps_death_main.duration;

            GameObject particle = Instantiate(PS_DeathParticle, this.gameObject.transform.position, Quaternion.identity);

            // Parenting the particle to the player makes it follow the player, placed at its
            // origin at unit local scale.
            particle.transform.parent = this.gameObject.transform;
            particle.transform.localPosition = Vector3.zero;
            particle.transform.localScale = Vector3.one;

        }
        else
            time = 0.2f;

        StartCoroutine(setActiveGameOverPanel(true, time));
    }

    public void OnJoystickUp()
    {
        ON_JOYSTICK_DOWN = false;
    }

    public void OnJoystickDown()
    {
        ON_JOYSTICK_DOWN = true;
    }

    private void SetUpUi_iPhoneX()
    {
        // Swaps the background sprite on the slider's first child, then moves and resizes the
        // slider and the timer label for that device.
        energyBar.transform.GetChild(0).GetComponent<Image>().sprite = iphone_X_sliderBackground;

        // energy slider adjustment
        RectTransform slider_RT = energyBar.GetComponent<RectTransform>();
        slider_RT.anchoredPosition = new Vector3(55, -62, 0);
        slider_RT.sizeDelta = new Vector2(145, 50);


        RectTransform timer_RT = timer.GetComponent<RectTransform>();
        timer_RT.anchoredPosition = new Vector3(-80, -30, 0);
        timer_RT.GetComponent<Text>().fontSize = 80;
    }
}
