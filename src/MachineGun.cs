/*
 * Fires pooled bullets on a fixed-step timer while the game runs and the gun is on screen, with
 * speed and damage raised by the current level. Player guns also get their own AudioSource and,
 * for rapid fire, a looping particle and sound. StopGunEffect ends these whenever firing is
 * halted.
 */
using UnityEngine;

public class MachineGun : MonoBehaviour
{
    public GameObject bulletPrefab;     

    public float fireRate;
    public float firstDelay;
    public float bulletSpeed;
    public int bulletDamage;
    public bool isPlayer;

    private float nextFire;
    private AudioSource machineGunAudioSource;
    private bool isRapidFire;
    private GameObject machineGunParticle;

    protected void Start()
    {
        nextFire = Time.fixedTime + firstDelay;
        InitGunSound();
    }

    private void InitGunSound()
    {
        if (isPlayer)
        {
            machineGunAudioSource = gameObject.AddComponent<AudioSource>();
            machineGunAudioSource.volume = 0.15f;
            machineGunAudioSource.playOnAwake = false;

            // A fireRate of 0.2 s or less counts as rapid fire and uses a looping clip; slower
            // guns replay a single shot for each bullet.
            isRapidFire = fireRate > 0.2f ? false : true;

            if (isRapidFire)
            {
                machineGunAudioSource.clip = SoundManager.Instance.machineGunLoopSound;
            }
            else
            {
                machineGunAudioSource.clip = SoundManager.Instance.machineGunSound;
            }

            machineGunAudioSource.loop = isRapidFire;
        }
    }

    void FixedUpdate()
    {
        // Freeze halts only enemy guns, while pause and game over halt all guns; the stop runs on
        // every fixed step while halted.
        if (GameManager.Instance.isPaused || GameManager.Instance.isGameOver || 
            (GameManager.Instance.isFreezed && !isPlayer))
        {
            StopGunEffect();
            return;
        }

        if (Time.fixedTime > nextFire)
        {
            // The timer advances even when the gun is off screen, so skipped shots are dropped
            // rather than queued.
            nextFire = Time.fixedTime + fireRate;

            if (MiscUtil.IsWithinAnyCameraView(gameObject))
            {
                Fire();
            }
        }
    }

    void OnEnable()
    {
        // Re-enabling the gun restarts the initial delay.
        nextFire = Time.fixedTime + firstDelay;        
    }

    void OnDisable()
    {
        StopGunEffect();
    }

    void Fire()
    {
        var bulletSpeedMultiplier = 0.025f;
        // Speed and damage both grow by 2.5% per level; at level 4, speed 10 becomes 11 and damage
        // 20 becomes 20 + (int)2.0 = 22, with the damage fraction truncated.
        var actualBulletSpeed = bulletSpeed + bulletSpeed * GameManager.Instance.currentLevel * bulletSpeedMultiplier;
        var actualBulletDmg = bulletDamage + (int)(bulletDamage * GameManager.Instance.currentLevel * bulletSpeedMultiplier);

        GameObject newBullet = PoolManager.GetPool(bulletPrefab).Get(transform.position, transform.rotation);
        newBullet.transform.parent = GameManager.Instance.mapContainer;
        newBullet.GetComponent<Bullet>().speed = actualBulletSpeed;
        newBullet.GetComponent<Bullet>().damage = actualBulletDmg;

        if (isPlayer)
        {
            PlayGunEffect();
        }
    }

    private void PlayGunEffect()
    {
        // Only one looping particle is kept while rapid fire continues; single-shot guns never
        // create one.
        if (machineGunParticle == null && isRapidFire)
        {
            machineGunParticle = Instantiate(UIManager.Instance.machineGunParticlePrefab, transform.position, transform.rotation);
            machineGunParticle.transform.parent = transform;
            ParticleSystem pSys = machineGunParticle.GetComponent<ParticleSystem>();            
            ParticleSystem.MainModule pSysMain = pSys.main;
            pSysMain.loop = isRapidFire;          
        }

        if (PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1) == 0)
        {
            return;
        }

        // A looping clip is started only if it is not already playing, while a single-shot clip
        // restarts on every shot.
        if (!machineGunAudioSource.isPlaying || !isRapidFire)
        {
            machineGunAudioSource.Play();
        }
    }

    private void StopGunEffect()
    {
        // stop loop sfx
        if (machineGunAudioSource)
        {
            machineGunAudioSource.Stop();
        }

        // destroy particle
        MiscUtil.DestroyChildrenWithType(transform, typeof(ParticleSystem));
    }
}
