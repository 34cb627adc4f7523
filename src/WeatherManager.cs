/*
 * Spawns rain or snow particle effects under the UI manager's weather canvas. Each Start method
 * first calls StopWeather, then rolls Random.Range(0, 1) against the given chance and returns
 * whether the effect started. StopWeather finds effects by their prefab's name, which is why each
 * clone is renamed.
 */
using UnityEngine;

public class WeatherManager : Singleton<WeatherManager>
{
	public GameObject snowParticlePrefab;
	public GameObject rainParticlePrefab;

	/// <summary>
	/// A chance of 0.25 starts rain on about one call in four, and 0 never starts it.
	/// </summary>
	public bool StartRainyWeather(float chanceOfRain)
	{
		// Stop weather first
		StopWeather();

		// Rain or not?
		if (Random.Range(0f, 1f) < chanceOfRain)
		{
			// Rain
			GameObject rainFXObject = Instantiate(rainParticlePrefab);
			rainFXObject.transform.SetParent(UIManager.Instance.weatherCanvas.transform);
			rainFXObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// The prefab's world position is reused as the local position under the canvas.
			rainFXObject.transform.localPosition = rainParticlePrefab.transform.position;
			rainFXObject.name = rainParticlePrefab.name;
			return true;
		}

		return false;
	}

	public bool StartSnowyWeather(float chanceOfSnow)
	{
		// Stop weather first
		StopWeather();

		// Snow or not?
		if (Random.Range(0f, 1f) < chanceOfSnow)
		{
			// Snow
			GameObject snowFXObject = Instantiate(snowParticlePrefab);
			snowFXObject.transform.SetParent(UIManager.Instance.weatherCanvas.transform);
			snowFXObject.transform.localScale = new Vector3(1f, 1f, 1f);
			snowFXObject.transform.localPosition = snowParticlePrefab.transform.position;
			snowFXObject.name = snowParticlePrefab.name;
			return true;
		}

		return false;
	}

	public void StopWeather()
	{
		var snowObject = GameObject.Find(snowParticlePrefab.name);
		if (snowObject != null)
		{
			Destroy(snowObject);
			snowObject = null;
		}

		var rainObject = GameObject.Find(rainParticlePrefab.name);
		if (rainObject != null)
		{
			Destroy(rainObject);
			rainObject = null;
		}

		// Stop weather sound
		SoundManager.Instance.StopBackgroundMusic();
	}
}
