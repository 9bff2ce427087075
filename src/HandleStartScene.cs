/*
 * Sends the very first run to scene 2 and every later run to scene 1, and records the first run in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleStartScene : MonoBehaviour {

	public LevelManager levelManager;

	public void SelectLevel()
	{
		if (PlayerPrefs.GetInt ("FirstTime") == 0) {
			PlayerPrefs.SetInt ("FirstTime", 1);
			LevelManager.SCENE_INDEX_TO_CHANGE = 2;
			levelManager.SelectLevel ();
		} else {
			LevelManager.SCENE_INDEX_TO_CHANGE = 1;
			levelManager.SelectLevel ();
		}
	}
}
