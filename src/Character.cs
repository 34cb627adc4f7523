/*
 * Holds the movement, audio and weapon settings shared by flying units built on a hittable, pooled
 * object. Awake copies the base speed into the live speed, and Start sets up the looping engine
 * source and sizes the health bar. The public methods toggle engine audio, spawn an explosion and
 * switch firing by activating or deactivating the weapons container.
 */
using UnityEngine;
using UnityEngine.Analytics;

[RequireComponent(typeof(PoolableObject))]
public class Character : HittableObject
{
	public float initialMoveSpeed;

	/// <summary>
	/// Live speed, reset from initialMoveSpeed on each Awake; Enemy.IncreaseStatsByPercentage
	/// scales it.
	/// </summary>
	[HideInInspector] public float moveSpeed;

	public float turnSpeed;

	public float tiltAngle;

	public int kamikazeDamage;

	public GameObject weaponsContainer;

	public GameObject explosionPrefab;

	public AudioClip explosionSound;

	public AudioSource engineAudioSource;

	public AudioClip engineAudioClip;

	protected override void Awake()
	{
		base.Awake();

		moveSpeed = initialMoveSpeed;
	}

	protected override void Start()
	{
		base.Start();

		if (engineAudioSource) {
			engineAudioSource.loop = true;
			
			engineAudioSource.clip = engineAudioClip;

			engineAudioSource.volume = 0.1f;
		}

		if (healthBar != null) {
			healthBar.SetMaxHealth(health);
		}
	}

	public void PlayEngineSound()
	{
		// The engine plays only on the object tagged as player, and only when the music preference
		// is not 0; a missing key counts as on because its default is 1.
		if (!CompareTag(Constants.TagPlayer) || PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1) == 0) {
			return;
		}
		
		if (engineAudioSource) {
			engineAudioSource.Play();
		}
	}

	public void StopEngineSound()
	{
		if (engineAudioSource) {
			engineAudioSource.Stop();
		}
	}

	public void Explode() {

		GameObject fx = Instantiate(explosionPrefab, transform.position, transform.rotation);
		fx.transform.SetParent(transform.parent);

		SoundManager.Instance.PlaySfx(explosionSound);
	}

	public bool IsFiring() {
		return weaponsContainer.activeSelf;
	}

	public void StopFiring() {
		weaponsContainer.SetActive(false);
	}

	public void StartFiring() {
		weaponsContainer.SetActive(true);
	}
}
