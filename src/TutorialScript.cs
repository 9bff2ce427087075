/*
 * Drives the tutorial panel's Animator from UI callbacks, choosing its behaviour by
 * LevelManager.CURRENT_ACTIVE_SCENE. Awake looks up scene-specific objects by name, and Start then
 * relabels the scene 4 hint when pressure-sensitive touch is available. Tutorial2Transition steps
 * through the panel's pages and then calls HideTutorial, which fires the scene's exit trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour {

    Animator tutPanelAnim;

    //first speech bubble
    GameObject tut1_speech1;

    //second speech bubble
    GameObject tut1_speech2;

    /// <summary>
    /// Page counter for Tutorial2Transition: 0 before its first call, 1 after it.
    /// </summary>
    int counter = 0;


    Text scene_3_label;

    int tutArrowCounter = 0;

	// Use this for initialization
	void Awake ()
    {
        tutPanelAnim = GameObject.Find("TutPanel").GetComponent<Animator>();

        // Only scene 4 has this label, and Awake runs before Start, so the label is found before
        // Start writes to it.
        if (LevelManager.CURRENT_ACTIVE_SCENE == 4)
        {
            scene_3_label = GameObject.Find("Scene_3_Label").GetComponent<Text>();
        }

        if(LevelManager.CURRENT_ACTIVE_SCENE == 2)
        {
            tut1_speech1 = GameObject.Find("SpeechBubble");
            tut1_speech2 = GameObject.Find("SpeechBubble (1)");
        }
	}

    void Start()
    {
       
        if(LevelManager.CURRENT_ACTIVE_SCENE == 4 && Input.touchPressureSupported)
        {
            scene_3_label.text = "TAP HARDER FOR ABILITIES";
        }

    }

    public void HideTutorial()
    {
        if(LevelManager.CURRENT_ACTIVE_SCENE == 2)
        {
            tutPanelAnim.SetTrigger("Enter1");
        }else
        {
            tutPanelAnim.SetTrigger("Exit");
        }
    }

    public void Tutorial2Transition()
    {
        // Pages are children of the panel's first child; the first call hides child 1 and shows
        // child 2.
        GameObject holder = tutPanelAnim.transform.GetChild(0).gameObject;
        if(counter == 0)
        {
            counter++;
            //set one to false
            holder.transform.GetChild(1).gameObject.SetActive(false);
            holder.transform.GetChild(2).gameObject.SetActive(true);

            if(SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6") {
                RectTransform r2 = holder.transform.GetChild(2).GetComponent<RectTransform>();
                r2.anchoredPosition = new Vector2(-305f, -185f);
            }
            
        }else if(counter == 1)
        {
            // The counter is not advanced here, so every later call also hides the tutorial.
            HideTutorial();
        }

    }

}
