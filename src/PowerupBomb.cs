/*
 * On player contact it clears visible objects for score. The base call then plays the pickup sound
 * and destroys the bomb.
 */
using UnityEngine;

public class PowerupBomb : Powerup 
{
	protected override void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.pickupPowerupBombSound);
            GameManager.Instance.DestroyVisibleObjectsAndScore(true);
        }

        base.OnTriggerEnter(other);
    }
}
