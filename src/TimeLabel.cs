/*
 * Counts stage time in scaled seconds, only while the game has started and is not frozen, and
 * shows whole seconds; GetTime returns the unrounded total.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeLabel : MonoBehaviour
{    
    private float time;
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();
        text.text = "0";
    }

    void Update()
    {
        if (!StageManager.GAME_FREEZE && StageManager.GAME_START)
        {
            time += Time.deltaTime;
            text.text = Mathf.FloorToInt(time).ToString();
        }
    }

    public float GetTime()
    {
        return time;
    }
}
