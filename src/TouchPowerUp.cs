/*
 * Opens the abilities panel from touch: a hard press while the joystick pointer is down on
 * pressure-capable devices, otherwise a double tap. Pointer down and up also move and flag the
 * virtual joystick. The panel stays shut while a power-up is active, and in scene 2.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPowerUp : MonoBehaviour, IPointerDownHandler , IPointerUpHandler
{
    /// <summary>
    /// Static, so Start resets it for each new stage.
    /// </summary>
    public static bool POWER_UP_ACTIVE = false;

    private AudioSource audioSource;
    public GameObject abilitiesContainer;
    public GameObject virtualJoystick;

    int tapCount;
    float doubleTapTimer;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        POWER_UP_ACTIVE = false;
        audioSource.volume = AudioScript.SFX_LEVEL;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchPressureSupported)
        {
            if (VirtualJoystick.POINTER_DOWN)
            {
                if (Input.GetTouch(0).pressure > 2.5f)
                { ActivateAbilityPanel(); }
            }
        } 
        else
        {
            HandleForDoubleTap();
        }
    }

    void HandleForDoubleTap()
    {
        // Example: a first single-finger tap starts the timer. A second Began within 0.2 s brings
        // tapCount to 2 and opens the panel. If 0.2 s pass first, both counters reset and the next
        // tap starts over.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                tapCount++;
            }
        }

        if (tapCount > 0)
        {
            doubleTapTimer += Time.deltaTime;
        }

        if (tapCount >= 2)
        {
            ActivateAbilityPanel();
            doubleTapTimer = 0;
            tapCount = 0;

        }
        if (doubleTapTimer > 0.2f)
        {
            doubleTapTimer = 0;
            tapCount = 0;
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        // The joystick jumps to wherever the press lands.
        virtualJoystick.transform.position = Input.mousePosition;
        VirtualJoystick.POINTER_DOWN = true;

        if (LevelManager.CURRENT_ACTIVE_SCENE == 2)
        {
            TutorialScript tutorialScript = GameObject.Find("TutorialHandler").GetComponent<TutorialScript>();
            tutorialScript.HideTutorial();
        }
    }

    public void OnPointerUp(PointerEventData ped)
    {
        VirtualJoystick.POINTER_DOWN = false;
    }
    
    private void ActivateAbilityPanel()
    {
        if (!abilitiesContainer.activeSelf && !StageManager.POWER_UP_ACTIVE && LevelManager.CURRENT_ACTIVE_SCENE != 2)
        {
            audioSource.Play();
            abilitiesContainer.SetActive(true);
            abilitiesContainer.GetComponent<Animator>().Play("Enter_AbilitiesPanel", -1, 0f);

            // Opening the panel in scene 4 also hides that scene's tutorial.
            if (LevelManager.CURRENT_ACTIVE_SCENE == 4)
            {
                TutorialScript tutorialScript = GameObject.Find("TutorialHandler").GetComponent<TutorialScript>();
                tutorialScript.HideTutorial();
            }
        }
    }
}
