/*
 * Fixed sky and water background colours, each channel given on a 0–255 scale and divided by 255
 * for the 0–1 range that Unity's Color uses, with alpha left at 1.
 */
using UnityEngine;

public class SkyColors
{
    public static Color SkyColorBlue = new Color(136f / 255f, 232f / 255f, 224f / 255f);    	
    public static Color SkyColorBlue2 = new Color(111f / 255f, 171f / 255f, 255f / 255f);
    public static Color SkyColorPurple = new Color(132f / 255f, 132f / 255f, 224f / 255f);
    public static Color SkyColorPink = new Color(234f / 255f, 145f / 255f, 180f / 255f);
    /// <summary>
    /// Integer numerators still give floats because 255f is a float, e.g. 156 / 255f ≈ 0.612.
    /// </summary>
    public static Color SkyColorGreen = new Color(156 / 255f, 200 / 255f, 132 / 255f);
    public static Color SkyColorDarkBlue = new Color(2f / 255f, 16f / 255f, 24 / 255f);
    public static Color SkyColorDarkYellow = new Color(254f / 255f, 200f / 255f, 101f / 255f);
    public static Color WaterColorBlue = new Color(60f / 255f, 188f / 255f, 252f/ 255f);
}
