using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// One frame at 60 fps, about 0.0167 s; loops that poll for a spawn step by this amount so they
    /// stop on the first frame it shows up.
    /// </summary>
    const float Frame = 1f / 60f;
    // Enough for a few fixed steps, so that triggers between objects just placed are sent.
    const float Steps = 0.05f;

    /// <summary>
    /// A tap one second in, while the curtain still animates, is ignored. A second tap at four
    /// seconds, the same wait LoadGame uses, starts play, shows the HUD, stops the menu music and
    /// starts the plane firing.
    /// </summary>
    [Fact]
    public void TappingTheTutorialStartsPlayingOnceTheCurtainHasOpened()
    {
        Engine.LoadScene(1);
        Run(1f);
        Assert.True(UI.cloudsCurtain.IsAnimating());
        Do("press TutorialPanel OnTapScreen");
        Assert.False(Game.isStarted);
        Assert.True(IsOpen("TutorialPanel"));
        Assert.True(SoundManager.Instance.musicSource.isPlaying);

        Run(3f);
        Do("press TutorialPanel OnTapScreen");
        Run(0.5f);

        Assert.True(Game.isStarted);
        Assert.False(IsOpen("TutorialPanel"));
        Assert.True(UI.scoreStat.activeSelf);
        Assert.True(UI.levelStat.activeSelf);
        Assert.True(UI.pauseButton.gameObject.activeSelf);
        Assert.False(SoundManager.Instance.musicSource.isPlaying);
        Assert.True(ThePlayer.IsFiring());
        Assert.NotEmpty(MapObjects("PlayerBullet(Clone)"));
    }

    /// <summary>
    /// Headings are compared with Turn so that wrapping at 360 does not matter. A left touch drives
    /// the input toward -1 and rolls the plane 25 to 30 degrees. A right touch rolls it the other
    /// way, and lifting the finger lets input and engine pitch settle back within 1.5 s.
    /// </summary>
    [Fact]
    public void TouchingEitherHalfTurnsAndTiltsThePlaneAndLiftingEasesBack()
    {
        StartPlaying();
        Transform plane = Game.player.transform;
        float yaw = plane.eulerAngles.y;

        Do("touch left");
        Run(0.5f);
        Assert.True(Game.touchInputValue < -0.9f);
        Assert.True(Turn(yaw, plane.eulerAngles.y) < -30f);
        Assert.InRange(Turn(0f, plane.eulerAngles.z), 25f, 30f);
        Assert.True(ThePlayer.engineAudioSource.pitch > 1.9f);

        yaw = plane.eulerAngles.y;
        Do("touch right");
        Run(0.5f);
        Assert.True(Game.touchInputValue > 0.7f);
        Assert.True(Turn(yaw, plane.eulerAngles.y) > 10f);
        Assert.InRange(Turn(0f, plane.eulerAngles.z), -30f, -20f);

        Do("touch off");
        Run(1.5f);
        Assert.InRange(Game.touchInputValue, -0.01f, 0.01f);
        Assert.InRange(ThePlayer.engineAudioSource.pitch, 1f, 1.01f);
    }

    [Fact]
    public void DriftingPastTheThresholdRecentresTheWholeMapAndEnemyCheckpoints()
    {
        StartPlaying();
        Run(1.1f);
        while (Game.player.transform.position.magnitude < 3f)
            Run(Frame);
        Do("press GameManager PauseGame");
        Vector3 drift = Game.player.transform.position;

        // Just inside the threshold nothing moves (coins and score texts, which go on by themselves while
        // paused, are left out).
        List<Transform> children = Game.mapContainer.Cast<Transform>().ToList();
        List<Vector3> before = children.Select(c => c.position).ToList();
        // The threshold is compared with the squared distance, so a value just above
        // drift.sqrMagnitude must leave everything in place.
        Game.overFloatingThreshold = drift.sqrMagnitude + 0.01f;
        Run(Frame);
        Assert.Equal(drift, Game.player.transform.position);
        // Only children that stayed put during the paused frame are kept, so objects that move on
        // their own are not expected to match after the shift.
        children = children.Where((c, i) => c.position == before[i]).ToList();
        before = children.Select(c => c.position).ToList();

        // Just below the squared drift, one frame must move the player to the origin and shift
        // every kept child and the enemy's last checkpoint back by the drift. The boundary must
        // end at the origin as well.
        Game.overFloatingThreshold = drift.sqrMagnitude - 0.01f;
        Enemy enemy = Game.spawnedEnemies[0].GetComponent<Enemy>();
        Vector3 checkpoint = CheckPoints(enemy).Last();
        Run(Frame);

        Assert.True(Game.player.transform.position.magnitude < 1e-3f);
        for (int i = 0; i < children.Count; i++)
            Assert.True((children[i].position - (before[i] - drift)).magnitude < 1e-3f, children[i].name);
        Assert.True((CheckPoints(enemy).Last() - (checkpoint - drift)).magnitude < 1e-3f);
        Assert.Equal(Vector3.zero, Game.boundary.transform.position);
    }

    /// <summary>
    /// A first wave spawns max(nextLevelNumKills, numInitialEnemies) enemies, each 9.8 to 20.2
    /// units from the boundary centre, and they move on their own. One pushed 30 units out is freed
    /// without adding to the score, and within 60 frames the wave tops the list back up to 10.
    /// </summary>
    [Fact]
    public void EnemiesArriveInWavesOnTheBoundaryRingAndDieUnscoredWhenTheyLeave()
    {
        StartPlaying();
        while (Game.spawnedEnemies.Count == 0)
            Run(Frame);

        Assert.Equal(Mathf.Max(Game.nextLevelNumKills, Game.numInitialEnemies), Game.spawnedEnemies.Count);
        foreach (GameObject e in Game.spawnedEnemies)
            Assert.InRange((e.transform.position - Game.boundary.transform.position).magnitude, 9.8f, 20.2f);

        GameObject leaving = Game.spawnedEnemies[0];
        Vector3 start = leaving.transform.position;
        Run(0.5f);
        Assert.True((leaving.transform.position - start).magnitude > 0.5f);

        leaving.transform.position = Game.boundary.transform.position + new Vector3(30f, 0f, 0f);
        Run(Steps);
        Assert.False(leaving.activeSelf);
        Assert.DoesNotContain(leaving, Game.spawnedEnemies);
        Assert.Equal(0, Game.score);

        // Refilled at the next wave.
        for (int i = 0; i < 60 && Game.spawnedEnemies.Count < 10; i++)
            Run(Frame);
        Assert.Equal(10, Game.spawnedEnemies.Count);
    }

    /// <summary>
    /// Zero weights are never chosen: with weights 0, 3, 0, 5 only indices 1 and 3 come up, and
    /// all-zero weights give -1. At the starting level, three seconds of play must spawn no Apache
    /// or jet fighter.
    /// </summary>
    [Fact]
    public void OnlyEnemiesWhoseLevelIsReachedAreEverPicked()
    {
        for (int i = 0; i < 200; i++)
        {
            int index = MiscUtil.GetRandomWeightedIndex(new[] { 0, 3, 0, 5 });
            Assert.True(index == 1 || index == 3);
        }
        Assert.Equal(-1, MiscUtil.GetRandomWeightedIndex(new[] { 0, 0 }));

        StartPlaying();
        Run(3f);
        Assert.DoesNotContain(Game.mapContainer.Cast<Transform>(), c => c.name == "EnemyApache(Clone)" || c.name == "EnemyJetFighter(Clone)");
    }

    [Fact]
    public void EnemiesAndWoodBoxesArePlacedWithTheirLevelRaisedStats()
    {
        Engine.LoadScene(1);
        Game.powerupSpawningRate = 1f;
        Run(4f);
        Game.currentLevel = 4;
        Do("press TutorialPanel OnTapScreen");
        // Checked once their first Start has run.
        for (int i = 0; i < 70 && Game.spawnedEnemies.Count == 0; i++)
            Run(Frame);
        Run(Steps);
        foreach (GameObject e in Game.spawnedEnemies)
        {
            Enemy enemy = e.GetComponent<Enemy>();
            // The stats grow by 2.5% per level above the enemy's minimum. For example, an enemy
            // with minimum 0 at level 4 gets 10%, so an initial health of 30 becomes (int)(30 + 3)
            // = 33.
            float percent = 0.025f * (4 - enemy.minLevelToSpawn);
            Assert.Equal((int)(enemy.initialHealth + enemy.initialHealth * percent), enemy.health);
            Assert.Equal(enemy.initialMoveSpeed * (1f + percent), enemy.moveSpeed, 3);
        }
        for (int i = 0; i < 70 && MapObjects("WoodBox(Clone)").Count == 0; i++)
            Run(Frame);
        Run(Steps);
        PowerupBox box = MapObjects("WoodBox(Clone)").First().GetComponent<PowerupBox>();
        // The box's health is raised by the level number, here 4.
        Assert.Equal(box.initialHealth + 4, box.health);
    }

    [Fact]
    public void GunsAndLaunchersFireLevelRaisedShotsAtTheirTargets()
    {
        // Only nearest is added to spawnedEnemies, so it is the one the player's missile must lock
        // onto. The second enemy is there to fire back at the player.
        LoadGame();
        Game.currentLevel = 4;
        Do("press TutorialPanel OnTapScreen");
        GameObject nearest = Spawn(Game.enemyPrefabs[0], Beside(3f));
        Game.spawnedEnemies.Add(nearest);
        Spawn(Game.enemyPrefabs[1], Beside(-3f));

        Missile missile = null;
        for (int i = 0; i < 60 && missile == null; i++)
        {
            Run(Frame);
            missile = MapObjects("PlayerMissile(Clone)").FirstOrDefault()?.GetComponent<Missile>();
        }
        Bullet bullet = MapObjects("PlayerBullet(Clone)").First().GetComponent<Bullet>();
        // These are the player's shot stats at level 4, with floats compared to three decimals.
        Assert.Equal(13.2f, bullet.speed, 3);
        Assert.Equal(11, bullet.damage);
        Assert.Equal(8.8f, missile.moveSpeed, 3);
        Assert.Equal(22, missile.damage);
        Assert.Same(nearest.transform, Target(missile));

        Missile enemyMissile = null;
        for (int i = 0; i < 30 && enemyMissile == null; i++)
        {
            Run(Frame);
            enemyMissile = MapObjects("EnemyMissile(Clone)").FirstOrDefault()?.GetComponent<Missile>();
        }
        Assert.Same(Game.player.transform, Target(enemyMissile));
        // An enemy missile aims at the player and flies 0.2 faster than the plane.
        Assert.Equal(ThePlayer.moveSpeed + 0.2f, enemyMissile.moveSpeed, 3);

        // The five-second fuse: shortened, it explodes the missile where it is.
        Assert.InRange(enemyMissile.autoExplodeDuration, 4.9f, 5f);
        // With the fuse cut to 0.03 s, the missile must blow up within Steps (0.05 s), leaving an
        // explosion within half a unit of where it was.
        enemyMissile.autoExplodeDuration = 0.03f;
        Run(Steps);
        Assert.False(enemyMissile.gameObject.activeSelf);
        Assert.Contains(MapObjects("Explosion(Clone)"), x => (x.transform.position - enemyMissile.transform.position).magnitude < 0.5f);
    }

    [Fact]
    public void PlayerBulletsAndCollisionsKillEnemiesForScoreCoinAndTextAndCollisionsHurtThePlayer()
    {
        StartPlaying();
        // Apaches come from level 1 on, so no wave takes this one from its pool again.
        GameObject enemy = Spawn(Game.enemyPrefabs[1], Beside(3f));
        Run(Frame);

        // A bullet spawned on the enemy hits it in the next fixed steps; one hit leaves 20 health
        // and two more kill it. The kill scores 1, counts toward the round, and drops a coin, a
        // "+1" text and an explosion.
        Spawn(Pools.playerBulletPrefab, enemy.transform.position);
        Run(Steps);
        Assert.Equal(20, enemy.GetComponent<Enemy>().health);

        Vector3 at = enemy.transform.position;
        Spawn(Pools.playerBulletPrefab, at);
        Spawn(Pools.playerBulletPrefab, at);
        Run(Steps);
        Assert.False(enemy.activeSelf);
        Assert.Equal(1, Game.score);
        Assert.Equal(1, Game.currentLevelNumKills);
        Assert.Contains(Game.spawnedCoins, c => (c.transform.position - at).magnitude < 1f);
        Assert.Contains(MapObjects("ScoreText(Clone)"), t => t.GetComponent<TextMesh>().text == "+1");
        Assert.NotEmpty(MapObjects("Explosion(Clone)"));

        // Flying into an enemy: its kamikaze damage to the plane, the plane's to it.
        GameObject rammed = Spawn(Game.enemyPrefabs[1], Game.player.transform.position);
        Run(Steps);
        Assert.Equal(80, ThePlayer.health);
        Assert.False(rammed.activeSelf);
        Assert.Equal(2, Game.score);
    }

    [Fact]
    public void ShotsOfOneSidePassEachOtherAndShotsOfOppositeSidesCollide()
    {
        // On the tutorial nothing else fires, so no pool hands these shots out again.
        LoadGame();
        Vector3 up = Game.player.transform.position + new Vector3(0f, 3f, 0f);
        GameObject playerBullet = Spawn(Pools.playerBulletPrefab, up + new Vector3(-3f, 0f, 0f));
        GameObject playerMissile = Spawn(Pools.playerMissilePrefab, up + new Vector3(-3f, 0f, 0f));
        GameObject enemyBullet = Spawn(Pools.enemyBulletPrefab, up + new Vector3(3f, 0f, 0f));
        GameObject enemyMissile = Spawn(Pools.enemyMissilePrefab, up + new Vector3(3f, 0f, 0f));
        GameObject hitBullet = Spawn(Pools.playerBulletPrefab, up + new Vector3(0f, 0f, 3f));
        GameObject hitMissile = Spawn(Pools.enemyMissilePrefab, up + new Vector3(0f, 0f, 3f));
        Run(Steps);

        Assert.True(playerBullet.activeSelf && playerMissile.activeSelf);
        Assert.True(enemyBullet.activeSelf && enemyMissile.activeSelf);
        Assert.False(hitBullet.activeSelf);
        Assert.False(hitMissile.activeSelf);
    }

    [Fact]
    public void FlyingThroughACoinAddsAndSavesIt()
    {
        StartPlaying();
        GameObject coin = Spawn(Pools.coinPrefab, Game.player.transform.position);
        Run(Steps);

        // The collected coin is counted and also written to PlayerPrefs at once.
        Assert.False(coin.activeSelf);
        Assert.Equal(1, Game.numCoins);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyNumCoins));
    }

    [Fact]
    public void UncollectedCoinsBlinkAfterSixSecondsAndGoAtNine()
    {
        LoadGame();
        // The game is paused so the plane holds still; the coin's own timer keeps running.
        Do("press GameManager PauseGame");
        // Above the plane, so that it never flies through it.
        GameObject coin = Spawn(Pools.coinPrefab, Game.player.transform.position + new Vector3(0f, 3f, 0f));
        Renderer model = coin.GetComponentInChildren<Renderer>();

        Run(5.8f);
        // At 5.8 s the coin has not blinked yet. During the next 0.6 s (up to 6.4 s) its model is
        // hidden on at least one frame, and by 8.7 s plus a few frames, past 9 s, the coin is
        // freed.
        Assert.Equal(new[] { false }, Hidden(0f, model));
        Assert.Equal(new[] { true }, Hidden(0.6f, model));
        Run(2.9f);
        Assert.False(coin.activeSelf);
        Assert.Equal(0, Game.numCoins);

        // Taken again from its pool, it shows, then goes 9 s after it fell again.
        Assert.Same(coin, Spawn(Pools.coinPrefab, Game.player.transform.position + new Vector3(0f, 3f, 0f)));
        Assert.Equal(new[] { false }, Hidden(5.8f, model));
        Run(3.3f);
        Assert.False(coin.activeSelf);
    }

    [Fact]
    public void KillsReachingTheRoundCloseTheCurtainAndTheNextRoundNeedsOneMore()
    {
        // A play count of 3 and a best score of 1 let score 5 count as a new high score on the
        // curtain.
        PlayerPrefs.SetInt(Constants.PrefKeyAllTimePlayCount, 3);
        PlayerPrefs.SetInt(Constants.PrefKeyBestScore, 1);
        StartPlaying();
        GameObject oldPlayer = Game.player;
        ThemeManager.Theme theme = Game.themeManager.currentTheme;
        Game.score = 5;
        Game.currentLevelNumKills = 4;
        // Two kills in one frame at the threshold end one round.
        Kill(2);
        Run(0.1f);

        Assert.False(Game.isStarted);
        Assert.True(UI.cloudsCurtain.IsAnimating());
        Assert.True(UI.cloudsCurtain.highScore.activeSelf);
        Assert.Equal(1, Game.currentLevel);
        Assert.Equal(6, Game.nextLevelNumKills);
        Assert.Equal(6, UI.levelStat.transform.childCount);

        // After 3.5 s the next round is playing, with a new player object, the old one destroyed,
        // a different theme and the round number on the curtain.
        Run(3.5f);
        Assert.True(Game.isStarted);
        Assert.True(oldPlayer == null);
        Assert.NotNull(Game.player);
        Assert.NotEqual(theme, Game.themeManager.currentTheme);
        Assert.Equal("Round: 2", UI.cloudsCurtain.levelText.GetComponent<TextMesh>().text);
        Assert.True(UI.scoreStat.activeSelf);

        // At level 1 the goal is 6, so one kill from 5 reaches it, raising the level to 2 and the
        // goal to 7.
        Game.currentLevelNumKills = 5;
        Kill();
        Run(0.1f);
        Assert.Equal(2, Game.currentLevel);
        Assert.Equal(7, Game.nextLevelNumKills);
    }

    [Fact]
    public void ShootingAWoodBoxOpenDropsAPowerup()
    {
        Engine.LoadScene(1);
        Game.powerupSpawningRate = 1f;
        Run(4f);
        Do("press TutorialPanel OnTapScreen");
        GameObject box = null;
        for (int i = 0; i < 70 && box == null; i++)
        {
            Run(Frame);
            box = MapObjects("WoodBox(Clone)").FirstOrDefault();
        }
        // A box spawns 6 to 10 units from the plane. It is moved beside the plane and given one
        // frame before two bullets break it, which destroys the box object and leaves a powerup
        // item on the map.
        Assert.InRange((box.transform.position - Game.player.transform.position).magnitude, 5.9f, 10.1f);

        box.transform.position = Beside(3f);
        Run(Frame);
        Spawn(Pools.playerBulletPrefab, box.transform.position);
        Spawn(Pools.playerBulletPrefab, box.transform.position);
        Run(Steps);

        Assert.True(box == null);
        Assert.Contains(Game.mapContainer.Cast<Transform>(), c => c.CompareTag("PowerupItem"));
    }

    [Fact]
    public void FlyingThroughEachPowerupBombsFreezesAttractsCoinsAndShields()
    {
        StartPlaying();
        GameObject[] powerups = Game.woodBoxPrefab.GetComponent<PowerupBox>().powerupPrefabs;

        // Bomb: visible enemies are destroyed and scored (all held still to count them), freed ones not.
        GameObject near = Spawn(Game.enemyPrefabs[1], Beside(3f));
        // The second enemy is taken out of pool tracking, so the bomb must not count it. The game
        // is paused so that the count of visible enemies still holds when the bomb goes off.
        Spawn(Game.enemyPrefabs[1], Beside(-3f)).GetComponent<PoolableObject>().RemoveFromPool();
        Run(Frame);
        Game.isPaused = true;
        int visible = Game.mapContainer.Cast<Transform>().Count(c => c.CompareTag("Enemy") && c.gameObject.activeSelf && MiscUtil.IsWithinAnyCameraView(c.gameObject));
        FlyThrough(powerups[0]);
        Assert.False(near.activeSelf);
        Assert.Equal(visible, Game.score);
        Assert.Empty(Game.spawnedEnemies);
        Game.isPaused = false;

        // Freeze: enemies and their shots stop for a while.
        powerups[1].GetComponent<PowerupFreeze>().freezeDuration = 0.5f;
        GameObject frozen = Spawn(Game.enemyPrefabs[1], Beside(4f));
        GameObject shot = Spawn(Pools.enemyBulletPrefab, Beside(-4f));
        FlyThrough(powerups[1]);
        Vector3 frozenAt = frozen.transform.position, shotAt = shot.transform.position;
        Run(0.3f);
        Assert.True(Game.isFreezed);
        Assert.Equal(frozenAt, frozen.transform.position);
        Assert.Equal(shotAt, shot.transform.position);
        // A second freeze lasts its whole time.
        FlyThrough(powerups[1]);
        Run(0.3f);
        Assert.True(Game.isFreezed);
        Run(0.3f);
        Assert.False(Game.isFreezed);
        Assert.NotEqual(frozenAt, frozen.transform.position);

        // Magnet: a coin beside the plane is pulled after it (it would fall behind otherwise).
        GameObject coin = Spawn(Pools.coinPrefab, Beside(3f));
        Game.spawnedCoins.Add(coin);
        FlyThrough(powerups[2]);
        Run(0.6f);
        Assert.True(!coin.activeSelf || (coin.transform.position - Game.player.transform.position).magnitude < 2f);

        // Shield: hurts enemies, stops their shots, then blinks and goes.
        ShieldFor(powerups[3], 0.3f);
        FlyThrough(powerups[3]);
        GameObject apache = Spawn(Game.enemyPrefabs[1], Beside(1.9f));
        GameObject blocked = Spawn(Pools.enemyBulletPrefab, Beside(-1.2f));
        Run(Steps);
        Assert.Equal(10, apache.GetComponent<Enemy>().health);
        Assert.False(blocked.activeSelf);
        Assert.Equal(100, ThePlayer.health);
        Renderer shield = Shield().GetComponent<Renderer>();
        Assert.True(Hidden(0.6f, shield)[0]);
        Run(0.3f);
        Assert.Null(Shield());
    }

    [Fact]
    public void AHitLeavesThePlayerBlinkingAndInvincibleAndDeathLeadsToGameOver1()
    {
        StartPlaying();
        // An enemy bullet costs 5 health and starts the blink, which disables the model. A second
        // bullet during the blink does no damage.
        Renderer model = ThePlayer.GetComponentInChildren<MeshRenderer>();
        Spawn(Pools.enemyBulletPrefab, Game.player.transform.position);
        Run(Steps);
        Assert.Equal(95, ThePlayer.health);
        Assert.False(model.enabled);
        Spawn(Pools.enemyBulletPrefab, Game.player.transform.position);
        Run(Steps);
        Assert.Equal(95, ThePlayer.health);

        // Once vulnerable again, a hit at 5 health is the last.
        Run(2f);
        Game.score = 5;
        ThePlayer.health = 5;
        Quaternion view = Camera.main.transform.rotation;
        Spawn(Pools.enemyBulletPrefab, Game.player.transform.position);
        Run(Steps);
        Assert.True(ThePlayer.IsDead());
        Assert.NotEqual(view, Camera.main.transform.rotation);
        Assert.NotEmpty(MapObjects("Explosion(Clone)"));

        Run(0.5f);
        Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Screenshots"), "GameOver_*.png"));
        Run(2f);
        Assert.True(IsOpen("GameOver1Panel"));
        Assert.True(Game.isGameOver);
    }

    [Fact]
    public void EnemiesComeFromPoolsAndGoBackToThemForReuse()
    {
        StartPlaying();
        // Once play starts there are 10 pools. Each enemy of the wave points to one, and an
        // enemy's pool is the one for its prefab, matched by the "(Clone)" name.
        Assert.Equal(10, PoolManager.pool.Count);
        Run(1.1f);
        Do("press GameManager PauseGame");

        GameObject enemy = Game.spawnedEnemies[0];
        GameObject prefab = Game.enemyPrefabs.First(p => p.name + "(Clone)" == enemy.name);
        Pooler pool = PoolManager.GetPool(prefab);
        Assert.All(Game.spawnedEnemies, e => Assert.NotNull(e.GetComponent<PoolableObject>().GetPool()));
        Assert.Same(pool, enemy.GetComponent<PoolableObject>().GetPool());

        // Killed, it is freed with its bars dimmed, and comes back with them full.
        enemy.GetComponent<Enemy>().TakeDamage(1000);
        Run(Steps);
        Assert.False(enemy.activeSelf);
        Assert.True(enemy != null);
        Assert.Same(enemy, Spawn(prefab, Beside(3f)));
        enemy.GetComponent<Enemy>().IncreaseStatsByPercentage(0f);
        Run(Frame);
        Assert.All(enemy.GetComponentsInChildren<MeshRenderer>(false).Where(r => r.name.StartsWith("Bar")), r => Assert.Equal(1f, r.material.color.a));
    }

    [Fact]
    public void PoolsNeverHandOutObjectsDestroyedWithTheClearedMap()
    {
        StartPlaying();
        Run(1.1f);
        // A freed enemy is still on the map, and so destroyed with it.
        GameObject enemy = Game.spawnedEnemies[0];
        enemy.transform.position = Game.boundary.transform.position + new Vector3(30f, 0f, 0f);
        Run(Steps);
        Assert.False(enemy.activeSelf);

        Do("press GameManager NewGame");
        Assert.True(enemy == null);
        foreach (Pooler pool in PoolManager.pool.Values)
        {
            GameObject taken = pool.Get();
            Assert.True(taken != null && taken.activeSelf);
        }
    }

    // ================ HELPERS ================

    static PoolManager Pools => Game.GetComponent<PoolManager>();

    /// <summary>
    /// Only direct, active children of the map container with exactly this name are returned; freed
    /// pooled objects are inactive and so are skipped.
    /// </summary>
    static List<GameObject> MapObjects(string name)
    {
        return Game.mapContainer.Cast<Transform>().Select(c => c.gameObject).Where(go => go.name == name && go.activeSelf).ToList();
    }

    /// <summary>A point beside the plane, to its right (or left when negative).</summary>
    static Vector3 Beside(float distance)
    {
        // The offset follows the plane's own right axis, so a distance of 3 lands 3 units to its
        // side whatever the heading.
        return Game.player.transform.position + Game.player.transform.rotation * Vector3.right * distance;
    }

    /// <summary>Takes an object from its pool and puts it on the map, as the game does.</summary>
    static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        // The object takes the plane's rotation. It is reparented to the map container so that
        // recentring shifts it and MapObjects finds it.
        GameObject go = PoolManager.GetPool(prefab).Get(position, Game.player.transform.rotation);
        go.transform.parent = Game.mapContainer;
        return go;
    }

    /// <summary>Kills enemies beside the plane, all in one frame.</summary>
    void Kill(int count = 1)
    {
        // The enemies are placed 3, 4, 5 units and so on to the right. One frame runs so their
        // Start code sets their health before the 1000 damage hits them, all in the same frame.
        List<GameObject> enemies = Enumerable.Range(0, count).Select(i => Spawn(Game.enemyPrefabs[0], Beside(3f + i))).ToList();
        Run(Frame);
        enemies.ForEach(enemy => enemy.GetComponent<Enemy>().TakeDamage(1000));
    }

    void FlyThrough(GameObject powerupPrefab)
    {
        // The powerup is instantiated directly, not pooled, on the plane. The check below that it
        // is destroyed after Steps confirms the pickup fired.
        GameObject powerup = UnityEngine.Object.Instantiate(powerupPrefab, Game.player.transform.position, Quaternion.identity);
        powerup.transform.parent = Game.mapContainer;
        Run(Steps);
        Assert.True(powerup == null);
    }

    static void ShieldFor(GameObject shieldPowerup, float seconds)
    {
        // These fields are set on the prefabs' components, so the next shield made from them uses
        // the shortened times.
        BlinkAndDestroy shield = shieldPowerup.GetComponent<PowerupShield>().shieldPrefab.GetComponent<BlinkAndDestroy>();
        shield.blinkDuration = seconds;
        shieldPowerup.GetComponent<PowerupShield>().shieldDuration = seconds;
    }

    static GameObject Shield()
    {
        // Only the plane's direct children are searched; null means no shield is attached.
        return Game.player.transform.Cast<Transform>().Select(c => c.gameObject).FirstOrDefault(c => c.CompareTag("Shield"));
    }

    /// <summary>Runs for the given time and tells which renderers were hidden at some frame (or now).</summary>
    bool[] Hidden(float seconds, params Renderer[] renderers)
    {
        // Renderers already disabled count as hidden. With 0 seconds the loop runs no frame, so
        // only the current state is returned, and a destroyed renderer also counts as hidden.
        bool[] hidden = renderers.Select(r => !r.enabled).ToArray();
        for (float t = 0f; t < seconds; t += Frame)
        {
            Run(Frame);
            for (int i = 0; i < renderers.Length; i++)
                hidden[i] |= renderers[i] == null || !renderers[i].enabled;
        }
        return hidden;
    }

    /// <summary>The signed angle in degrees from one heading to another, -180 to 180.</summary>
    static float Turn(float from, float to)
    {
        // For example, from 350 to 10: (10 - 350) % 360 = -340, then +540 = 200, % 360 = 200, -180
        // = 20, a 20-degree right turn. The +540 keeps the C# remainder from going negative.
        return ((to - from) % 360f + 540f) % 360f - 180f;
    }

    static List<Vector3> CheckPoints(Enemy enemy)
    {
        // This reads the private field by reflection. If the field is renamed, GetField returns
        // null and the call throws.
        return (List<Vector3>)typeof(Enemy).GetField("checkPoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy);
    }

    static Transform Target(Missile missile)
    {
        return (Transform)typeof(Missile).GetField("aimingTarget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(missile);
    }
}
