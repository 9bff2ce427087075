/*
 * Fires bullet prefabs on a cooldown while the stage is running. For non-stalking enemies, the
 * cooldown and the start delay are scaled by the joystick's Vector value. Stalking enemies turn to
 * face the player each step and cool down by real time. Each bullet takes the enemy's colour, pose
 * and scale, plus long or stalking behaviour.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public GameObject bullet;

    public float frequency;

    public bool LONG_BULLET;
    public bool STALKING;

    public float delay;

    float time;

    VirtualJoystick virtualJoystick;

    GameObject player;

    void Awake()
    {
        virtualJoystick = GameObject.Find("Joystick").GetComponent<VirtualJoystick>();
        player = GameObject.Find("Player");
    }

    void Start()
    {
        time = 0.0f;

        if (STALKING)
            LookAtPlayer();
    }

    void FixedUpdate()
    {
        if (delay > 0.0f)
        {
            // The start delay also scales by the joystick value, so a zero value pauses the
            // countdown.
            delay -= Time.fixedDeltaTime * virtualJoystick.Vector();
            return;
        }

        if (!StageManager.GAME_FREEZE && StageManager.GAME_START)
        {
            // Cooldown example: frequency 2, multiplier 1 and joystick value 1 remove 2 per second
            // from 1.0, so a shot fires every half second. Stalking enemies skip the joystick
            // factor.
            if (time > 0.0f)
            {
                if (!STALKING)
                {
                    time -= Time.fixedDeltaTime * virtualJoystick.Vector() * frequency * StageManager.BULLET_SPEED_MULTIPLIER;
                } else
                {
                    time -= Time.fixedDeltaTime * frequency * StageManager.BULLET_SPEED_MULTIPLIER;
                }
            }
            else
            {
                Shoot();
            }

            if (this.STALKING)
                LookAtPlayer();
        }
    }

    void Shoot()
    {
        GameObject _bullet = Instantiate(bullet, transform.position, transform.rotation);
        _bullet.GetComponent<SpriteRenderer>().color = gameObject.GetComponent<SpriteRenderer>().color;

        _bullet.transform.localEulerAngles = transform.localRotation.eulerAngles;
        _bullet.transform.localPosition = transform.localPosition;

        Bullet bull = _bullet.GetComponent<Bullet>();

        // Restarts the cooldown. The bullet's type is set from the flags, and a long bullet takes
        // priority over stalking.
        time = 1.0f;

        if (this.LONG_BULLET)
        {
            bull.finalScaleX = 4.25f;
            bull.long_bullet = true;
        }
        else if (this.STALKING)
        {
            bull.stalking_bullet = true;
        }

        bull.parentScale = transform.localScale.x;
    }

    void LookAtPlayer()
    {
        Vector3 dir = player.transform.position - transform.position;
        // Atan2 gives the angle from the enemy to the player in degrees, and the rotation about Z
        // points the enemy's local X axis at the player.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }
}
