/*
 * Stand-in for the standard assets' grayscale camera image effect: nothing is drawn, so a script
 * whose enabled flag is all there is.
 */
namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : UnityEngine.MonoBehaviour { }
}
