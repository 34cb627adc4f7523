/*
 * Test harness: each test builds the game through the example's scene code, with saved settings and
 * screenshots in a temporary folder, and drives it as the example does, with the engine stand-in's
 * loop and the host's typed commands.
 */
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly Host host;
    protected readonly string dataPath;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        DOTween.KillAll();
        Input.SetTouch(null);
        UnityEngine.Random.InitState(7);
        Advertisement.StandInResult = ShowResult.Finished;
        Engine.Exceptions.Clear();
        Scenes.Register();
        host = new Host(output);
    }

    public void Dispose()
    {
        if (Directory.Exists(dataPath))
            Directory.Delete(dataPath, true);
        Assert.Empty(Engine.Exceptions);
    }

    protected static GameManager Game => GameManager.Instance;
    protected static UIManager UI => UIManager.Instance;
    protected static Player ThePlayer => Game.player.GetComponent<Player>();

    /// <summary>Loads the game scene and waits until the curtain has opened on the tutorial.</summary>
    protected void LoadGame()
    {
        Engine.LoadScene(1);
        Run(4f);
    }

    /// <summary>Loads the game and taps the tutorial to start playing.</summary>
    protected void StartPlaying()
    {
        LoadGame();
        Do("press TutorialPanel OnTapScreen");
        Assert.True(Game.isStarted);
    }

    protected void Run(float seconds) { Engine.Run(seconds); }

    protected void Do(string command) { host.Execute(command); }

    protected static GameObject Find(string name) { return GameObject.Find(name); }

    protected static T Panel<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    protected static bool IsOpen(string panel) { return UI.panelNamesStack.Contains(panel); }

    /// <summary>What the stand-in services print while the action runs.</summary>
    protected static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return captured.ToString();
    }
}
