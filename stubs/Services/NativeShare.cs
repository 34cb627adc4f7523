/*
 * Stand-in for the native share sheet plug-in (the phone's share service, not rebuilt): a script
 * that prints what it would share.
 */
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void Share(string shareText, string screenshotPath, string url, string subject)
    {
        Debug.Log("Share: \"" + shareText + "\" " + screenshotPath + " " + url);
    }
}
