/*
 * Moves a projectile every physics step and removes it when it hits something on the opposing side
 * or leaves the boundary. FixedUpdate respects GameManager's pause and freeze flags. The trigger
 * handlers call DestroyWithFx, which can play a hit sound and spawn particles before handing the
 * object to PoolableObject.RemoveFromPool.
 */
using UnityEngine;

[RequireComponent(typeof(PoolableObject))]
public class Bullet : MonoBehaviour {

	public GameObject hitParticlePrefab;
	public int damage;
	/// <summary>
	/// Forward travel in units per second. Height separately eases toward y = 0 at one unit per
	/// second.
	/// </summary>
	public float speed;
	public Renderer bulletRenderer;
	public bool isPlayer;

	// Bullet only in FixedUpdate() for the rigidbody to work properly 
	void FixedUpdate () 
	{
		// Pause stops every bullet, but freeze stops only enemy bullets, so player shots keep
		// flying while enemies are frozen.
		if (GameManager.Instance.isPaused || (GameManager.Instance.isFreezed && !isPlayer))
			return;
		// Move bullet forward 
		transform.Translate(speed*Vector3.forward*Time.fixedDeltaTime);

		// Move down to level the bullet
		transform.position = new Vector3(transform.position.x, Mathf.MoveTowards(transform.position.y, 0f, Time.fixedDeltaTime), transform.position.z);
	}

	public void DestroyWithFx(bool isFx)
	{
		if (isFx)
		{
			// Play sounds
			if (isPlayer)
				SoundManager.Instance.PlaySfx(SoundManager.Instance.bulletHitSound);

			// hit partilce
			GameObject hitParticleClone = Instantiate (hitParticlePrefab, transform.position, transform.rotation);
			hitParticleClone.transform.parent = this.transform.parent;
		}
		GetComponent<PoolableObject>().RemoveFromPool();
	}

	void OnTriggerEnter (Collider other) 
	{
		// Hits are ignored while no camera renders the bullet, so off-screen bullets pass through
		// targets.
		if (!bulletRenderer.isVisible)
            return;
        
		if (other.CompareTag("Player")) 
		{
			if (!isPlayer)
				DestroyWithFx(true);
		} 
		else if (other.CompareTag("Enemy")) 
		{
			if (isPlayer)
				DestroyWithFx (true);
		}
		else if (other.CompareTag("Bullet")) 
		{
			if (other.GetComponent<Bullet>() != null)
			{
				// Removed only when the two bullets belong to opposite sides. Two player bullets
				// pass through each other.
				if ((isPlayer && !other.GetComponent<Bullet>().isPlayer) || (!isPlayer && other.GetComponent<Bullet>().isPlayer))
					DestroyWithFx (true);
			}
		}
		else if (other.CompareTag("Missile"))
		{
			if (other.GetComponent<Missile>() != null)
			{
				if ((isPlayer && !other.GetComponent<Missile>().isPlayer) || (!isPlayer && other.GetComponent<Missile>().isPlayer))
					DestroyWithFx (true);
			}
		}
		else if (other.CompareTag ("PowerupBox"))
		{
			if (isPlayer)
				DestroyWithFx (true);
		}
		else if (other.CompareTag("PowerupItem") || other.CompareTag("Coin"))
		{
			// Do nothing
		}
		else if (other.CompareTag("Shield"))
		{
			if (!isPlayer)
				DestroyWithFx(true);
		}
		
	}

	void OnTriggerExit (Collider other) 
	{
		if (other.CompareTag ("Boundary"))
		{
			// Leaving the boundary removes the bullet with no sound or particles.
			DestroyWithFx (false);
		}
	}
}
