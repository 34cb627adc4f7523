/*
 * Starts the game as the engine would: loads scene 0, the splash, and runs the frame loop as the
 * typed commands on standard input ask (see Host). Saved settings and screenshots go to
 * Application.persistentDataPath.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene(0);
        Host host = new Host(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line))
                break;
        }
        PlayerPrefs.Save();
    }
}
