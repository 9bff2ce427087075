/*
 * Shows a Facebook friends leaderboard when its panel is enabled. If the player is logged in with
 * publish permission, app scores are fetched and rebuilt as rows under the content object. Without
 * the permission, the player is asked for it, the completed-level count is submitted through
 * DatabaseManager, and then the scores are fetched. It also sends app invites through the Facebook
 * request dialog.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FriendsLeaderboardManager : MonoBehaviour
{

    public GameObject leaderboardHolder;

    public GameObject content;

    DatabaseManager databaseManager;

    private static readonly List<string> publishPermissions = new List<string> { "publish_actions" };

    void Awake()
    {
        databaseManager = GameObject.Find("DatabaseManager").GetComponent<DatabaseManager>();
    }

    void OnEnable()
    {
        gameObject.GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0.0f);

        // Nothing is queried when the player is not logged in to Facebook.
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                QueryScores();
            }
            else
            {
                PromptForPublish(PromptForPublishCallback);
            }
        }
    }


    private void QueryScores()
    {
        FB.API("/app/scores?fields=score,user.limit(100)", Facebook.Unity.HttpMethod.GET, QueryScoresCallback);
    }

    private void QueryScoresCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }

        List<object> scoreList = new List<object>();

        object scoresObject;
        // A reply without a data entry leaves the list empty, so the old rows are cleared and none
        // are added.
        if (result.ResultDictionary.TryGetValue("data", out scoresObject))
            scoreList = (List<object>)scoresObject;

        // Destroy previous leaderboard entries
        foreach (Transform child in content.transform)
            Destroy(child.gameObject);


        foreach (object score in scoreList)
        {
            var entry = (Dictionary<string, object>)score;
            var user = (Dictionary<string, object>)entry["user"];

            GameObject _leaderboardEntry = Instantiate(leaderboardHolder, content.transform.position, Quaternion.identity);
            // Setting parent directly keeps world position, so scale and rotation are reset to
            // local defaults next.
            _leaderboardEntry.transform.parent = content.transform;

            _leaderboardEntry.transform.localScale = Vector3.one;
            _leaderboardEntry.transform.localRotation = Quaternion.Euler(Vector3.zero);

            // The row prefab must have score, name and place labels as its first three children,
            // in that order.
            Text scoreLabel = _leaderboardEntry.transform.GetChild(0).GetComponent<Text>();
            Text nameLabel = _leaderboardEntry.transform.GetChild(1).GetComponent<Text>();
            Text placeLabel = _leaderboardEntry.transform.GetChild(2).GetComponent<Text>();

            // Place is the list position plus one, so the order the Graph API returns is the
            // ranking shown.
            placeLabel.text = scoreList.IndexOf(score) + 1 + ".";
            nameLabel.text = user["name"].ToString();
            scoreLabel.text = entry["score"].ToString();            

        }
    }

    private static void PromptForPublish(Action callback = null)
    {
            FB.LogInWithPublishPermissions(publishPermissions, (result) =>
            {
                Debug.Log("LoginCallback");
                if (FB.IsLoggedIn)
                {
                    Debug.Log("Logged in with ID: " + AccessToken.CurrentAccessToken.UserId + "\n" + "Granted Permissions: " + Facebook.Unity.Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions));
                }
                else
                {
                    if (result.Error != null)
                    {
                        Debug.LogError(result.Error);
                    }
                    Debug.Log("Not Logged In");
                }

                // The callback runs whether or not login succeeded, so the score submit and query
                // are tried even after a refusal.
                if (callback != null)
                {
                    callback();
                }
            });
    }

    private void PromptForPublishCallback()
    {
                // QueryScores runs only after the score post succeeds, so the fetched list can
                // include the new score.
                databaseManager.SetScores(StatsManager.LEVELS_COMPLETED, QueryScores);
    }

    public void AppRequest()
    {
        FB.AppRequest("Really fun Time-Bending Puzzler!!!",
                      data: null,
                      title: null,
                      callback: (IAppRequestResult result) =>
                      {
                          Debug.Log(result.RawResult);
                      }
                          );
    }
}
