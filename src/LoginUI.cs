/*
 * Keeps one login object alive across scenes that links a Facebook sign-in to a GameSparks player
 * and updates the menu UI to match. When GameSparks reports it is available, a handler is
 * registered that initializes or activates Facebook after authentication and stores the player id.
 * The login button runs FB.Init if needed, then a read-permission login, a publish-permission
 * prompt when that permission is missing, and a FacebookConnectRequest whose success loads data
 * and updates the UI. CURRENT_SCENE holds the active build index, and its values 0 and 1 decide
 * which UI elements each step touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginUI : MonoBehaviour {

	private static LoginUI instance = null;
	/// <summary>
	/// Set in Start and on every scene load; only build indexes 0 and 1 have UI handling here.
	/// </summary>
	private static int CURRENT_SCENE;

	public static string USER_ID;
	/// <summary>
	/// Copied from FB.IsLoggedIn every frame in Update.
	/// </summary>
	public static bool USER_FB_LOGGED_IN;

	public Button facebookLoginButton;
	public Button playButton;
	public DatabaseManager databaseManager;
	public LevelManager levelManager;
	public GameObject connectedHolder;
	public Text connectedNameLabel;
	public GameObject loadingHolder;
	public GameObject loadingHolderAuthenticated;

	/// <summary>
	/// Both are looked up only when scene 1 loads and stay null until then, which is why
	/// OnGameSparksConnected checks drm first.
	/// </summary>
	private UIManager uiManager;
	private DailyRewardManager drm;

	private static readonly List<string> publishPermissions = new List<string> { "publish_actions" };

	private string SHARE_GIT_LINK = "http://share.example/shareTAE.php";

	/// <summary>
	/// The first instance to wake is kept across loads; any later copy destroys itself, so the
	/// references assigned on the first one stay in use.
	/// </summary>
	void Awake() {

		if(instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {

		GS.GameSparksAvailable += OnGameSparksConnected;

		SceneManager.sceneLoaded += OnLevelFinishedLoading;
		CURRENT_SCENE = SceneManager.GetActiveScene().buildIndex;
	}

	void Update() {
		USER_FB_LOGGED_IN = FB.IsLoggedIn;
	}

	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {

		CURRENT_SCENE = scene.buildIndex;

		if(CURRENT_SCENE == 1) {
			// Both components are expected on the same object named "UIManager".
			uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
			drm = GameObject.Find("UIManager").GetComponent<DailyRewardManager>();
		}
	}

	public void FacebookConnect_bttn() {

		if(!FB.IsInitialized) {
			// ConnectGameSparksToGameSparks is the init callback, so the login continues once
			// Facebook has finished initializing.
			FB.Init(ConnectGameSparksToGameSparks, OnHideUnity);

			if(CURRENT_SCENE == 0) {
				facebookLoginButton.interactable = false;
				playButton.interactable = false;
				loadingHolder.SetActive(true);
			}
		}
		else {
			ConnectGameSparksToGameSparks();
		}
	}

	/// <summary>
	/// isAuto is true on the automatic path through OnInitComplete, where the name comes from
	/// PlayerPrefs; on a manual login it is false and the caller sets the label itself.
	/// </summary>
	private void UpdateUIIfAuthenticated(bool isAuto) {
		// Logged in
		databaseManager.LoadData();
		if(CURRENT_SCENE == 0) {
			facebookLoginButton.gameObject.SetActive(false);
			playButton.interactable = true;
			loadingHolder.SetActive(false);
			loadingHolderAuthenticated.SetActive(false);
			connectedHolder.SetActive(true);
			// Disabling and re-enabling the fitter makes it recalculate the holder's size for the
			// new name.
			connectedHolder.GetComponent<ContentSizeFitter>().enabled = false;
			connectedHolder.GetComponent<ContentSizeFitter>().enabled = true;

		if(isAuto) {
				connectedNameLabel.text = PlayerPrefs.GetString("DisplayName");
			}
		}
		else if(CURRENT_SCENE == 1) {

			drm.GetDRTimeStamp();
			uiManager.ShowFacebookRewards_X(false);

			// A new user is shown the Facebook rewards; a returning user is sent to scene 1.
			if(DatabaseManager.LOGIN_NEW_USER)
				uiManager.ShowFacebookRewards(true);
			else {
				LevelManager.SCENE_INDEX_TO_CHANGE = 1;
				levelManager.SelectLevel();
			}
		}
	}

	void OnGameSparksConnected(bool _isConnected) {
        GameSparksManager.CONNECTED = _isConnected;
		if(_isConnected) {
			if(drm)
				drm.GetDRTimeStamp();

			// Assigning with = replaces any earlier handler, so repeated connections leave only
			// one handler in place.
			GS.GameSparksAuthenticated = playerId => {

				if(!FB.IsInitialized) {
					FB.Init(OnInitComplete, OnHideUnity);
				}
				else {
					FB.ActivateApp();
				}

				USER_ID = playerId;
			};

			// No saved display name means the player has not logged in through Facebook before, so
			// the login button is shown.
			if(CURRENT_SCENE == 0 && PlayerPrefs.GetString("DisplayName") == string.Empty) {
				loadingHolderAuthenticated.SetActive(false);
				facebookLoginButton.gameObject.SetActive(true);
			}
		}
	}

	private void OnInitComplete() {
		UpdateUIIfAuthenticated(true);
	}

	/// <summary>
	/// Runs when the Facebook overlay hides or shows the game; while it is hidden, the buttons are
	/// locked and the loading panel is shown.
	/// </summary>
	void OnHideUnity(bool isGameShown) {

		if(!isGameShown) {
			facebookLoginButton.interactable = false;
			playButton.interactable = false;
			loadingHolder.SetActive(true);
		}
	}

	public void Play_bttn() {

		// Below 300 points, FIRST_TIME picks the scene: 0 or unset gives 2, 1 gives 3, 2 gives 4,
		// and 3 or 4 gives 1. A value above 4 loads nothing.
		if(StatsManager.TOTAL_SCORE < 300) {
			if(PlayerPrefs.GetInt("FIRST_TIME") < 1) {
				LevelManager.SCENE_INDEX_TO_CHANGE = 2;
				levelManager.SelectLevel();
			}
			else if(PlayerPrefs.GetInt("FIRST_TIME") < 2) {
				LevelManager.SCENE_INDEX_TO_CHANGE = 3;
				levelManager.SelectLevel();
			}
			else if(PlayerPrefs.GetInt("FIRST_TIME") < 3) {
				LevelManager.SCENE_INDEX_TO_CHANGE = 4;
				levelManager.SelectLevel();
			}
			else if(PlayerPrefs.GetInt("FIRST_TIME") < 4) {
				LevelManager.SCENE_INDEX_TO_CHANGE = 1;
				levelManager.SelectLevel();
			}
			else if(PlayerPrefs.GetInt("FIRST_TIME") == 4) {
				LevelManager.SCENE_INDEX_TO_CHANGE = 1;
				levelManager.SelectLevel();
			}
		}
		else {
			PlayerPrefs.SetInt("FIRST_TIME", 4);
			LevelManager.SCENE_INDEX_TO_CHANGE = 1;
			levelManager.SelectLevel();
		}
	}

	private void ConnectGameSparksToGameSparks() {

		// If Facebook is not initialized yet, FacebookConnect_bttn runs FB.Init with this method
		// as its callback.
		if(FB.IsInitialized) {
			
			FB.ActivateApp();

			Debug.Log("Logging Into Facebook...");
			
			var perms = new List<string>(){"public_profile", "email", "user_friends"};
			FB.LogInWithReadPermissions(perms, delegate(ILoginResult result) {
				if(FB.IsLoggedIn) {

					if(!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions")) {
						// The prompt gets no callback, so the GameSparks request below is sent
						// without waiting for its outcome.
						PromptForPublish();
					}

					Debug.Log("Logged In, Connecting GS via FB..");
					new FacebookConnectRequest()
						.SetAccessToken( AccessToken.CurrentAccessToken.TokenString )
						.SetDoNotLinkToCurrentPlayer ( false )
						.SetSwitchIfPossible ( true )
						.Send (( AuthenticationResponse fbauth_response ) => {

						if ( !fbauth_response.HasErrors ) {
							UpdateUIIfAuthenticated(false);
							// The saved upper-case name is what the automatic path and the scene 0
							// check in OnGameSparksConnected read later.
							PlayerPrefs.SetString("DisplayName", fbauth_response.DisplayName.ToUpper());
							if(CURRENT_SCENE == 0) {
								connectedNameLabel.text = fbauth_response.DisplayName.ToUpper();
							}
						} else {
							Debug.LogWarning(fbauth_response.Errors.JSON);
						}
					});
				}
				else {
					// On a failed login, scene 0 gets its buttons back and the loading panel is
					// hidden.
					if(CURRENT_SCENE == 0) {
						facebookLoginButton.interactable = true;
						playButton.interactable = true;
						loadingHolder.SetActive(false);
					}
					Debug.LogWarning("Facebook Login Failed:" + result.Error);
				}
			});
		}
		else {
			FacebookConnect_bttn();
		}
	}

	public void Share(int level) {

		// level is 1-based: for level 3, the URL carries LEVEL_HIGHSCORES[2] as the score and 3 as
		// the level.
		string url = SHARE_GIT_LINK + "?score=" + StatsManager.LEVEL_HIGHSCORES[level-1] + "&level=" + level;
		Debug.Log("LINK: " + url);
		FB.FeedShare(string.Empty, new Uri(url), string.Empty, string.Empty, string.Empty, null, string.Empty, ShareCallBack);
	}

	private void ShareCallBack (IResult result) {
		// Cancelled and errored shares do nothing. Only a non-empty raw result adds 10 crystals,
		// saves the data and triggers the exit animation.
		if (result.Cancelled) {
		} else if (!string.IsNullOrEmpty(result.Error)) {
		} else if (!string.IsNullOrEmpty(result.RawResult)) {
			StatsManager.CRYSTALS += 10;

			GameObject.Find("DataManager").GetComponent<DataManager>().Save();
			GameObject.Find("FirstTimeReward").GetComponent<Animator>().SetTrigger("Exit");
		}
	}

	private static void PromptForPublish(Action callback = null)
	{
		// Requests the publish_actions permission and logs the result; the callback, if given,
		// runs whether the login succeeded or not.
		FB.LogInWithPublishPermissions(publishPermissions, result =>
		{
			Debug.Log("LoginCallback");
			if (FB.IsLoggedIn)
			{
				Debug.Log("Logged in with ID: " + AccessToken.CurrentAccessToken.UserId +
									"\nGranted Permissions: " +
									AccessToken.CurrentAccessToken.Permissions.ToCommaSeparateList());
			}
			else
			{
				if (result.Error != null)
				{
					Debug.LogError(result.Error);
				}

				Debug.Log("Not Logged In");
			}

			if (callback != null)
			{
				callback();
			}
		});
	}

	private void PromptForPublishCallback() {
		databaseManager.SetScores(StatsManager.LEVELS_COMPLETED, null);
	}

}
