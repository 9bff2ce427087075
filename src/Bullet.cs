using UnityEngine;

/// <summary>
/// Flies straight along its facing (+X of its rotation) and moves only while the player moves,
/// except a stalking bullet, which runs on real time like its enemy's timer.
/// </summary>
public class Bullet : MonoBehaviour
{
    public float speed = 5f;
    public float distance = 20f;

    public float finalScaleX;
    public bool long_bullet;
    public bool stalking_bullet;
    public float parentScale;

    public bool hasBeenHit;

    VirtualJoystick virtualJoystick;
    float travelled;

    void Awake()
    {
        virtualJoystick = GameObject.Find("Joystick").GetComponent<VirtualJoystick>();
    }

    void Start()
    {
        // The enemy sets parentScale right after Instantiate, so it is read here, not in Awake.
        transform.localScale = Vector3.one * parentScale;
    }

    void FixedUpdate()
    {
        if (StageManager.GAME_FREEZE)
            return;

        float timeFactor = stalking_bullet ? 1.0f : virtualJoystick.Vector();
        float step = speed * timeFactor * StageManager.BULLET_SPEED_MULTIPLIER * Time.fixedDeltaTime;

        transform.position += transform.rotation * Vector3.right * step;
        travelled += step;

        // A long bullet stretches towards its final length as it flies.
        if (long_bullet)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Min(scale.x + step, finalScaleX);
            transform.localScale = scale;
        }

        if (travelled >= distance)
            Destroy(gameObject);
    }
}
