/*
 * Drives the player craft. Each physics step moves it forward, and once the game has started it
 * also steers, banks, sets engine pitch and keeps firing. A 3×3 grid of fly zones is re-centered
 * on the player by a repeating check. Damage leads either to two seconds of blinking invincibility
 * or to death, whose timed sequence ends the game. Shields and coin magnets are attached as
 * children and replace any previous one.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Player : Character
{
    public enum State { ALIVE, DEAD, INVINCIBLE, STATE_COUNT };

    public string playerName;
    public bool isInAppPurchase;
    public string playerId;
    public bool defaultUnlocked;

    public GameObject flyZonePrefab;
    List<GameObject> flyZones;

    State state;
    bool isVisible;

    protected override void Start()
    {
        base.Start();
        isVisible = true;
        state = State.ALIVE;
        weaponsContainer.SetActive(false);
        Generate9FlyZones();
        // Every 2 s, starting after 1 s, the grid is re-centered on whichever zone now holds the
        // player.
        InvokeRepeating("CheckFlyZones", 1f, 2f);
    }

    void FixedUpdate()
    {
        // Weapons and engine stop while the game is halted or the player is dead, and forward
        // movement halts too.
        if (GameManager.Instance.isPaused ||
            GameManager.Instance.isGameOver ||
            state == State.DEAD)
        {
            weaponsContainer.SetActive(false);
            StopEngineSound();
            return;
        }

        // Forward motion runs even before the game starts. Only steering, sound and firing wait
        // for isStarted.
        transform.Translate(moveSpeed * Vector3.forward * Time.fixedDeltaTime);

        if (GameManager.Instance.isStarted)
        {
            float zrot = GameManager.Instance.touchInputValue * tiltAngle;
            float yrot = GameManager.Instance.touchInputValue * turnSpeed;

            // Yaw accumulates input × turnSpeed each physics step. Roll is set directly to -input
            // × tiltAngle, so the craft levels again when input returns to zero.
            transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y + yrot, -zrot);

            if (!engineAudioSource.isPlaying)
            {
                PlayEngineSound();
            }

            if (!IsFiring())
            {
                StartFiring();
            }

            // The absolute input is used so that left and right turns count alike. It is converted
            // with a 0..1 source range and a 1..2 target range into the engine pitch.
            float pitch = MiscUtil.ConvertValueFromRange1ToRange2(Mathf.Abs(GameManager.Instance.touchInputValue), 0f, 1f, 1f, 2f);
            engineAudioSource.pitch = pitch;
        }
        else
        {
            StopFiring();
        }
    }

    void Generate9FlyZones()
    {
        flyZones = new List<GameObject>();
        float size = flyZonePrefab.GetComponent<BoxCollider>().size.x;
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                var newFlyZone = Instantiate(flyZonePrefab);
                newFlyZone.transform.parent = GameManager.Instance.mapContainer;
                newFlyZone.transform.position = new Vector3((i - 1) * size, 0f, (j - 1) * size);
                newFlyZone.GetComponent<FlyZone>().row = i;
                newFlyZone.GetComponent<FlyZone>().col = j;
                flyZones.Add(newFlyZone);
            }
        }
    }

    void CheckFlyZones()
    {
        foreach (var flyZone in flyZones)
        {
            if (flyZone.GetComponent<Collider>().bounds.Contains(transform.position))
            {
                UpdateFlyZonesWithNewMiddleZone(flyZone);
                break;
            }
        }
    }

    void UpdateFlyZonesWithNewMiddleZone(GameObject newMiddleZone)
    {
        FlyZone fz = newMiddleZone.GetComponent<FlyZone>();
        // This shift moves the entered zone to row 1, column 1. Example: entering row 2, column 1
        // gives a shift of -1, 0. The zone at row 0 then becomes -1, gets a new environment and
        // wraps to row 2 on the far side.
        int newMidRow = 1 - fz.row;
        int newMidCol = 1 - fz.col;
        float size = flyZonePrefab.GetComponent<BoxCollider>().size.x;

        foreach (var flyZone in flyZones)
        {
            int newRow = flyZone.GetComponent<FlyZone>().row + newMidRow;
            int newCol = flyZone.GetComponent<FlyZone>().col + newMidCol;

            if (newRow < 0 || newCol < 0 || newRow >= 3 || newCol >= 3)
            {
                flyZone.GetComponent<FlyZone>().NewEnvironment();  
            }

            // The shift is at most one step, so values lie in -1..3 and a single ±3 brings them
            // back into 0..2.
            newRow = newRow < 0 ? newRow + 3 : newRow;
            newCol = newCol < 0 ? newCol + 3 : newCol;
            newRow = newRow >= 3 ? newRow - 3 : newRow;
            newCol = newCol >= 3 ? newCol - 3 : newCol;

            // Positions are relative to the entered zone, whose own offset is zero. It stays put
            // while the others are placed around it, with the prefab's x size as spacing on both
            // axes.
            flyZone.transform.position = newMiddleZone.transform.position + new Vector3((newRow - 1) * size, 0f, (newCol - 1) * size);
            flyZone.GetComponent<FlyZone>().row = newRow;
            flyZone.GetComponent<FlyZone>().col = newCol;
        }
    }

    /// <summary>
    /// Hits are ignored unless the state is ALIVE, so damage during invincibility or after death
    /// has no effect.
    /// </summary>
    public override void TakeDamage(int damage)
    {
        if (state == State.ALIVE)
        {
            base.TakeDamage(damage);

            if (health > 0)
                BecomeInvincibleInSeconds(2);
            else
                Die();
        }
    }

    public void Die()
    {
        if (state == State.DEAD || state == State.INVINCIBLE)
            return;

        state = State.DEAD;
        Explode();

        MiscUtil.SetChildrenVisibility(gameObject, false);
        StopEngineSound();

        Camera.main.GetComponent<CameraShake>().Shake();

        // Any Screenshots folder under persistentDataPath is deleted with its contents before the
        // game-over screenshot is taken 0.3 s later.
        if (Directory.Exists(Application.persistentDataPath + "/Screenshots"))
        {
            Directory.Delete((Application.persistentDataPath + "/Screenshots"), true);
        }

        // Timeline: a 0.3 s wait, the screenshot, a 1 s wait, then game over. The first game-over
        // path is used only with a score of at least 5 and no earlier revive; otherwise the second
        // is used.
        var mySequence = DOTween.Sequence();
        mySequence.PrependInterval(0.3f);
        mySequence.AppendCallback(() => {
            GameManager.Instance.GetComponent<TakeScreenshot>().TakeGameOverScreenshot();
        });
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(() => {
            if (GameManager.Instance.score >= 5 &&
                !GameManager.Instance.isRevived)
                GameManager.Instance.GameOver1();
            else
                GameManager.Instance.GameOver2();
            GameManager.Instance.HideAdmobBannerAd();
        });
    }

    /// <summary>
    /// Brings a dead player back with 1 health. BecomeInvincibleInSeconds sets INVINCIBLE, and two
    /// seconds later BecomeNormal returns the state to ALIVE and restores the visibility that Die
    /// hid.
    /// </summary>
    public void Revive()
    {
        health = 1;
        BecomeInvincibleInSeconds(2);
        PlayEngineSound();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.engineStartSound);
    }

    public void BecomeInvincibleInSeconds(float seconds)
    {
        BecomeInvincible();
        Invoke("BecomeNormal", seconds);
        InvokeRepeating("Blink", 0f, 0.1f);
    }

    public void BecomeInvincible()
    {
        state = State.INVINCIBLE;
    }

    void BecomeNormal()
    {
        state = State.ALIVE;
        CancelInvoke("Blink");
        isVisible = true;
        MiscUtil.SetChildrenVisibility(gameObject, isVisible);
    }

    void Blink()
    {
        isVisible = !isVisible;
        MiscUtil.SetChildrenVisibility(gameObject, isVisible);
    }

    public bool IsDead()
    {
        return state == State.DEAD;
    }

    public void AddShield(GameObject shield)
    {
        // The old shield is removed before the new one is parented, so the tag cleanup cannot
        // reach the new one.
        RemoveShield();
        shield.transform.parent = transform;
        shield.transform.localPosition = Vector3.zero;
    }

    public void RemoveShield()
    {
        MiscUtil.DestroyChildrenWithTag(transform, "Shield");
    }

    public void AddCoinMagnet(GameObject coinMagnet)
    {
        RemoveCoinMagnet();
        coinMagnet.transform.parent = transform;
        coinMagnet.transform.localPosition = Vector3.zero;
    }

    public void RemoveCoinMagnet()
    {
        MiscUtil.DestroyChildrenWithTag(transform, "CoinMagnet");
    }

    void OnTriggerEnter(Collider other)
    {
        if (!GameManager.Instance.isStarted ||
            GameManager.Instance.isPaused ||
            GameManager.Instance.isGameOver ||
            state == State.DEAD)
        {
            return;
        }

        if (other.CompareTag("Enemy"))
        {
            int damage = other.GetComponent<Enemy>().kamikazeDamage;
            TakeDamage(damage);
        }

        else if (other.CompareTag("Bullet"))
        {
            // Only bullets and missiles not fired by the player hurt it. Colliders with the tag
            // but without the component are ignored.
            if (other.GetComponent<Bullet>() != null && !other.GetComponent<Bullet>().isPlayer)
            {
                int damage = other.GetComponent<Bullet>().damage;
                TakeDamage(damage);
            }
        }

        else if (other.CompareTag("Missile"))
        {
            if (other.GetComponent<Missile>() != null && !other.GetComponent<Missile>().isPlayer)
            {
                int damage = other.GetComponent<Missile>().damage;
                TakeDamage(damage);
            }
        }

        else if (other.CompareTag("PowerupBox"))
        {
            // Flying into a power-up box costs the player 10. The box takes the player's
            // kamikazeDamage in its own trigger.
            TakeDamage(10);
        }

        else if (other.CompareTag("PowerupItem"))
        {
        }

        else if (other.CompareTag("Coin"))
        {
        }
    }
}
