/*
 * Plays the pop-in animation from its start whenever the panel is enabled.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;

public class DialoguePopUp : MonoBehaviour
{
    void OnEnable()
    {
        gameObject.GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0.0f);
    }
}
