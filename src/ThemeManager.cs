/*
 * Chooses a ground theme and exposes its material and object prefabs through groundMaterial and
 * groundObjects for other code to read. NewTheme runs at Start and may be called again.
 */
using System;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
	public enum Theme
	{
		SEA,
		GRASS,
		DIRT,
		QUANTUM
	}

	public Material seaGroundMaterial;
	public GameObject[] seaObjectPrefabs;

	public Material grassGroundMaterial;
	public GameObject[] grassObjectsPrefabs;

	public Material dirtGroundMaterial;
	public GameObject[] dirtObjectsPrefabs;

	public Material quantumGroundMaterial;
	public GameObject[] quantumObjectsPrefabs;

	public GameObject cloudPrefab;

	/// <summary>
	/// Hidden from the Inspector because NewTheme assigns these at runtime.
	/// </summary>
	[HideInInspector]
	public Theme currentTheme;
	[HideInInspector]
	public Material groundMaterial;
	[HideInInspector]
	public GameObject[] groundObjects;

	void Start()
	{
		// Randomize ground theme
		NewTheme();
	}

	public void NewTheme()
	{
		// While allTimeReplayCount is at most 1 the theme is fixed to SEA. Otherwise currentTheme
		// is removed from the list before picking, so with four themes Random.Range(0, 3) picks
		// one of the other three and never repeats the previous theme.
		if (GameManager.Instance.allTimeReplayCount <= 1)
		{
			currentTheme = Theme.SEA;
		}
		else
		{
			// Get list of game theme
			Array values = Enum.GetValues(typeof(Theme));
			// Convert the array into a list that we can manipulate
			var availableTheme = new System.Collections.Generic.List<Theme>((Theme[])values);
			// Remove current theme
			availableTheme.Remove(currentTheme);
			// Set to random theme from a new list of values
			currentTheme = availableTheme[UnityEngine.Random.Range(0, availableTheme.Count)];
		}

		if (currentTheme == Theme.SEA)
		{
			groundMaterial = seaGroundMaterial;
			groundObjects = seaObjectPrefabs;
		}
		else if (currentTheme == Theme.GRASS)
		{
			groundMaterial = grassGroundMaterial;
			groundObjects = grassObjectsPrefabs;
		}
		else if (currentTheme == Theme.DIRT)
		{
			groundMaterial = dirtGroundMaterial;
			groundObjects = dirtObjectsPrefabs;
		}
		else if (currentTheme == Theme.QUANTUM)
		{
			groundMaterial = quantumGroundMaterial;
			groundObjects = quantumObjectsPrefabs;
		}
	}
}
