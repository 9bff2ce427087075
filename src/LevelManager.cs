using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton. The first instance survives scene loads; later duplicates destroy
/// themselves.
/// </summary>
public class LevelManager : MonoBehaviour {

	public AudioScript audioScript;
    public static int NUMBEROFLEVELS = 100;
	static LevelManager _instance;
	Animator fadeOutPanelAnimator;

	/// <summary>
	/// Build index: 1 is the level picker, 2 the first-run scene, and level N is at N+1.
	/// </summary>
	public static int SCENE_INDEX_TO_CHANGE; // Scene to change base on given index; Start Screen to Level Screen
	public static int CURRENT_ACTIVE_SCENE; // Current active scene to load; This be set depending on the chosen scene to change

    void Awake()
    {
        if (!_instance)
            _instance = this;
        else
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);
    }

    /*
	* The actual script for initializing Level Scene
	*/
    public void SelectLevel()
	{
		fadeOutPanelAnimator = GameObject.Find ("FadeOutPanel").GetComponent<Animator> ();
		fadeOutPanelAnimator.SetTrigger ("FadeIn");
		CURRENT_ACTIVE_SCENE = SCENE_INDEX_TO_CHANGE;
		StartCoroutine(LoadNewScene());
		// Passes the previous index (SCENE_INDEX_TO_CHANGE - 1) and the current level, computed
		// before the new scene loads.
		audioScript.FadeOutAndTransition (SCENE_INDEX_TO_CHANGE - 1, CurrentLevel());

    }

	IEnumerator LoadNewScene()
	{
		// The delay gives the fade panel half a second to play before the load begins.
		yield return new WaitForSeconds (0.5f);
		AsyncOperation async = Application.LoadLevelAsync (SCENE_INDEX_TO_CHANGE);
		while (!async.isDone) {
			yield return null;
		}
	}

	public int NumberOfLevels()
	{
		// Assumes two non-level scenes sit in the build settings.
		return SceneManager.sceneCountInBuildSettings - 2;
	}

	public int CurrentLevel()
	{
		return SceneManager.GetActiveScene ().buildIndex - 1;
	}
}
