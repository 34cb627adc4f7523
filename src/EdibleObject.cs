/*
 * Base pickup: touching a Player-tagged collider plays the power-up sound and destroys this
 * object.
 */
using UnityEngine;

public class EdibleObject : MonoBehaviour 
{
	protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.powerUpSound);
            Destroy(gameObject);
        }
    }
}
