/*
 * A pickup that drifts forward at a random 1 to 2 units per second. Its particle effect is a child
 * so the effect follows it.
 */
using UnityEngine;

public class Powerup : EdibleObject 
{
    public GameObject powerupParticlePrefab;

    protected float moveSpeed;

    void Start()
    {
        moveSpeed = UnityEngine.Random.Range(1f, 2f);

		GameObject powerupParticle = Instantiate(powerupParticlePrefab, transform.position, transform.rotation);
		powerupParticle.transform.parent = transform;
    }

	void Update()
	{
		transform.Translate(moveSpeed * Vector3.forward * Time.deltaTime);
	}
}
