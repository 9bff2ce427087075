/*
 * Paired portals: when the player enters an armed portal and comes within 0.5 units of its centre,
 * the player is moved to the partner portal. Both animators show Active while the player is inside
 * either trigger.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{

    public Teleport partner;
    public bool canTeleport;
    bool isInside;
    private Transform player_T;
    private GameObject player;

    void Awake()
    {
        isInside=false;
        // Requires an active object named Player when the portal loads.
        player = GameObject.Find("Player");
        player_T = player.GetComponent<Transform>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && canTeleport)
        {
            isInside = true;
        }
        if (col.tag == "Player")
        {
            gameObject.GetComponent<Animator>().SetBool("Active", true);
            partner.gameObject.GetComponent<Animator>().SetBool("Active", true);

        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            isInside = false;
            gameObject.GetComponent<Animator>().SetBool("Active", false);
            partner.gameObject.GetComponent<Animator>().SetBool("Active", false);
        }
    }

    void Update()
    {
        ReloadPortal();
        TeleportPlayer();
    }

    void ReloadPortal()
    {
        // While the player is outside the trigger, a portal is armed only if the player is more
        // than 1 unit away. Arriving on the partner therefore does not send the player back until
        // they walk away.
        if (!isInside)
        {
            if (Vector3.Distance(transform.position, player_T.position) > 1)
            {
                canTeleport = true;
            }
            else
            {
                canTeleport = false;
            }
        }

    }

    void TeleportPlayer()
    {
        if (isInside && Vector3.Distance(transform.position, player_T.position) < 0.5f)
        {
            canTeleport = false;
            partner.canTeleport = false;
            player_T.position = partner.transform.position;
            player.GetComponent<Animator>().SetTrigger("In");
        }
    }
}
