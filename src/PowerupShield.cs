/*
 * Gives the player a shield whose BlinkAndDestroy wait is set to shieldDuration before attaching.
 * AddShield removes any shield already present first.
 */
using UnityEngine;

public class PowerupShield : Powerup
{
    public GameObject shieldPrefab;
    public float shieldDuration = 10f;

    protected override void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player")
        {
            GameObject shield = Instantiate(shieldPrefab);
            shield.GetComponent<BlinkAndDestroy>().startWaitDuration = shieldDuration;
            other.GetComponent<Player>().AddShield(shield);
        }

        base.OnTriggerEnter(other);
    }
}
