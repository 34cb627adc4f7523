/*
 * An AI flyer that wanders by steering toward a trail of random checkpoints. It takes damage from
 * the player, player projectiles and shields, and on death it scores, drops a pooled coin and
 * floats a pooled score label. Each physics step, unless the game is paused, frozen or not
 * started, UpdateCheckPoints makes sure a target exists and appends a new one once the enemy
 * reaches it; AutoPilotToNextCheckPoint then turns and moves toward that last point. Removal
 * through DieWithFx clears the trail, returns the object to its pool and takes it off the game
 * manager's list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Enemy : Character
{
	public int chanceToSpawn;

	public int minLevelToSpawn;

	public GameObject coinPrefab;

	public GameObject scoreTextPrefab;

	public int scoreValue = 1;

	public float turnSensitivity = 6f;

	protected float turnDirection;

	public float checkPointRangeMin = 3f;

	public float checkPointRangeMax = 5f;

	/// <summary>
	/// Trail of world-space targets; only the last entry is steered toward, and
	/// AdjustCheckPointsAfterRecenter shifts every entry by the same offset.
	/// </summary>
	protected List<Vector3> checkPoints = new List<Vector3>();

	/// <summary>
	/// This is compared with a squared distance, so the enemy must come within 0.1 units of its
	/// target.
	/// </summary>
	protected float checkPointThresholdDistance = 0.01f;

	protected float turnThreshold = 5f;

	protected override void Start()
	{
		base.Start();
		
		turnThreshold = 5f;

		checkPointThresholdDistance = 0.01f;
	}

	private void FixedUpdate() {
		if (GameManager.Instance.isPaused || !GameManager.Instance.isStarted || GameManager.Instance.isFreezed) {
			return;
		}

		UpdateCheckPoints();

		// UpdateCheckPoints has just made sure the list is not empty, so the last index is valid.
		AutoPilotToNextCheckPoint(checkPoints[checkPoints.Count -1]);
	}

	public virtual void DieWithFx(bool isFx, bool isScored)
	{
		if (isFx) {
			Explode();
		}
		
		// Kills during game over still explode but give no score, coin or label.
		if (isScored && !GameManager.Instance.isGameOver) {
			GameManager.Instance.AddScore(scoreValue);
			SpawnCoin();
			SpawnScoreText();
		}
		
		// Cleared so a reused pooled enemy starts a fresh trail from its new position.
		checkPoints.Clear();
		
		GetComponent<PoolableObject>().RemoveFromPool();
		
		GameManager.Instance.spawnedEnemies.Remove(gameObject);
	}

	private void SpawnCoin() {
		Pooler pool = PoolManager.GetPool(coinPrefab);
		GameObject coin = pool.Get(transform.position, Quaternion.identity);
		coin.transform.SetParent(transform.parent);
		GameManager.Instance.spawnedCoins.Add(coin);
	}

	private void SpawnScoreText()
	{
		Pooler pool = PoolManager.GetPool(scoreTextPrefab);
		GameObject scoreText = pool.Get(transform.position + new Vector3(0, 1f, 0), Quaternion.identity);
		scoreText.transform.SetParent(transform.parent);
		scoreText.GetComponent<TextMesh>().text = $"+{scoreValue}";
		// The label rises to 2.5 above the enemy's local height over 1.5 seconds and returns
		// itself to its pool when done.
		scoreText.transform.DOLocalMoveY(transform.localPosition.y + 2.5f, 1.5f)
			.SetEase(Ease.OutBack)
			.OnComplete(() => {
				scoreText.GetComponent<PoolableObject>().RemoveFromPool();
			});
	}

	public void IncreaseStatsByPercentage(float percent) {
		
		// Both stats scale from their initial values, so repeated calls do not compound; for
		// example, percent 0.25 turns speed 4 into 5 and health 10 into 12, with 12.5 truncated.
		moveSpeed = initialMoveSpeed + (initialMoveSpeed * percent);

		health = (int)(initialHealth + (initialHealth * percent));
		if (healthBar) {
			healthBar.SetMaxHealth(health);
		}
	}

	public void AdjustCheckPointsAfterRecenter(Vector3 offset) {
		for (int i = 0; i < checkPoints.Count; i++) {
			checkPoints[i] -= offset;
		}
	}

	protected void UpdateCheckPoints() {
		
		if (checkPoints.Count == 0) {
			// The first checkpoint is the current position, which is already within the threshold,
			// so a real target is generated in the same call.
			checkPoints.Add(transform.position);
		}

		Vector3 dir = transform.position - checkPoints[checkPoints.Count -1];

		float sqrDist = Vector3.SqrMagnitude(dir);

		if (sqrDist <= checkPointThresholdDistance) {
			GenerateNewCheckPoint();
		}
	}

	protected void GenerateNewCheckPoint() {

		Vector3 randomPoint = MiscUtil.RandomPointOnCircleRing(checkPointRangeMin, checkPointRangeMax);

		// The new target is the current position offset by a point from MiscUtil, given the ring
		// limits.
		Vector3 newCheckPoint = transform.position + randomPoint;

		checkPoints.Add(newCheckPoint);
	}

	protected void DebugDrawFlyPath() {
		
		var count = checkPoints.Count;

		for (int i = 0; i < count-1; i++) {
			Debug.DrawLine(checkPoints[i], checkPoints[i+1]);
		}
	}

	protected void AutoPilotToNextCheckPoint(Vector3 nextCheckPoint) {

		float signedAngle = Vector3.SignedAngle(
			transform.forward, 
			nextCheckPoint - transform.position,
			Vector3.up);

		// Outside a 5 degree dead zone, turnDirection eases toward -1 or 1, and inside it eases
		// back to 0; with sensitivity 6 at a 0.02 second step, each call closes 12% of the
		// remaining gap.
		if (signedAngle < -turnThreshold) {
			turnDirection = Mathf.Lerp(turnDirection, -1f, Time.fixedDeltaTime * turnSensitivity);
		} else if (signedAngle > turnThreshold) {
			turnDirection = Mathf.Lerp(turnDirection, 1f, Time.fixedDeltaTime * turnSensitivity);
		} else {
			turnDirection = Mathf.Lerp(turnDirection, 0f, Time.fixedDeltaTime * turnSensitivity);
		}

		float finalRoll = turnDirection * tiltAngle;
		var finalTurn = turnDirection * turnSpeed;

		// At full turn, yaw grows by turnSpeed degrees per physics step, roll banks by tiltAngle
		// with the opposite sign of the turn, and pitch is set to 0.
		transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y + finalTurn, -finalRoll);
		transform.Translate(moveSpeed * Vector3.forward * Time.fixedDeltaTime);
	}

	public override void TakeDamage(int damage)
	{
		base.TakeDamage(damage);

		// Death is checked after the base class applies the hit, and it explodes and scores.
		if (health <= 0) {

			DieWithFx(true, true);
		}
	}

	private void OnTriggerEnter(Collider other) {
		
		if (other.CompareTag(Constants.TagPlayer)) {
			
			var damage = other.GetComponent<Player>().kamikazeDamage;
			TakeDamage(damage);

		} else if (other.CompareTag(Constants.TagBullet)) {
			
			// Projectiles hurt the enemy only while some camera sees it, and only if they are
			// flagged as fired by the player.
			if (MiscUtil.IsWithinAnyCameraView(gameObject) && other.GetComponent<Bullet>() != null && other.GetComponent<Bullet>().isPlayer) {
				var damage = other.GetComponent<Bullet>().damage;
				TakeDamage(damage);
			}
			
		} else if (other.CompareTag(Constants.TagMissile)) {

			if (MiscUtil.IsWithinAnyCameraView(gameObject) && other.GetComponent<Missile>() != null && other.GetComponent<Missile>().isPlayer) {
				var damage = other.GetComponent<Missile>().damage;
				TakeDamage(damage);
			}

		} else if (other.CompareTag(Constants.TagPowerupBox) || 
		           other.CompareTag(Constants.TagPowerupItem) || 
		           other.CompareTag(Constants.TagCoin)) {
			return;
		} else if (other.CompareTag(Constants.TagShield)) {
			// Shield contact deals a flat 20 damage.
			TakeDamage(20);
		}
	}

	private void OnTriggerExit(Collider other) {
		
		if (other.CompareTag(Constants.TagBoundary)) {
			// Leaving the boundary removes the enemy without an explosion or score.
			DieWithFx(false, false);
		}
	}
}
