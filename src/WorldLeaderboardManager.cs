/*
 * Fills a scrolling panel with the top 50 entries of the GameSparks score leaderboard. Start sends
 * the request once. The callback clones the row prefab under content for each entry and fills its
 * child texts from the entry's rank, user name and JSON fields. The local user's row is coloured
 * red.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using TMPro;

public class WorldLeaderboardManager : MonoBehaviour {

    public GameObject content;
    public GameObject leaderboardHolder;


    // Use this for initialization
    void Start ()
    {
		InitializeLeaderboard();
	}

    void OnEnable()
    {
        // Replays the pop-in every time the panel is shown, while Start loads the data only on the
        // first activation, so reopening does not refetch.
        GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0);
    }
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Parses leaderboard data from GameSparks platform.
    /// GameSparks platform has a built-in leaderboard that has been initialized.
    /// </summary>
    void InitializeLeaderboard()
    {
        // Rows are added in the order the response lists them.
        new LeaderboardDataRequest().SetLeaderboardShortCode("SCORE_LEADERBOARD")
                                            .SetEntryCount(50)
                                            .Send((response) =>
        {
            if (!response.HasErrors)
            {
                foreach (LeaderboardDataResponse._LeaderboardData entry in response.Data)
                {
                    GameObject holder = Instantiate(leaderboardHolder, content.transform.position, Quaternion.identity);
                    // Assigning parent keeps the world transform, so scale and rotation are reset
                    // to the local identity afterwards.
                    holder.transform.parent = content.transform;
                    holder.transform.localScale = Vector3.one;
                    holder.transform.localRotation = Quaternion.Euler(Vector3.zero);

                    // The prefab layout is fixed: child 0 is the score, child 1 the name with the
                    // levels label under it, and child 2 the rank. The money icon sits under the
                    // levels label.
                    Text score = holder.transform.GetChild(0).GetComponent<Text>();
                    TextMeshProUGUI name = holder.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
                    Text ranking = holder.transform.GetChild(2).GetComponent<Text>();
                    Text levelsCleared = holder.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>();
                    Image money = levelsCleared.gameObject.transform.GetChild(0).GetComponent<Image>();

                    int rank             = (int)entry.Rank;
                    string name_         = (entry.UserName);
                    // SCORE and LEVELS_COMPLETED are read from the entry's JSON data and shown as
                    // text.
                    string score_        = entry.JSONData["SCORE"].ToString();
                    string levelsCleared_ = entry.JSONData["LEVELS_COMPLETED"].ToString();

                    
                    ranking.text        = rank + ".";
                    name.text           = name_;
                    score.text          = score_;
                    levelsCleared.text  = levelsCleared_;


                    // The row is matched to the logged-in player by comparing user IDs with
                    // LoginUI.USER_ID.
                    if(entry.UserId == LoginUI.USER_ID)
                    {
                        ranking.color       = Color.red;
                        name.color          = Color.red;
                        levelsCleared.color = Color.red;
                        score.color         = Color.red;
                        money.color = Color.red;
                    }

                    
                  
                }
            }
            else
            {
                // On error the panel stays empty and the failure is only logged.
                Debug.Log("Error Retrieving Leaderboard Data...");
            }
        });
    }
}
