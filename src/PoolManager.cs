/*
 * Keeps one static Pooler per prefab, keyed by the prefab object, and creates the common pools at
 * Start. GetPool is the shared lookup: it returns the stored Pooler or builds one with
 * kStartingPoolSize and stores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {
	protected const int kStartingPoolSize = 8;

	public GameObject coinPrefab;
	public GameObject scoreTextPrefab;
	public GameObject playerBulletPrefab;
	public GameObject playerMissilePrefab;
	public GameObject enemyBulletPrefab;
	public GameObject enemyMissilePrefab;
	public GameObject enemyBiplanePrefab;
	public GameObject enemyApachePrefab;
	public GameObject enemyJetFighterPrefab;
	public GameObject mallardPrefab;

	public static Dictionary<GameObject, Pooler> pool;
	
	void Start()
	{
		// Start assigns a fresh dictionary, so pools created before this point are dropped and
		// GetPool cannot run earlier.
		pool = new Dictionary<GameObject, Pooler> ();
		PreloadPools ();
	}

	void PreloadPools()
	{
		GetPool (coinPrefab);
		GetPool (scoreTextPrefab);
		GetPool (playerBulletPrefab);
		GetPool (playerMissilePrefab);
		GetPool (enemyBulletPrefab);
		GetPool (enemyMissilePrefab);
		GetPool (enemyBiplanePrefab);
		GetPool (enemyApachePrefab);
		GetPool (enemyJetFighterPrefab);
		GetPool (mallardPrefab);
	}

	public static Pooler GetPool(GameObject poolPrefab)
	{
		Pooler p = null;
		if (!pool.TryGetValue (poolPrefab, out p)) {
			p = new Pooler (poolPrefab, kStartingPoolSize);
			pool.Add (poolPrefab, p);
		}

		return p;
	}
}
