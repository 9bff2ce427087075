/*
 * Moves a following kid toward the player while the joystick is held and handles hits from objects
 * tagged Bullet or Triangle. An active shield absorbs one hit and is used up; otherwise the kid
 * dies and the game ends. Movement runs in FixedUpdate, so the joystick and player references set
 * in Awake must exist by then.
 */
using UnityEngine;

public class Kid : MonoBehaviour {

	Animator animator;

	//Fields
	Vector2 moveVector;
	public Sprite deathSprite;
	public GameObject shieldDeactivate, shieldDeactivate_Particle, PS_DeathParticle;

	float moveSpeed = 5f;

	//References
	Player player;
	VirtualJoystick virtualJoystick;
	Rigidbody2D rigidBody2D;
	LevelManager levelManager;

	void Awake()
	{
		rigidBody2D = GetComponent<Rigidbody2D> ();
		virtualJoystick = GameObject.Find ("Joystick").GetComponent<VirtualJoystick> ();
		player = GameObject.Find ("Player").GetComponent<Player> ();
		animator = GetComponent<Animator> ();

	}

	// Use this for initialization
	void Start () {
		animator.SetTrigger ("In");
	}

	void FixedUpdate()
	{
		Move ();
	}

	//Methods
	public void Move()
	{
		if (Player.ON_JOYSTICK_DOWN) {
			// The step scales with the joystick's Vector() value, so a stronger push closes the
			// gap faster, and MoveTowards never overshoots the player.
			transform.position = Vector2.MoveTowards (transform.position, player.transform.position, moveSpeed * virtualJoystick.Vector () * Time.fixedDeltaTime);
			rigidBody2D.velocity = Vector2.zero;
		} 
		else {
			// Velocity is zeroed in both branches so the rigidbody never keeps momentum; only the
			// position step moves the kid.
			rigidBody2D.velocity = Vector2.zero;
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		//Collision Handler
		if (col.tag == "Bullet" || col.tag == "Triangle") {
			if (!StageManager.GAME_FREEZE) {
				if(col.tag == "Bullet")
					Destroy (col.gameObject);

				if (Player.HAS_SHIELD)
				{
					TouchPowerUp.POWER_UP_ACTIVE = false;
					StageManager.POWER_UP_ACTIVE = false;
					GameObject.Find("ShieldPanel").SetActive(false);
					Player.HAS_SHIELD = false;
					GameObject shieldDeactivate = Instantiate(this.shieldDeactivate, transform.position, Quaternion.identity);
					shieldDeactivate.transform.position = transform.position;
					shieldDeactivate.transform.localScale = transform.localScale;

					GameObject shieldDeactivateParticle = Instantiate(this.shieldDeactivate_Particle, transform.position, Quaternion.identity);
					shieldDeactivateParticle.transform.position = transform.position;
					shieldDeactivateParticle.transform.localScale = transform.localScale;
				}
				else
					Die ();
			}
		}
	}

	void Die()
	{
		// Stops joystick movement before the game-over call.
		VirtualJoystick.CAN_MOVE = false;
		GetComponent<SpriteRenderer> ().sprite = deathSprite;
		GetComponent<CircleCollider2D> ().enabled = false;
		animator.SetTrigger ("Die");
		GameObject deathParticle = Instantiate (PS_DeathParticle, gameObject.transform.position, Quaternion.identity);
		deathParticle.transform.parent = gameObject.transform;
		deathParticle.transform.localPosition = Vector3.zero;
		deathParticle.transform.localScale = Vector3.one;

		// The delay is the length of whichever state layer 0 is in at this call.
		Destroy (gameObject, GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);
		player.GameOver (false);
	}
}
