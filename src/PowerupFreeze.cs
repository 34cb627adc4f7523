/*
 * Freezes enemies for freezeDuration seconds when the player touches it, then the base pickup
 * handling removes it.
 */
using UnityEngine;

public class PowerupFreeze : Powerup
{
    public float freezeDuration = 5f;

    bool isTick;

    protected override void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameManager.Instance.FreezeEnemies(freezeDuration);
        }

        base.OnTriggerEnter(other);
    }
}
