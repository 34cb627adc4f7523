/*
 * Saves the screen as a PNG file under Application.persistentDataPath + "/Screenshots" and keeps the
 * file's path in savedScreenshotPath, for the game over polaroid and for sharing.
 */
using System;
using System.IO;
using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
    [HideInInspector]
    public string savedScreenshotPath;

    public void TakeGameOverScreenshot()
    {
        Capture("GameOver");
    }

    public void TakeCharacterScreenshot(string characterName)
    {
        Capture(characterName);
    }

    void Capture(string fileName)
    {
        string folder = Application.persistentDataPath + "/Screenshots";
        Directory.CreateDirectory(folder);
        savedScreenshotPath = string.Format("{0}/{1}_{2:yyyyMMddHHmmss}.png", folder, fileName, DateTime.Now);
        ScreenCapture.CaptureScreenshot(savedScreenshotPath);
    }
}
