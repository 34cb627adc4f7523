/*
 * Plays through the game's screens and checks what each one shows and what each button does: Game
 * Over 1 and 2, pause, characters, prizes, the shop, options, rating, reminders and ads. Each Fact
 * loads or starts the game, sets coins, score or saved keys, kills the player with Die when a
 * game-over screen is needed, presses buttons with Do and asserts panels, texts, game flags and
 * PlayerPrefs. Game Over 1 appears for a score of five or more before any revive; after a revive,
 * or below five, death leads to Game Over 2. BannerShown reads the banner's state through
 * reflection.
 */
using System;
using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Screen-level facts that share the GameTest helpers and the Die and BannerShown helpers at the
/// end.
/// </summary>
public class ScreenTests : GameTest
{
    // ================ GAME OVER 1 ================

    [Fact]
    public void GameOver1RevivesForAThirdOfTheScoreInCoins()
    {
        StartPlaying();
        Game.numCoins = 10;
        // A score of 12 opens Game Over 1 with a countdown from 9 and a revive price of 4 coins, a
        // third of the score.
        Die(12);

        Assert.True(IsOpen("GameOver1Panel"));
        GameOver1PanelController panel = Panel<GameOver1PanelController>("GameOver1Panel");
        Assert.Equal("9", panel.countDownText.text);
        Assert.Equal("Yes, Use 4 coins", panel.useCoinsButtonText.text);

        Do("press GameOver1Panel OnButtonUseCoinsToContinue");

        Assert.False(IsOpen("GameOver1Panel"));
        // Reviving takes the 4 coins from 10, leaving 6 in memory and on disk, and brings the
        // player back with 1 health.
        Assert.Equal(6, Game.numCoins);
        Assert.Equal(6, PlayerPrefs.GetInt(Constants.PrefKeyNumCoins));
        Assert.True(Game.isRevived);
        Assert.False(Game.isGameOver);
        Assert.Equal(1, ThePlayer.health);
        Assert.True(UI.pauseButton.gameObject.activeSelf);
    }

    [Fact]
    public void DeathOpensGameOver1FromScoreFiveButGameOver2AfterARevive()
    {
        StartPlaying();
        Game.numCoins = 3;
        // Score 5 is enough for Game Over 1, and 3 coins pay for the revive.
        Die(5);
        Assert.True(IsOpen("GameOver1Panel"));
        Assert.False(IsOpen("GameOver2Panel"));

        Do("press GameOver1Panel OnButtonUseCoinsToContinue");
        Run(2.1f); // the revived player's invincibility
        // A second death in the same game skips Game Over 1 even with a higher score.
        Die(30);
        Assert.True(IsOpen("GameOver2Panel"));
        Assert.False(IsOpen("GameOver1Panel"));
    }

    [Fact]
    public void ShortOfTheMinimumPriceTheCountdownGoesOnToGameOver2()
    {
        StartPlaying();
        Game.numCoins = 2;
        Die(8);
        GameOver1PanelController panel = Panel<GameOver1PanelController>("GameOver1Panel");
        // For a score of 8 the price shows 3 coins, one more than the 2 the player has.
        Assert.Equal("Yes, Use 3 coins", panel.useCoinsButtonText.text);

        // With too few coins the press does nothing: the panel stays open, no coins are taken and
        // the game stays over.
        Do("press GameOver1Panel OnButtonUseCoinsToContinue");
        Assert.True(IsOpen("GameOver1Panel"));
        Assert.Equal(2, Game.numCoins);
        Assert.False(Game.isRevived);
        Assert.True(Game.isGameOver);

        // The countdown drops by one each second, from 9 to 8.
        Run(1.05f);
        Assert.Equal("8", panel.countDownText.text);
        // Setting the countdown to 1 ends it at the next tick, and the panel then moves on to Game
        // Over 2 without taking coins.
        panel.numCountDown = 1; // skips the rest of the countdown
        Run(2.1f);
        Assert.True(IsOpen("GameOver2Panel"));
        Assert.False(IsOpen("GameOver1Panel"));
        Assert.Equal(2, Game.numCoins);
    }

