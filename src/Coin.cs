/*
 * A pooled pickup that drifts forward at a random speed and spins at a random rate after each
 * enable. It starts blinking at 6 seconds and returns itself to the pool at 9 seconds, unless the
 * player touches it first, which plays a sound and adds one coin. Leaving the boundary also
 * removes it, without reward. Each removal goes through DestroyWithFx, which also takes the coin
 * off the game manager's spawned list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PoolableObject))]
public class Coin : MonoBehaviour
{
	public Rotator rotator;

	private float moveSpeed;

	private bool isVisible;

	private void OnEnable() {
		// Visibility is restored on enable because a coin can be pooled while hidden mid-blink.
		MiscUtil.SetChildrenVisibility(gameObject, true);

		moveSpeed = UnityEngine.Random.Range(1f, 2f);

		transform.rotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0));

		rotator.speed = UnityEngine.Random.Range(0.2f, 2f);

		Invoke(nameof(AutoDestroy), 9f);

		// Toggling every 0.1 seconds from second 6 gives about 30 flips before AutoDestroy at
		// second 9.
		InvokeRepeating(nameof(Blink), 6f, 0.1f);
	}

	private void OnDisable() {
		// Stops the pending expiry and blinking when the coin is deactivated.
		CancelInvoke();
	}

	private void Update() {
		// Translate uses local space by default, so the coin drifts along its random yaw.
		transform.Translate(moveSpeed * Vector3.forward * Time.deltaTime);
	}

	public void DestroyWithFx(bool isFx, int addValue) {
		if (isFx) {
			SoundManager.Instance.PlaySfx(SoundManager.Instance.pickupCoinSound);
		}

		GameManager.Instance.AddCoin(addValue);
		
		GetComponent<PoolableObject>().RemoveFromPool();
		
		GameManager.Instance.spawnedCoins.Remove(gameObject);

		CancelInvoke();
	}

	private void AutoDestroy() {
		CancelInvoke(nameof(Blink));
		DestroyWithFx(false, 0);
	}

	private void Blink() {
		isVisible = !isVisible;
		MiscUtil.SetChildrenVisibility(gameObject, isVisible);
	}
	
	private void OnTriggerEnter(Collider other) {

		if (other.CompareTag(Constants.TagPlayer)) {
			DestroyWithFx(true, 1);
		} else if (other.CompareTag(Constants.TagEnemy) ||
		           other.CompareTag(Constants.TagBullet) || 
		           other.CompareTag(Constants.TagMissile) || 
		           other.CompareTag(Constants.TagPowerupBox) || 
		           other.CompareTag(Constants.TagPowerupItem) || 
		           other.CompareTag(Constants.TagCoin)) {
			return;
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.CompareTag(Constants.TagBoundary)) {
			DestroyWithFx(false, 0);
		}
	}
}
