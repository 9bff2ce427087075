/*
 * Turns a waiting kid into a rescued one the first time the player touches it outside a freeze. It
 * counts the kid and opens the portal once enough kids are saved.
 */
using UnityEngine;

public class InactiveKid : MonoBehaviour {

	public GameObject kidPrefab;
	public GameObject particle;

	GameObject portal;

	bool collided = false;

	void Awake()
	{
		portal = GameObject.Find ("Portal");
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "Player" && !collided && !StageManager.GAME_FREEZE) {
			// Set first so that repeat trigger calls are ignored until the deferred Destroy takes
			// effect.
			collided = true;
			Player.KID_COUNT++;
			if (Player.KID_COUNT >= StageManager.NUMBER_OF_KIDS_TO_SAVE) {
				portal.GetComponent<Animator> ().SetTrigger ("0");
			}
			GameObject inactiveKid = Instantiate (particle, transform.position, Quaternion.identity);
			inactiveKid.transform.localScale = Vector3.one;
			inactiveKid.transform.localPosition = transform.position;
			Destroy (gameObject);
		}
	}
}
