/*
 * Moves a pooled homing missile along the ground plane, steering left or right toward its target.
 * It explodes on the opposing side's units, shots and shields, and is removed at the boundary.
 * SetTarget must be called after each pool fetch, because it sets the target and restarts the
 * five-second auto-explode timer. Every removal goes through DestroyWithFx, which returns the
 * object via its PoolableObject with or without an explosion.
 */
using UnityEngine;

[RequireComponent(typeof(PoolableObject))]
public class Missile : MonoBehaviour
{
    public Renderer missileRenderer;
    public int damage;
    public float moveSpeed;
    public float turnSpeed;
    public GameObject explosionPrefab;
    public bool isPlayer;

    public float autoExplodeDuration = 5.0f;
    private Transform aimingTarget;
    private float turnThreshold = 5;

    protected void Start()
    {
        turnThreshold = 5;
    }

    public void SetTarget(Transform target)
    {
        aimingTarget = target;
        autoExplodeDuration = 5.0f;
    }
	
	void FixedUpdate ()
    {
        if (GameManager.Instance.isPaused ||
            (GameManager.Instance.isFreezed && !isPlayer))
        {
            return;
        }

        // track target
        if (aimingTarget != null)
        {
            float turn = 0;
            // Signed yaw angle about world up from the missile's heading to the target; a positive
            // value means the target is to the right.
            var rotToRotate = Vector3.SignedAngle(transform.forward, aimingTarget.position - transform.position, Vector3.up);
            // Within ±5 degrees the missile holds its course; outside that band it turns a fixed
            // turnSpeed degrees per fixed step, so turnSpeed 3 with a target 30 degrees right adds
            // 3 degrees each step until the target is inside the band.
            if (rotToRotate < -turnThreshold)
            {
                turn = -1;
            }
            else if (rotToRotate > turnThreshold)
            {
                turn = +1;
            }

            var rot = turn * turnSpeed;
            // Rebuilding the rotation from yaw alone drops any pitch or roll, so forward stays
            // level.
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + rot, 0);

            // The timer runs only while a target is set; a missile without one flies on until it
            // leaves the boundary.
            autoExplodeDuration -= Time.fixedDeltaTime;
            if (autoExplodeDuration <= 0)
            {
                // Destroy self without fx if not visible
                if (missileRenderer.isVisible)
                {
                    DestroyWithFx(true);
                }
                else
                {
                    DestroyWithFx(false);
                }
            }
        }

        // move only x/z axes
        transform.Translate(moveSpeed * Vector3.forward * Time.fixedDeltaTime);
        // Height moves toward 0 at 1 unit per second.
        transform.position = new Vector3(transform.position.x, Mathf.MoveTowards(transform.position.y, 0, Time.fixedDeltaTime), transform.position.z);
	}

    public void DestroyWithFx(bool isFx)
    {
        if (isFx)
        {
            if (isPlayer)
            {
                SoundManager.Instance.PlaySfx(SoundManager.Instance.explosionSound);
            }
            GameObject explosionParticle = Instantiate(explosionPrefab, transform.position, transform.rotation);
            explosionParticle.transform.parent = GameManager.Instance.mapContainer;
            SoundManager.Instance.PlaySfx(SoundManager.Instance.explosionSound);
        }

        GetComponent<PoolableObject>().RemoveFromPool();
    }

    void OnTriggerEnter(Collider other)
    {
        // Missiles that no camera can see ignore all triggers.
        if (!missileRenderer.isVisible)
        {
            return;
        }

        // damage enemy/player
        if (other.CompareTag("Player"))
        {
            if (!isPlayer)
            {
                DestroyWithFx(true);
            }
        }
        else if (other.CompareTag("Enemy"))
        {
            if (isPlayer)
            {
                DestroyWithFx(true);
            }
        }

        // self destroy by collision
        if (other.CompareTag("Bullet"))
        {
            Bullet bullet = other.GetComponent<Bullet>();
            if (bullet != null)
            {
                // Explodes only on a shot from the other side; bullets and missiles from the same
                // side pass through.
                if ((isPlayer && !bullet.isPlayer) || (!isPlayer && bullet.isPlayer))
                {
                    DestroyWithFx(true);                                        
                }
            }
        }
        else if (other.CompareTag("Missile"))
        {
            Missile missile = other.GetComponent<Missile>();
            if (missile != null)
            {
                if ((isPlayer && !missile.isPlayer) || (!isPlayer && missile.isPlayer))
                {
                    DestroyWithFx(true);
                }
            }
        }        
        else if (other.CompareTag("PowerupBox"))
        {
            if (isPlayer)
            {
                DestroyWithFx(true);
            }    
        }
        else if (other.CompareTag("PowerupItem") || other.CompareTag("Coin"))
        {
            // nothing
        }
        else
        {
            // enemy missiles explode on shield
            if (other.CompareTag("Shield"))
            {
                // Only enemy missiles are stopped by a shield.
                if (!isPlayer)
                {
                    DestroyWithFx(true);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // destroy this fx if not visible
        if (other.CompareTag("Boundary"))
        {
            DestroyWithFx(false);
        }
    }
}
