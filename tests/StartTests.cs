/*
 * Seeds saved coin and best-score preferences, loads scene 0 and runs it ten seconds, then checks
 * the game restored them, counted one play, and opened on the tutorial with the sea theme, nine
 * fly zones and purchasing initialized.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashLoadsTheGameOnTheTutorial()
    {
        PlayerPrefs.SetInt(Constants.PrefKeyNumCoins, 12);
        PlayerPrefs.SetInt(Constants.PrefKeyBestScore, 30);
        PlayerPrefs.Save();
        Engine.LoadScene(0);
        Run(10f);

        Assert.True(IsOpen("TutorialPanel"));
        Assert.Equal(12, Game.numCoins);
        Assert.Equal(30, Game.bestScore);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyAllTimePlayCount));
        Assert.Equal(ThemeManager.Theme.SEA, Game.themeManager.currentTheme);
        Assert.Equal(9, FindObjectsNamed("FlyZone(Clone)"));
        Assert.Equal(5, UI.levelStat.transform.childCount);
        Assert.True(Game.GetComponent<Purchaser>().IsInitialized());
    }

    /// <summary>
    /// Returns how many objects Engine.ActiveObjects reports for this name, such as spawned
    /// "FlyZone(Clone)" copies.
    /// </summary>
    static int FindObjectsNamed(string name) { return Engine.ActiveObjects(name).Count; }
}
