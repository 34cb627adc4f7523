using UnityEngine;

public class PowerupBomb : Powerup 
{
	protected override void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Singleton<SoundManager>.Instance.PlaySfx(Singleton<SoundManager>.Instance.pickupPowerupBombSound);
            Singleton<GameManager>.Instance.DestroyVisibleObjectsAndScore(true);
        }

        base.OnTriggerEnter(other);
    }
}
