using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelfDestructAfterSec : MonoBehaviour
{
    public float seconds;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(deathAfterSeconds(seconds));
    }

    /// <summary>
    /// Destroys the whole GameObject once the given number of scaled-time seconds has passed after
    /// Start.
    /// </summary>
    IEnumerator deathAfterSeconds(float secs)
    {
        yield return new WaitForSeconds(secs);
        Destroy(gameObject);
    }
}
