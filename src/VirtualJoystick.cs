/*
 * Turns a held on-screen joystick into a movement vector on the X/Z plane and passes press and
 * release to the player. Update reads the pointer position inside the background image each frame
 * and clamps it to unit length. It then moves the knob image and stores the result for Horizontal,
 * Vertical and Vector. The static flags are shared with other classes: POINTER_DOWN gates input,
 * and CAN_MOVE decides whether the joystick or the keyboard axes are used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//attach to background image of joystick!

public class VirtualJoystick : MonoBehaviour {

    //to get access to the filed function handlejoystickdown etc
    public Player player;

    //reset its position when input is off or lost
    public static bool CAN_MOVE;

    //Whether user is holding control
    public static bool POINTER_DOWN; 
    Image backgroundImage;
    Image joystickImage;

    Vector3 inputVector;

    CanvasGroup canvasGroup;

    void Start()
    {
        // The static flag outlives the scene, so it is reset here to stop a held state carrying
        // over.
        POINTER_DOWN = false;
        canvasGroup = GetComponent<CanvasGroup>();
        backgroundImage = GetComponent<Image>();
        joystickImage = transform.GetChild(0).GetComponent<Image>();

        CAN_MOVE = true;

    }

    void Update()
    {

        // A game freeze takes the release branch even while the pointer is held.
        if (POINTER_DOWN && !StageManager.GAME_FREEZE)
        {
            
            canvasGroup.alpha = 0.8f;
            player.OnJoystickDown();


            if (!StageManager.GAME_START)   // Game has started
            {
                StageManager.GAME_START = true;
            }

            Vector2 pos;

            // To know if mouse position is within the background circle!
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform,Input.mousePosition,null,out pos))
            {
                // Dividing by the image size scales the local point against the background's width
                // and height; for a 300-wide background, x = 75 becomes 0.25 and then 0.5 after
                // the doubling below.
                pos.x = pos.x / backgroundImage.rectTransform.sizeDelta.x;
                pos.y = pos.y / backgroundImage.rectTransform.sizeDelta.y;


                // Screen Y is mapped onto Z so that the vector lies on the ground plane.
                inputVector = new Vector3(pos.x * 2, 0, pos.y * 2);       //this is the direction to move (-1 to 1)                                
                // Diagonal presses near a corner would exceed 1, so longer vectors are normalized.
                inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;


                // At full deflection the knob moves a third of the background's size from centre.
                joystickImage.rectTransform.anchoredPosition = new Vector3(inputVector.x * (backgroundImage.rectTransform.sizeDelta.x / 3), inputVector.z * (backgroundImage.rectTransform.sizeDelta.y / 3));
            }


        }else
        {
            // When released or frozen, the joystick is hidden, its input is zeroed and the knob is
            // recentred.
            canvasGroup.alpha = 0f;
            inputVector = Vector3.zero;
            joystickImage.rectTransform.anchoredPosition = Vector3.zero;
            player.OnJoystickUp();

        }
    }

    public float Horizontal()
    {
        // When the joystick axis is zero or CAN_MOVE is false, the result falls back to the
        // Horizontal input axis.
        if (inputVector.x != 0 && CAN_MOVE)
            return inputVector.x;
        else
        return Input.GetAxis("Horizontal");
    }

    public float Vertical()
    {
        if (inputVector.z != 0 && CAN_MOVE)
            return inputVector.z;
        else
        return Input.GetAxis("Vertical");
    }

    public float Vector()
    {
        // Returns the deflection strength from 0 to 1, or 0 when movement is disabled.
        if (inputVector.magnitude != 0 && CAN_MOVE)
        {
            return inputVector.magnitude;
        }
        else
            return 0f;
    }

}
