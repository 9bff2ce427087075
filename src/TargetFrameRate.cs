/*
 * Keeps one persistent instance and sets the global frame-rate target from its field; a duplicate
 * applies its own value before it is destroyed.
 */
using UnityEngine;

public class TargetFrameRate : MonoBehaviour
{
    private static TargetFrameRate instance = null;

    public int targetFrameRate = 60;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
        Application.targetFrameRate = targetFrameRate;
    }
}
