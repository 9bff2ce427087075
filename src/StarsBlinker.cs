/*
 * Shows one random star per completed level. It picks LEVELS_COMPLETED distinct child indices of
 * the star holder, then turns on each chosen star with a random scale between 0.1 and 0.3 and a
 * random blink rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsBlinker : MonoBehaviour
{
    int chaptersCompleted;
    List<int> randomNumbers;
    Transform starHolder;

    private void Start()
    {
        // The two listed device models use the first child as the star holder; every other device
        // uses the second.
        if (SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6")
        {
            starHolder = gameObject.transform.GetChild(0);
        }
        else
        {
            starHolder = gameObject.transform.GetChild(1);
        }
        

        randomNumbers = new List<int>();
        while (randomNumbers.Count < StatsManager.LEVELS_COMPLETED)
        {
            int randomNumber = Random.Range(0, starHolder.childCount);
            if (!randomNumbers.Contains(randomNumber))
            {
                randomNumbers.Add(randomNumber);
            }
            
        }

        foreach (int i in randomNumbers)
        {
            GameObject star = starHolder.GetChild(i).gameObject;

            star.transform.localScale = Vector3.one * Random.Range(0.1f, 0.3f);
            star.SetActive(true);
            star.GetComponent<Animator>().SetFloat("Blink frequency", Random.value * 2);
        }
    }
}
