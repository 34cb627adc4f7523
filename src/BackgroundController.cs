/*
 * Sets the camera background for the current environment. Each public setter first removes every
 * child of this object, then picks a background color, and the quantum setter also adds a star
 * field as a child. The Camera is read from this same GameObject on every call.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    public GameObject starFieldParticlePrefab;

	/// <summary>
	/// Destroying the children removes decorations such as a star field added by an earlier setter,
	/// so it does not remain under the new background.
	/// </summary>
	void ClearOldBkg()
    {
		MiscUtil.DestroyChildren(transform);
	}

	public void SetBackgroundSkyColorsForForestSummer()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorBlue, SkyColors.SkyColorPurple, SkyColors.SkyColorDarkYellow };
		// Random.Range with int arguments excludes the upper bound, so the index here is 0, 1 or
		// 2. The one-entry palettes below always yield their single color.
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForSummer()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorDarkBlue };
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForForestAutumn()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorBlue, SkyColors.SkyColorPurple, SkyColors.SkyColorBlue2 };
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForAutumn()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorDarkBlue };
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForForestWinter()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorBlue2, SkyColors.SkyColorPurple, SkyColors.SkyColorDarkYellow };
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForWinter()
	{
		ClearOldBkg();
		Color[] colors = { SkyColors.SkyColorDarkBlue };
		Color c = colors[ Random.Range(0, colors.Length) ];
		GetComponent<Camera>().backgroundColor = c;
	}

    public void SetBackgroundSkyColorsForWater()
	{
		ClearOldBkg();
		GetComponent<Camera>().backgroundColor = SkyColors.WaterColorBlue;
	}

    public void SetBackgroundSkyWithStarsForQuantum()
    {
        ClearOldBkg();
		GetComponent<Camera>().backgroundColor = SkyColors.SkyColorDarkBlue;
        // The local transform is reset after parenting so the star field sits at the camera's
        // origin, unrotated and unscaled, and moves with it.
        var starFieldParticle = Instantiate(starFieldParticlePrefab);
        starFieldParticle.transform.SetParent(this.transform);
        starFieldParticle.transform.localPosition = Vector3.zero;
        starFieldParticle.transform.localRotation = Quaternion.identity;
        starFieldParticle.transform.localScale = Vector3.one;
    }
}