    [Fact]
    public void RewardedAdRevivesOnceReadyAndFinished()
    {
        // With a null ad result the ad is treated as not ready, so the press changes nothing.
        Advertisement.StandInResult = null;
        StartPlaying();
        Die(6);
        Do("press GameOver1Panel OnButtonWatchAdToContinue");
        Assert.True(IsOpen("GameOver1Panel"));
        Assert.False(Game.isRevived);

        Advertisement.StandInResult = ShowResult.Finished;
        Do("press GameOver1Panel OnButtonWatchAdToContinue");
        Assert.False(IsOpen("GameOver1Panel"));
        Assert.True(Game.isRevived);
        Assert.False(Game.isGameOver);
        // A finished ad revives the player and keeps the score of 6.
        Assert.Equal(6, Game.score);
        Assert.Equal(1, ThePlayer.health);
    }

    [Fact]
    public void SkippedOrFailedRewardedAdStartsANewGame()
    {
        StartPlaying();
        // A skipped ad and then a failed ad each start a new game with score 0; the wait and tap
        // start the next game for the second pass.
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Die(6);
            Advertisement.StandInResult = result;
            Do("press GameOver1Panel OnButtonWatchAdToContinue");
            Assert.False(IsOpen("GameOver1Panel"));
            Assert.True(IsOpen("TutorialPanel"));
            Assert.False(Game.isRevived);
            Assert.False(Game.isGameOver);
            Assert.Equal(0, Game.score);
            Run(3.6f);
            Do("press TutorialPanel OnTapScreen");
            Assert.True(Game.isStarted);
        }
    }

    // ================ GAME OVER 2 ================

    [Fact]
    public void GameOver2ShowsTheScoreAndReplaysThroughTheLoadingPanel()
    {
        // A saved best score of 4 matched by a score of 4 is not a new high score.
        PlayerPrefs.SetInt(Constants.PrefKeyBestScore, 4);
        PlayerPrefs.Save();
        StartPlaying();
        Game.currentLevel = 2;
        Die(4);

        Assert.True(IsOpen("GameOver2Panel"));
        Assert.False(IsOpen("GameOver1Panel"));
        GameOver2PanelController panel = Panel<GameOver2PanelController>("GameOver2Panel");
        Assert.Equal("Score: 4", panel.scoreText.text);
        Assert.Equal("Best: 4", panel.bestScoreText.text);
        // Shown in white, as opposed to the yellow used for a new high score.
        Assert.Equal(Color.white, panel.bestScoreText.color);
        Assert.True(File.Exists(Game.GetComponent<TakeScreenshot>().savedScreenshotPath));
        Assert.True(panel.polaroid.activeSelf);
        // Hours and minutes are joined with a colon.
        Assert.Equal("Next Daily Reward in 23h:59m", panel.dailyRewardTimeLeftLabel.GetComponent<Text>().text);

        Do("press GameOver2Panel OnButtonReplay");
        Run(0.1f);
        Assert.True(IsOpen("LoadingPanel"));
        Assert.False(IsOpen("GameOver2Panel"));
        // The loading panel is gone after 4.5 s; the new game is round 1 with score 0, and this
        // second game of the fact brings the saved play count to 2.
        Run(4.5f);
        Assert.False(IsOpen("LoadingPanel"));
        Assert.True(IsOpen("TutorialPanel"));
        Assert.Equal(0, Game.score);
        Assert.False(Game.isGameOver);
        Assert.Equal("Round: 1", UI.cloudsCurtain.levelText.GetComponent<TextMesh>().text);
        Assert.Equal(2, PlayerPrefs.GetInt(Constants.PrefKeyAllTimePlayCount));
    }

    [Fact]
    public void GameOver2SavesANewHighScoreAndOffersTheRateButtonAfterTenGames()
    {
        // Ten earlier games make the rate button appear; a score of 4 over a saved best of 3 is a
        // new high score.
        PlayerPrefs.SetInt(Constants.PrefKeyAllTimePlayCount, 10);
        PlayerPrefs.SetInt(Constants.PrefKeyBestScore, 3);
        PlayerPrefs.Save();
        StartPlaying();
        Die(4);
        GameOver2PanelController panel = Panel<GameOver2PanelController>("GameOver2Panel");
        Assert.Equal("New High Score: 4", panel.bestScoreText.text);
        Assert.Equal(Color.yellow, panel.bestScoreText.color);
        // The new best is kept in memory and saved.
        Assert.Equal(4, Game.bestScore);
        Assert.Equal(4, PlayerPrefs.GetInt(Constants.PrefKeyBestScore));
        Assert.True(panel.rateButton.activeSelf);
    }

    // ================ PAUSE ================

    [Fact]
    public void PauseStopsThePlaneAndResumeCountsDownTwoOne()
    {
        StartPlaying();
        Run(0.5f);
        // Half a second in, the player is firing, which shows as one active machine-gun particle.
        Assert.Single(Engine.ActiveObjects("MachineGunParticle(Clone)"));
        Do("press GameManager PauseGame");
        Run(0.1f);
        Assert.Empty(ThePlayer.GetComponentsInChildren<ParticleSystem>(true)); // the rapid-fire particle goes

        Assert.True(Game.isPaused);
        Assert.True(IsOpen("PausePanel"));
        Assert.True(BannerShown());
        Assert.False(SoundManager.Instance.musicSource.isPlaying);
        // While paused the banner is shown, the music is stopped and the player does not move.
        Vector3 position = ThePlayer.transform.position;
        Run(0.5f);
        Assert.Equal(position, ThePlayer.transform.position);

        Do("press PausePanel OnTapToResume");
        Assert.False(IsOpen("PausePanel"));
        Assert.False(BannerShown());
        // Resuming counts down from 2, one step a second, and the game only unpauses after the
        // count has finished.
        Assert.Equal("2", UI.resumeCountText.text);
        Run(1.05f);
        Assert.Equal("1", UI.resumeCountText.text);
        Assert.True(Game.isPaused);
        Run(1f);
        Assert.False(UI.resumeCountText.gameObject.activeSelf);
        Assert.False(Game.isPaused);
        Run(0.5f);
        Assert.NotEqual(position, ThePlayer.transform.position);

        // Sending the game to the background while it is playing pauses it and opens the pause
        // panel.
        Do("background");
        Assert.True(Game.isPaused);
        Assert.True(IsOpen("PausePanel"));
    }

    [Fact]
    public void PauseIsRefusedWhenPausedOrOver()
    {
        LoadGame();
        // Before play starts, going to the background does not pause.
        Do("background");
        Assert.False(Game.isPaused);

        Do("press TutorialPanel OnTapScreen");
        Do("press GameManager PauseGame");
        Do("press PausePanel OnButtonOptions");
        Run(0.1f);
        // A second pause from the options opened over the pause panel must not push another pause
        // panel.
        Do("press GameManager PauseGame");
        Assert.Single(UI.panelNamesStack.FindAll(name => name == "PausePanel"));

        Do("press OptionsPanel OnButtonCloseOptions");
        Do("press PausePanel OnTapToResume");
        Run(2.1f);
        // After resuming and waiting for the countdown, death with score 0 ends the game; pausing
        // is then refused.
        Die(0);
        Assert.True(Game.isGameOver);
        Do("press GameManager PauseGame");
        Assert.False(Game.isPaused);
        Assert.False(IsOpen("PausePanel"));
    }

    // ================ CHARACTERS ================

    [Fact]
    public void PickCharacterListsLockedOnesAndSelectStartsANewGameWithTheChoice()
    {
        LoadGame();
        Do("press TutorialPanel OnButtonPickCharacter");
        Run(0.1f);

        var items = Engine.ActiveObjects("CharacterListItem(Clone)").ConvertAll(go => go.GetComponent<CharacterListItem>());
        // Five characters are listed. Item 3 is locked, greyed out by its shader and cannot be
        // bought; item 4 is sold at $ 0.99.
        Assert.Equal(5, items.Count);
        Assert.Equal("Locked", items[3].priceText.text);
        Assert.False(items[3].buyButton.interactable);
        Assert.Equal("$ 0.99", items[4].priceText.text);
        Assert.Equal("Grayscale", items[3].playerModel.GetComponent<Renderer>().material.shader.name);
        Assert.Equal("Standard", items[1].playerModel.GetComponent<Renderer>().material.shader.name);
        Assert.True(items[0].nameText.gameObject.activeSelf);

        // Only the character on the current page shows its name, and only its model spins.
        Do("press CharactersScrollSnap ChangePage 2");
        Assert.True(items[2].nameText.gameObject.activeSelf);
        Assert.False(items[0].nameText.gameObject.activeSelf);
        Quaternion spun = items[2].playerModel.transform.rotation, still = items[0].playerModel.transform.rotation;
        Run(0.2f);
        Assert.NotEqual(spun, items[2].playerModel.transform.rotation);
        Assert.Equal(still, items[0].playerModel.transform.rotation);

        // Selecting item 2 saves its id, "jet", closes the list and starts a new game with that
        // plane.
        Do("press CharacterListItem(Clone)[2] OnSelectButton");
        Run(0.1f);
        Assert.Equal("jet", PlayerPrefs.GetString(Constants.PrefKeySeletedPlayerId));
        Assert.False(IsOpen("PickCharacterPanel"));
        Assert.True(IsOpen("TutorialPanel"));
        Assert.Equal("Jet(Clone)", Game.player.name);
    }

    [Fact]
    public void UnlockCharacterSavesItMarksItNewAndSelectPlaysIt()
    {
        LoadGame();
        // Character 1, "Classic", is shown without the new label, and closing leaves the saved
        // choice unset, which reads as "random".
        Do("press UIManager ShowUnlockCharacter 1");
        Run(0.1f);
        UnlockCharacterPanelController panel = Panel<UnlockCharacterPanelController>("UnlockCharacterPanel");
        Assert.Equal("Classic", panel.characterName.text);
        Assert.False(panel.newText.activeSelf);
        Do("press UnlockCharacterPanel OnButtonClose");
        Assert.False(IsOpen("UnlockCharacterPanel"));
        Assert.True(IsOpen("TutorialPanel"));
        Assert.Equal("random", PlayerPrefs.GetString(Constants.PrefKeySeletedPlayerId, "random"));

        // Character 3, "Balloon", is new, so it is saved as owned and labelled new.
        Do("press UIManager ShowUnlockCharacter 3");
        Run(0.1f);
        panel = Panel<UnlockCharacterPanelController>("UnlockCharacterPanel");
        Assert.Equal("Balloon", panel.characterName.text);
        Assert.True(panel.newText.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("balloon", 0));

        // Select saves its id and starts a new game with that character.
        Do("press UnlockCharacterPanel OnButtonSelect");
        Run(0.1f);
        Assert.False(IsOpen("UnlockCharacterPanel"));
        Assert.Equal("balloon", PlayerPrefs.GetString(Constants.PrefKeySeletedPlayerId));
        Assert.Equal("Balloon(Clone)", Game.player.name);
    }

    [Fact]
    public void WinPrizeOpensTheShopWhenShortAndUnlocksACharacterForItsCoins()
    {
        PlayerPrefs.SetInt(Constants.PrefKeyNumCoins, 99);
        PlayerPrefs.Save();
        LoadGame();
        Do("press TutorialPanel OnButtonWinPrize");
        Run(0.1f);
        // With 99 coins, both the tap and the button open the shop instead of the prize, and no
        // coins are taken.
        foreach (string open in new[] { "tap Pokeball", "press WinPrizePanel OnButtonOpenPrize" })
        {
            Do(open);
            Run(0.1f);
            Assert.True(IsOpen("ShopPanel"));
            Assert.Equal(99, Game.numCoins);
            Do("press ShopPanel OnButtonClose");
        }

        // 250 coins are enough; opening costs 100, which leaves 150, and a tap while opening does
        // not charge again.
        Game.numCoins = 250;
        Do("press WinPrizePanel OnButtonOpenPrize");
        Run(0.1f);
        Do("tap Pokeball"); // already opening: it doesn't open again
        Run(0.1f);
        Assert.Equal(150, Game.numCoins);
        Assert.Equal(150, PlayerPrefs.GetInt(Constants.PrefKeyNumCoins));
        // The opening lasts under nine seconds and ends on the unlock panel with a character from
        // 1 to 3, now saved as owned.
        Run(9f);
        Assert.False(IsOpen("WinPrizePanel"));
        Assert.True(IsOpen("UnlockCharacterPanel"));
        int index = Panel<UnlockCharacterPanelController>("UnlockCharacterPanel").characterToUnlockIndex;
        Assert.InRange(index, 1, 3);
        Assert.Equal(1, PlayerPrefs.GetInt(Game.playerPrefabs[index].GetComponent<Player>().playerId, 0));
    }

    // ================ SHOP ================

    [Fact]
    public void ShopShowsStorePricesAndAWatchedAdPaysCoins()
    {
        LoadGame();
        Do("press UIManager OnButtonShop");
        Run(0.1f);
        ShopPanelController shop = Panel<ShopPanelController>("ShopPanel");
        // Both store prices are shown, the shop pauses the game, and the banner is hidden.
        Assert.Equal("$ 0.99", shop.removeAdsPriceText.text);
        Assert.Equal("$ 0.99", shop.coinsPriceText.text);
        Assert.True(shop.watchAdButton.interactable);
        Assert.True(Game.isPaused);
        Assert.False(BannerShown());

        // A watched ad pays 10 coins and the shop stays open.
        Do("press ShopPanel OnButtonWatchAd");
        Run(3f);
        Assert.Equal(10, Game.numCoins);
        Assert.True(IsOpen("ShopPanel"));
    }

    [Fact]
    public void ShopRestoresThePauseStateItFound()
    {
        StartPlaying();
        Do("press UIManager OnButtonShop");
        Run(0.1f);
        Assert.True(Game.isPaused);
        // The shop opened during play pauses the game, and closing it resumes play.
        Vector3 position = ThePlayer.transform.position;
        Run(0.5f);
        Assert.Equal(position, ThePlayer.transform.position);
        Do("press ShopPanel OnButtonClose");
        Assert.False(Game.isPaused);
        Run(0.5f);
        Assert.NotEqual(position, ThePlayer.transform.position);

        // Opened from the pause panel, the shop leaves the game paused when it closes.
        Do("press GameManager PauseGame");
        Do("press UIManager OnButtonShop");
        Run(0.1f);
        Do("press ShopPanel OnButtonClose");
        Assert.True(Game.isPaused);
        Assert.True(IsOpen("PausePanel"));
    }

    [Fact]
    public void ShopWithoutStoreOrAdShowsNAAndGreysTheWatchAdButton()
    {
        LoadGame();
        Purchaser purchaser = Game.GetComponent<Purchaser>();
        // A null controller and a null ad result mean no store and no ad.
        purchaser.OnInitialized(null, null);
        Advertisement.StandInResult = null;
        try
        {
            Do("press UIManager OnButtonShop");
            Run(0.1f);
            ShopPanelController shop = Panel<ShopPanelController>("ShopPanel");
            // With no store, the prices read "N/A", and with no ad the watch-ad button is disabled
            // and grey.
            Assert.Equal("N/A", shop.removeAdsPriceText.text);
            Assert.Equal("N/A", shop.coinsPriceText.text);
            Assert.False(shop.watchAdButton.interactable);
            Assert.Equal(Color.gray, shop.watchAdButton.GetComponent<RawImage>().color);
        }
        finally
        {
            // Resets the controller again even if an assertion above throws.
            purchaser.OnInitialized(null, null);
        }
    }

    // ================ OPTIONS, RATE, REMINDERS ================

    [Fact]
    public void OptionsSwitchMusicAndRemindersAndShowCredits()
    {
        LoadGame();
        Do("press TutorialPanel OnButtonOptions");
        Run(0.1f);

        // Switching music on and off is tried with the sound; here, off mutes the engine below.
        Do("press MusicToggle SetIsOnWithoutNotify false");
        // The handler is called after the silent toggle change, so it runs once with music off.
        Do("press OptionsPanel OnToggleOptionMusic");

        Do("press RemindersToggle SetIsOnWithoutNotify true");
        // Turning reminders on saves 1.
        Do("press OptionsPanel OnToggleNotifications");
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyNotifications, 0));

        string printed = Capture(() =>
        {
            Do("press OptionsPanel OnButtonRate");
            Do("press OptionsPanel OnButtonRestorePurchases");
            Do("press OptionsPanel OnButtonPrivacyPolicy");
        });
        // The rate button saves the game as rated and prints the store page it opens.
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyIsRatedGame, 0));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", printed);
        Assert.Contains("Not supported on this platform", printed);
        Assert.Contains("privacy_policy.html", printed);

        Do("press OptionsPanel OnButtonCredits");
        Run(0.1f);
        // The credits show version 1.0.
        Assert.Equal("Version 1.0", Panel<CreditsPanelController>("CreditsPanel").versionText.text);
        Do("press CreditsPanel OnButtonClose");
        Do("press OptionsPanel OnButtonCloseOptions");
        Assert.False(IsOpen("OptionsPanel"));

        // Muted: the player's engine stays silent while playing.
        Do("press TutorialPanel OnTapScreen");
        // Half a second into a game the player is firing but, with music off, its engine sound
        // does not play.
        Run(0.5f);
        Assert.True(ThePlayer.IsFiring());
        Assert.False(ThePlayer.engineAudioSource.isPlaying);
    }

    [Fact]
    public void RatePanelShownWhenDueDismissesOrRatesForCoins()
    {
        LoadGame();
        // The rating flag makes the next new game open the rate panel.
        Game.shouldAskForRating = true;
        Game.NewGame();
        Run(0.1f);
        Assert.True(IsOpen("RatePanel"));
        Do("press RatePanel OnButtonLater");
        Assert.False(IsOpen("RatePanel"));
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.PrefKeyIsRatedGame, 0));
        // "Later" leaves the game unrated, and the following new game does not ask again.
        Game.NewGame();
        Run(0.1f);
        Assert.False(IsOpen("RatePanel"));

        Game.shouldAskForRating = true;
        Game.NewGame();
        Run(0.1f);
        // The OK button offers 50 coins, which arrive after three seconds, and marks the game as
        // rated.
        Assert.Equal("OK! +50", Panel<RatePanelController>("RatePanel").okButtonText.text);
        string printed = Capture(() => Do("press RatePanel OnButtonOk"));
        Assert.False(IsOpen("RatePanel"));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", printed);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyIsRatedGame, 0));
        Run(3f);
        Assert.Equal(50, Game.numCoins);
    }

    [Fact]
    public void RemindersPermissionSavesTheAnswer()
    {
        LoadGame();
        Do("press UIManager ShowRemindersPermission");
        Run(0.1f);
        // OK registers for notifications and saves both the setting (1) and that the question was
        // asked.
        string printed = Capture(() => Do("press RemindersPermissionPanel OnButtonOk"));
        Assert.Contains("Notifications: registered", printed);
        Assert.False(IsOpen("RemindersPermissionPanel"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyNotifications, 0));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyIsNotificationPermissionAsked, 0));

        Do("press UIManager ShowRemindersPermission");
        Run(0.1f);
        // No saves the setting as 0 and also marks the question as asked.
        printed = Capture(() => Do("press RemindersPermissionPanel OnButtonNo"));
        Assert.DoesNotContain("Notifications: registered", printed);
        Assert.False(IsOpen("RemindersPermissionPanel"));
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.PrefKeyNotifications, 1));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyIsNotificationPermissionAsked, 0));
    }

    // ================ ADS ================

    [Fact]
    public void BannerFollowsTheScreensAndAReplayShowsAnInterstitial()
    {
        LoadGame();
        // The banner is shown on the tutorial, hidden during play and shown again on game over.
        Assert.True(BannerShown());
        Do("press TutorialPanel OnTapScreen");
        Assert.False(BannerShown());
        Die(0);
        Assert.True(BannerShown());

        Do("press GameOver2Panel OnButtonReplay");
        // Replaying shows a video interstitial while the loading panel is up, and then the
        // tutorial shows the banner again.
        string printed = Capture(() => Run(4.1f));
        Assert.Contains("Ad shown: video", printed);
        Assert.True(IsOpen("TutorialPanel"));
        Assert.True(BannerShown());
    }

    [Fact]
    public void NoInterstitialOnReplayForAPremiumPlayer()
    {
        // A premium player sees no interstitial of any kind on replay, and the loading panel is
        // gone within 4.1 s.
        PlayerPrefs.SetInt(Constants.PrefKeyIsPremium, 1);
        PlayerPrefs.Save();
        StartPlaying();
        Die(0);
        Do("press GameOver2Panel OnButtonReplay");
        string printed = Capture(() => Run(4.1f));
        Assert.DoesNotContain("Ad shown: video", printed);
        Assert.DoesNotContain("Interstitial ad shown", printed);
        Assert.False(IsOpen("LoadingPanel"));
        Assert.True(IsOpen("TutorialPanel"));
    }

    // ================ HELPERS ================

    /// <summary>Sets the score and kills the player, then waits for the game-over screen.</summary>
    void Die(int score)
    {
        // The 2.5 s wait is long enough for Game Over 1 or 2 to open.
        Game.score = score;
        Do("press " + Game.player.name + " TakeDamage 1000");
        Run(2.5f);
    }

    /// <summary>
    /// Reads GameManager's private admobBannerView field by reflection. If the field is renamed,
    /// GetField returns null and the call throws.
    /// </summary>
    static bool BannerShown()
    {
        FieldInfo field = typeof(GameManager).GetField("admobBannerView", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((BannerView)field.GetValue(Game)).IsShown;
    }

}
