/*
 * A floating crate that drifts at a random speed and heading and breaks into a random power-up
 * when its health runs out. Only the player's body, bullets or missiles damage it, and only while
 * its model is seen by a camera.
 */
using UnityEngine;

public class PowerupBox : HittableObject
{
    public GameObject boxModel;
	public GameObject[] powerupPrefabs;
    public GameObject explosionPrefab;

    float moveSpeed;
    bool isCrashed;

    protected override void Start()
    {
        base.Start();

        isCrashed = false;

        moveSpeed = Random.Range(1f, 2f);
        transform.rotation = Quaternion.Euler(new Vector3(0f, Random.Range(0f, 360f), 0f));
        boxModel.GetComponent<Rotator>().speed = Random.Range(0.5f, 1f);
    }

    public override void TakeDamage(int damage)
    {
        base.TakeDamage(damage);

        // isCrashed prevents a second crash when several hits land before the deferred Destroy
        // takes effect.
        if (health <= 0 && !isCrashed)
        {
            CrashBox();
        }
    }

    void Update() 
    {
        if (!GameManager.Instance.isPaused)
        {
            transform.Translate(moveSpeed * Vector3.forward * Time.deltaTime);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Renderer.isVisible is true only when some camera renders the model, so an off-screen box
        // ignores all triggers.
        if (!boxModel.GetComponent<Renderer>().isVisible)
            return;

        if (other.CompareTag("Player"))
        {
            int damage = other.GetComponent<Player>().kamikazeDamage;
            TakeDamage(damage);
        }

        else if (other.CompareTag("Bullet"))
        {
            if (other.GetComponent<Bullet>() != null && other.GetComponent<Bullet>().isPlayer)
            {
                int damage = other.GetComponent<Bullet>().damage;
                TakeDamage(damage);
            }
        }

        else if (other.CompareTag("Missile"))
        {
            if (other.GetComponent<Missile>() != null && other.GetComponent<Missile>().isPlayer)
            {
                int damage = other.GetComponent<Missile>().damage;
                TakeDamage(damage);
            }
        }
    }

    void CrashBox()
    {
        isCrashed = true;

        // The power-up and the explosion are parented to the box's parent so they outlive the box,
        // which is destroyed next.
        SpawnRandomPowerup();
        GameObject explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
        explosion.transform.parent = transform.parent;

        SoundManager.Instance.PlaySfx(SoundManager.Instance.crashWoodSound);
        Destroy(gameObject);
    }

    void SpawnRandomPowerup()
    {
        GameObject powerupPrefab = powerupPrefabs[Random.Range(0, powerupPrefabs.Length)];
        GameObject powerup = Instantiate(powerupPrefab, transform.position, transform.rotation);
        powerup.transform.parent = transform.parent;
    }

    public void IncreaseHealthByValue(int value)
    {
        // Health is set from initialHealth, not from the current value. With an initial health of
        // 3 and a value of 2, health becomes 5 however much damage was taken.
        health = initialHealth + value;
    }
}
