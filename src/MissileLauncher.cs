/*
 * Launches pooled missiles on a fixed-step timer while the game runs, the launcher is on screen
 * and keepFiring is set. Player missiles home on the enemy nearest the player and get level-scaled
 * speed. Enemy missiles home on the player at just above the player's speed. Both scale damage by
 * level.
 */
using UnityEngine;

public class MissileLauncher : MonoBehaviour
{
    public GameObject missilePrefab;    

    public float fireRate;
    public float firstDelay;
    public float missileSpeed;
    public int missileDamage;
    public bool isPlayer;

    private float nextFire;
    private bool keepFiring = true;

    protected void Start()
    {
        nextFire = Time.fixedTime + firstDelay;
        StartFiring();
    }

    void FixedUpdate ()
    {
        if (GameManager.Instance.isPaused || 
            GameManager.Instance.isGameOver ||
            (GameManager.Instance.isFreezed && !isPlayer))
        {
            return;
        }

        // StopFiring only blocks new launches; the timer is not advanced, so after StartFiring a
        // launch happens as soon as the timer is due, which may be the very next step.
        if (Time.fixedTime > nextFire && keepFiring)
        {
            nextFire = Time.fixedTime + fireRate;

            // When the launcher is off screen, the shot is skipped but the timer still advances.
            if (MiscUtil.IsWithinAnyCameraView(gameObject))
            {
                Fire();
            }
        }	
	}

    void OnEnable()
    {
        nextFire = Time.fixedTime + firstDelay;
    }

    public void StartFiring()
    {
        keepFiring = true;
    }

    public void StopFiring()
    {
        keepFiring = false;
    }

    void Fire()
    {
        var missileSpeedMultiplier = 0.025f;
        // Values grow by 2.5% per level; at level 10, damage 40 becomes 40 + (int)10 = 50 and
        // speed 8 becomes 10.
        var actualMissileSpeed = missileSpeed + missileSpeed * GameManager.Instance.currentLevel * missileSpeedMultiplier;
        var actualMissileDmg = missileDamage + (int)(missileDamage * GameManager.Instance.currentLevel * missileSpeedMultiplier);

        GameObject newMissile = PoolManager.GetPool(missilePrefab).Get(transform.position, transform.rotation);
        newMissile.transform.parent = GameManager.Instance.mapContainer;
        newMissile.GetComponent<Missile>().damage = actualMissileDmg;
        if (isPlayer)
        {
            newMissile.GetComponent<Missile>().moveSpeed = actualMissileSpeed;
            // With no enemies spawned, this target is null and the missile flies straight ahead.
            newMissile.GetComponent<Missile>().SetTarget(FindClosestEnemyTarget());
            SoundManager.Instance.PlaySfx(SoundManager.Instance.missileLaunchSound);
        }
        else
        {
            // always slighty faster than player
            var player = GameManager.Instance.player.GetComponent<Player>();
            newMissile.GetComponent<Missile>().moveSpeed = player.moveSpeed + 0.2f;
            newMissile.GetComponent<Missile>().SetTarget(player.transform);
        }
    }

    private Transform FindClosestEnemyTarget()
    {
        Transform playerTrans = GameManager.Instance.player.transform;
        int numEnemy = GameManager.Instance.spawnedEnemies.Count;

        Transform closestTarget = numEnemy > 0 ? GameManager.Instance.spawnedEnemies[0].transform : null;
        // Distances are measured from the player, not the launcher, and compared squared, which
        // keeps the order without a square root; on a tie the earlier enemy wins.
        float closestDistSqr = closestTarget != null ? (playerTrans.position - closestTarget.position).sqrMagnitude : 0;

        for (int i = 1; i < numEnemy; i++)
        {
            float distSqr = (playerTrans.position - GameManager.Instance.spawnedEnemies[i].transform.position).sqrMagnitude;

            if (distSqr < closestDistSqr)
            {
                closestTarget = GameManager.Instance.spawnedEnemies[i].transform;
                closestDistSqr = distSqr;
            }
        }

        return closestTarget;
    }
}
