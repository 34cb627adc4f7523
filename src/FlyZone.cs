/*
 * Redecorates one ground tile of the play area from the current theme. Start caches the tile's box
 * collider bounds, and NewEnvironment clears the container, applies the theme's ground material,
 * places at most one random ground object 20 units down, and scatters 3 to 11 cloud prefabs at
 * random spots within the tile.
 */
using System;
using UnityEngine;

public class FlyZone : MonoBehaviour
{
	public int row;

	public int col;
	
	public Transform groundObjectsContainer;

	public Renderer groundRenderer;
	
	private Bounds flyZoneBounds;

	private void Start() {
		flyZoneBounds = GetComponent<BoxCollider>().bounds;

		NewEnvironment();
	}

	public void NewEnvironment() {
		MiscUtil.DestroyChildren(groundObjectsContainer);

		groundRenderer.material = GameManager.Instance.themeManager.groundMaterial;
		
		// The x extent is used for both axes, so the tile is treated as square.
		var halfSize = flyZoneBounds.size.x / 2;

		if (GameManager.Instance.themeManager.groundObjects.Length > 0) {
			var prefab = GameManager.Instance.themeManager.groundObjects[UnityEngine.Random.Range(0, GameManager.Instance.themeManager.groundObjects.Length)];
			var pos = new Vector3(UnityEngine.Random.Range(-halfSize, halfSize), -20f,UnityEngine.Random.Range(-halfSize, halfSize));
			var obj = Instantiate(prefab);
			obj.transform.parent = groundObjectsContainer;
			obj.transform.localPosition = pos;
			// The rotation snaps to 0, 90, 180 or 270 degrees, since the integer range excludes 4.
			obj.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 4) * 90f, 0);
		}

		// The integer range excludes 12, so the count is 3 to 11.
		var numClouds = UnityEngine.Random.Range(3, 12);

		for (int i = 0; i < numClouds; i++) {
			var pos = new Vector3(UnityEngine.Random.Range(-halfSize, halfSize), 0, UnityEngine.Random.Range(-halfSize, halfSize));
			var cloud = Instantiate(GameManager.Instance.themeManager.cloudPrefab);
			cloud.transform.parent = groundObjectsContainer;
			cloud.transform.localPosition = pos;
		}
	}
}
