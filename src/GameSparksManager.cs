/*
 * Keeps one GameSparksManager across scene loads. The first instance registers itself statically
 * and survives scene loads, and any later copy destroys its own GameObject.
 */
using UnityEngine;

using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameSparksManager : MonoBehaviour
{
    public static bool CONNECTED = false;

    // Reward Panel
    GameObject showRewards_NotLoginPanel;

    static GameSparksManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
