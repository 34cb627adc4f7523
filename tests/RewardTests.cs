/*
 * Drives the running game through its free gift, daily reward, purchase, leaderboard, share,
 * world, sound, event and small-effect features, and checks the results in game state, open
 * panels, printed output and PlayerPrefs. Each Fact first writes any saved state it needs, such as
 * gift spans, reward dates or streaks. It then loads or plays the game, sends commands with Do and
 * lets time pass with Run before asserting. Dates are stored in the invariant culture, and
 * InCulture changes the current culture around one call, so the game's date reading is tested
 * apart from the machine's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Fixture whose facts share the GameTest helpers (Game, UI, Do, Run, Panel, IsOpen, Capture,
/// Engine) and the small static helpers declared between the facts.
/// </summary>
public class RewardTests : GameTest
{
    // Free gift

    [Fact]
    public void FreeGiftIsDroppedOpenedAndPaid()
    {
        // Score stays 0 here, which is below the score of five that opens Game Over 1, so the
        // player goes straight to Game Over 2 where the gift button is offered.
        GameOver();
        Assert.True(Panel<GameOver2PanelController>("GameOver2Panel").freeGiftButton.activeSelf);
        int coins = Game.numCoins;

        Do("press GameOver2Panel OnButtonGift");
        Run(1f);
        // The box is still falling one second after the press, so this tap must not open it; the
        // assertions further down would catch a second opening.
        Do("tap GiftBox(Clone)"); // not landed yet: nothing happens
        Run(6f);
        Assert.True(IsOpen("FreeGiftPanel"));
        int touches = 0;
        // Registered only after the box has landed, so the count covers just the open and the tap
        // while it is opening; the expected count of 1 shows that the extra tap is ignored.
        EventManager.StartListening("TouchedGiftBox", () => touches++);

        Do("press FreeGiftPanel OnButtonOpenGiftBox");
        Run(0.5f);
        Do("tap GiftBox(Clone)"); // already opening: it doesn't open again
        Run(5f);
        Assert.Equal(1, touches);
        Assert.True(Find("GiftBox(Clone)") == null);
        // The first gift pays 100 coins, and the new total must be both in memory and saved under
        // the coins key.
        Assert.Equal(coins + 100, Game.numCoins);
        Assert.Equal(coins + 100, PlayerPrefs.GetInt(Constants.PrefKeyNumCoins));
        // Consuming the first gift moves the saved span index from its start to 1, so the next
        // gift waits for that second span.
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyLastFreeGiftSpanIndex));
        Text timeLeft = Panel<FreeGiftPanelController>("FreeGiftPanel").timeLeftText.GetComponent<Text>();
        // Read a few seconds after the gift was consumed, the remaining wait is shown in whole
        // minutes, truncated.
        Assert.Equal("Next Free Gift in 9m", timeLeft.text);

        Do("press FreeGiftPanel OnButtonClose");
        Assert.False(IsOpen("FreeGiftPanel"));
        Assert.True(IsOpen("GameOver2Panel"));

        // The next gift, opened by a tap.
        SetFreeGift(1, TimeSpan.FromMinutes(11));
        // SetFreeGift has just put the last gift 11 minutes in the past with span index 1, so the
        // gift button drops a second box; tapping it once it has landed pays 50, which makes 150
        // over the starting coins.
        Do("press GameOver2Panel OnButtonGift");
        Run(7f);
        Do("tap GiftBox(Clone)");
        Run(5f);
        Assert.Equal(coins + 150, Game.numCoins);
    }

    [Fact]
    public void FreeGiftSpansAndValuesFollowTheLists()
    {
        LoadGame();
        GiftManager gifts = Game.GetComponent<GiftManager>();
        List<int> requested = new List<int>();
        // Collects the value each RequestFreeGift call sends with its event; an empty list means
        // the request was refused because the span had not passed.
        EventManager.StartListening("RequestFreeGift", value => requested.Add(value));

        // Third span: 30 minutes, 60 coins.
        SetFreeGift(2, TimeSpan.FromMinutes(29));
        // 29 minutes into a 30-minute span is one minute short, so nothing is sent; at 31 minutes
        // the third list value, 60, is sent.
        gifts.RequestFreeGift();
        Assert.Empty(requested);
        SetFreeGift(2, TimeSpan.FromMinutes(31));
        gifts.RequestFreeGift();
        Assert.Equal(new[] { 60 }, requested);

        // Consuming moves on to the fourth span, 60 minutes; the date reads the same in another culture.
        InCulture("en-US", gifts.ConsumeFreeGift);
        // Consuming under en-US must save index 3. The availability check under de-DE must then
        // read that saved date correctly and find the new 60-minute span not yet over.
        Assert.Equal(3, PlayerPrefs.GetInt(Constants.PrefKeyLastFreeGiftSpanIndex));
        InCulture("de-DE", () => Assert.False(gifts.IsFreeGiftAvailable()));

        // Beyond the lists: 6 hours apart and a random value rounded to 5.
        SetFreeGift(5, TimeSpan.FromMinutes(359));
        // Past the end of the span list every wait is six hours (360 minutes), so 359 minutes is
        // still one minute short.
        Assert.False(gifts.IsFreeGiftAvailable());
        SetFreeGift(5, new TimeSpan(1, 30, 30));
        // Worked value: 6h minus 1h 30m 30s leaves 4h 29m 30s, less the few milliseconds since the
        // date was written, and the text keeps whole hours and minutes only.
        Assert.Equal("4h 29m", gifts.FreeGiftTimeSpanLeft());
        SetFreeGift(5, TimeSpan.FromMinutes(361));
        requested.Clear();
        // Six requests past the list give six values; each must be a multiple of 5 between 50 and
        // 100, which a single draw could meet by chance.
        for (int i = 0; i < 6; i++)
            gifts.RequestFreeGift();
        Assert.Equal(6, requested.Count);
        Assert.All(requested, value => Assert.True(value % 5 == 0 && value >= 50 && value <= 100));
    }

    /// <summary>
    /// Writes the two saved keys the gift logic reads: the span index and the date of the last
    /// gift, set that far in the past. The date is written in the invariant culture.
    /// </summary>
    static void SetFreeGift(int spanIndex, TimeSpan ago)
    {
        PlayerPrefs.SetInt(Constants.PrefKeyLastFreeGiftSpanIndex, spanIndex);
        PlayerPrefs.SetString(Constants.PrefKeyLastReceivedFreeGiftDate, Convert.ToString(DateTime.Now - ago, CultureInfo.InvariantCulture));
    }

    // Daily reward

    [Fact]
    public void DailyRewardPaysTheStreakAndStartsANewGame()
    {
        // No streak saved yet: the first reward is the two days' row.
        SetDailyReward(TimeSpan.FromHours(25));
        // Saves the date before GameOver starts the game, so the reward state is already on disk
        // when the game reads it.
        PlayerPrefs.Save();
        GameOver();
        Assert.True(Panel<GameOver2PanelController>("GameOver2Panel").dailyRewardButton.activeSelf);
        int coins = Game.numCoins;

        Do("press GameOver2Panel OnButtonDailyReward");
        Run(0.1f);
        DailyRewardPanelController panel = Panel<DailyRewardPanelController>("DailyRewardPanel");
        // With no streak saved, the panel's rows start at the two-days value, so they read 25, 50
        // and 75 and the first row is the one shown at full alpha.
        Assert.Equal(new[] { "25", "50", "75" }, panel.rows.Select(r => RowText(r, "RewardValueText")));
        Assert.Equal("2 Days in a Row", RowText(panel.rows[0], "DaysInARowText"));
        Assert.Equal(1f, panel.rows[0].GetComponent<CanvasGroup>().alpha);
        Do("press DailyRewardPanel OnButtonClose");
        Assert.True(IsOpen("GameOver2Panel"));

        // Reopened after closing, to check that closing did not consume the reward.
        Do("press GameOver2Panel OnButtonDailyReward");
        Run(0.1f);
        Do("press DailyRewardPanel OnButtonCollectDailyReward");
        // Collecting pays the first row's 25 coins and saves a streak of 2. After that, the reward
        // is not available again until the next day.
        Run(4f);
        Assert.Equal(coins + 25, Game.numCoins);
        Assert.Equal(2, Streak);
        Assert.False(Game.GetComponent<DailyRewardManager>().IsDailyRewardAvailable());

        // Continue after collecting closes the panel and starts a new game, which shows the
        // tutorial rather than returning to Game Over 2.
        Do("press DailyRewardPanel OnButtonContinue");
        Assert.False(IsOpen("DailyRewardPanel"));
        Assert.True(IsOpen("TutorialPanel"));
    }

    [Fact]
    public void DailyRewardBonusDayUnlocksACharacter()
    {
        // A saved streak of 6 with the last reward 30 hours ago makes the panel show the rows
        // ending at the bonus row.
        PlayerPrefs.SetInt(Constants.PrefKeyLastDailyRewardDaysInARow, 6);
        SetDailyReward(TimeSpan.FromHours(30));
        LoadGame();
        UI.ShowDailyReward();
        Run(0.1f);
        DailyRewardPanelController panel = Panel<DailyRewardPanelController>("DailyRewardPanel");
        // The bonus row shows "????" with its coin image hidden, because it pays a character
        // instead of coins.
        Assert.Equal(new[] { "75", "100", "????" }, panel.rows.Select(r => RowText(r, "RewardValueText")));
        Assert.False(panel.rows[2].transform.Find("CoinImage").gameObject.activeSelf);
        int coins = Game.numCoins;

        Do("press DailyRewardPanel OnButtonCollectDailyReward");
        Run(0.5f);
        Assert.False(IsOpen("DailyRewardPanel"));
        // Collecting the bonus leaves the coins unchanged and opens the unlock panel. The
        // character it picked must be one that is not sold in the store, and it is saved as owned
        // under its player id.
        Assert.Equal(coins, Game.numCoins);
        int index = Panel<UnlockCharacterPanelController>("UnlockCharacterPanel").characterToUnlockIndex;
        Player character = Game.playerPrefabs[index].GetComponent<Player>();
        Assert.False(character.isInAppPurchase);
        Assert.Equal(1, PlayerPrefs.GetInt(character.playerId));
    }

    [Fact]
    public void DailyRewardRulesFollowTheClockAndTheStreak()
    {
        LoadGame();
        DailyRewardManager daily = Game.GetComponent<DailyRewardManager>();
        PlayerPrefs.SetInt(Constants.PrefKeyLastDailyRewardDaysInARow, 3);

        // Less than a day: not available, nothing consumed.
        SetDailyReward(new TimeSpan(22, 30, 0));
        // 22h 30m is under a day, so the reward is not offered and consuming it must not touch the
        // saved streak of 3.
        Assert.False(daily.IsDailyRewardAvailable());
        daily.ConsumeDailyReward();
        Assert.Equal(3, Streak);

        // A gap of more than two days starts again at 2.
        SetDailyReward(TimeSpan.FromHours(49));
        // 49 hours is more than two days, so the streak is broken and the count the panel would
        // pay restarts at 2 rather than 4.
        Assert.True(daily.IsDailyRewardAvailable());
        Assert.Equal(2, daily.CurrentDaysInARow());

        // The next day: one more in a row, saved on consuming, then not available, in any culture.
        SetDailyReward(TimeSpan.FromHours(25));
        // 25 hours is within the next day, so the saved streak of 3 grows to 4, and only consuming
        // saves that 4.
        Assert.Equal(4, daily.CurrentDaysInARow());
        InCulture("en-US", daily.ConsumeDailyReward);
        Assert.Equal(4, Streak);
        // The date was saved while the culture was en-US; it must still read as today under de-DE,
        // where the day and month order differs.
        InCulture("de-DE", () => Assert.False(daily.IsDailyRewardAvailable()));

        // None below two days, then the list, the bonus (-1) on multiples of 6 beyond it, else the default.
        daily.defaultReward = 40;
        Assert.Equal(new[] { 0, 25, 50, 75, 100, -1, 40, 40, -1, 40 },
            new[] { 1, 2, 3, 4, 5, 6, 7, 11, 12, 13 }.Select(daily.GetDailyRewardValue));
    }

    /// <summary>
    /// The saved streak, read as an int from PlayerPrefs.
    /// </summary>
    static int Streak => PlayerPrefs.GetInt(Constants.PrefKeyLastDailyRewardDaysInARow);

    /// <summary>
    /// Runs the action with CultureInfo.CurrentCulture set to the named culture. The finally block
    /// puts the previous culture back even when an assertion inside throws, so later facts are not
    /// left in that culture.
    /// </summary>
    static void InCulture(string name, Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try
        {
            action();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    static void SetDailyReward(TimeSpan ago)
    {
        // Only the date is saved; the streak key is left to each fact, and an unset key reads as 0
        // through PlayerPrefs.GetInt.
        PlayerPrefs.SetString(Constants.PrefKeyLastReceivedDailyRewardDate, Convert.ToString(DateTime.Now - ago, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Text of the named child of a reward row. It throws if the child or its Text component is
    /// absent, which fails the fact.
    /// </summary>
    static string RowText(GameObject row, string child) => row.transform.Find(child).GetComponent<Text>().text;

    // Purchases

    [Fact]
    public void PurchasesGoUnpaidToTheStoreAndRestoreIsForAppleOnly()
    {
        Engine.LoadScene(1);
        Purchaser purchaser = Game.GetComponent<Purchaser>();
        // The existing controller is reset to null so that loading scene 1 sets the store up
        // again; the products are checked after the four-second wait.
        purchaser.OnInitialized(null, null); // so that this scene initialises the store
        Run(4f);
        Assert.All(ProductIds, id => Assert.NotNull(purchaser.GetProduct(id)));
        int coins = Game.numCoins;

        // Every press inside Capture goes to a store that does not pay, so the printed lines, not
        // the coins, show what was requested.
        string log = Capture(() =>
        {
            Do("press UIManager OnButtonShop");
            Run(0.1f);
            Do("press ShopPanel OnButtonBuyCoins");
            Do("press ShopPanel OnButtonRemoveAds");
            Do("press TutorialPanel OnButtonPickCharacter");
            Run(0.1f);
            Do("press CharacterListItem(Clone)[4] OnBuyButton");
            Do("press TutorialPanel OnButtonOptions");
            Run(0.1f);
            Do("press OptionsPanel OnButtonRestorePurchases");
        });
        // The first three ids are buy coins, remove ads and the Apache character, which are the
        // three purchases made in the captured presses.
        foreach (string id in ProductIds.Take(3))
            Assert.Contains("Store: " + id + " was not paid", log);
        // None of the unpaid purchases opens a thank-you or unlock panel, so the panel stack ends
        // with only the panels the presses opened.
        Assert.Equal(new[] { "TutorialPanel", "PickCharacterPanel", "OptionsPanel" }, UI.panelNamesStack);
        Assert.Equal(coins, Game.numCoins);
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.PrefKeyIsPremium));
        Assert.Equal(0, PlayerPrefs.GetInt(Purchaser.kProductIDApacheWS));
        // Restoring purchases is refused on this platform, and the refusal is printed.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", log);
    }

    [Fact]
    public void PaidPurchasesDeliverWhatWasBought()
    {
        LoadGame();
        Purchaser purchaser = Game.GetComponent<Purchaser>();
        // PaidStore is both the controller and the extension provider handed to OnInitialized, so
        // every purchase reaches the game's ProcessPurchase at once.
        PaidStore store = new PaidStore(purchaser);
        purchaser.OnInitialized(store, store);
        try
        {
            int coins = Game.numCoins;
            Do("press UIManager OnButtonShop");
            Run(0.1f);
            Do("press ShopPanel OnButtonBuyCoins");
            Run(0.1f);
            // Buying coins opens a thank-you panel, and the coins are only counted after its claim
            // button, 1000 of them after the four-second wait.
            Do("press ThankYouPurchasingCoinsPanel OnButtonClaimPurchase");
            Run(4f);
            Assert.False(IsOpen("ThankYouPurchasingCoinsPanel"));
            Assert.Equal(coins + 1000, Game.numCoins);

            Do("press ShopPanel OnButtonRemoveAds");
            Run(0.1f);
            Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefKeyIsPremium));
            Assert.True(IsOpen("ThankYouPurchasingRemoveAdsPanel"));

            Do("press TutorialPanel OnButtonPickCharacter");
            Run(0.1f);
            // Item 4 is the Apache character sold in the store; paying for it saves its product
            // key and opens the unlock panel on index 4.
            Do("press CharacterListItem(Clone)[4] OnBuyButton");
            Run(0.1f);
            Assert.Equal(1, PlayerPrefs.GetInt(Purchaser.kProductIDApacheWS));
            Assert.Equal(4, Panel<UnlockCharacterPanelController>("UnlockCharacterPanel").characterToUnlockIndex);
        }
        finally
        {
            // Puts back a null controller even when an assertion above fails, so the PaidStore
            // does not stay attached to the purchaser.
            purchaser.OnInitialized(null, null);
        }
    }

    /// <summary>
    /// The six product ids, in this order; the purchase facts rely on the first three being coins,
    /// remove ads and the Apache character.
    /// </summary>
    static readonly string[] ProductIds =
    {
        Purchaser.kProductIDBuyCoins, Purchaser.kProductIDRemoveAds, Purchaser.kProductIDApacheWS,
        Purchaser.kProductIDJetFighterWS, Purchaser.kProductIDBalloonWS, Purchaser.kProductIDBlimpWS,
    };

    // A store of the test's own that pays every purchase through the game's ProcessPurchase.
    class PaidStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// The game's purchase listener; every purchase is handed to its ProcessPurchase.
        /// </summary>
        readonly IStoreListener listener;
        public PaidStore(IStoreListener listener) { this.listener = listener; }

        /// <summary>
        /// One product for each id, using the id as both its own and its store id, each priced 1.99
        /// USD and marked available for purchase.
        /// </summary>
        public ProductCollection products { get; } = new ProductCollection(ProductIds.Select(id =>
            new Product(new ProductDefinition(id, id), new ProductMetadata(1.99m, "USD"), true)).ToList());

        /// <summary>
        /// Completes the purchase inside the call itself, with no store round trip, so the effect
        /// is visible right after the press.
        /// </summary>
        public void InitiatePurchase(Product product) { listener.ProcessPurchase(new PurchaseEventArgs(product)); }

        /// <summary>
        /// Returns default(T), null for these interface types, for every extension requested.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension { return default(T); }
    }

    // Leaderboard and share

    [Fact]
    public void LeaderboardGetsTheScoreAndShareGetsTheScreenshot()
    {
        // Score 3 is below five, so GameOver goes straight to Game Over 2, where both buttons are
        // pressed inside Capture.
        string log = Capture(() =>
        {
            GameOver(3);
            Do("press GameOver2Panel OnButtonLeaderboard");
            Do("press GameOver2Panel OnButtonShare");
        });
        Assert.Contains("Leaderboard service: sign-in", log);
        // The submitted score is the one set before the player died, 3.
        Assert.Contains("Leaderboard service: submit 3 to", log);
        Assert.Contains("Leaderboard service: show", log);

        string screenshot = Game.GetComponent<TakeScreenshot>().savedScreenshotPath;
        Assert.True(File.Exists(screenshot));
        // Exactly one printed line starts with "Share: "; Single throws if there are none or
        // several.
        string share = log.Split('\n').Single(line => line.StartsWith("Share: "));
        Assert.Matches("Scored 3 in .* My best is 3!", share);
        // The shared text is followed by a quote, then the saved screenshot's path, then a link
        // starting with http, each separated by a space.
        Assert.Contains("\" " + screenshot + " http", share);
    }

    // Themes, sky and weather

    [Fact]
    public void ThemeSkyAndWeatherDressTheWorld()
    {
        LoadGame();
        // A fresh load starts on the SEA theme with nine fly zones.
        Assert.Equal(ThemeManager.Theme.SEA, Game.themeManager.currentTheme);
        // The nine zones form a three by three grid, as the row and col checks in
        // FlyZonesRecycleAroundThePlayer show.
        Assert.Equal(9, Zones().Count);
        foreach (FlyZone zone in Zones())
        {
            // Assert.Same checks that each zone uses the same shared material object, not an equal
            // copy.
            Assert.Same(Game.themeManager.seaGroundMaterial, zone.groundRenderer.sharedMaterial);
            List<string> names = ChildNames(zone.groundObjectsContainer);
            // Each zone holds exactly one boat or dolphin and from 3 to 11 clouds among its ground
            // objects.
            Assert.Single(names, n => n == "Boat(Clone)" || n == "Dolphin(Clone)");
            Assert.InRange(names.Count(n => n == "Cloud(Clone)"), 3, 11);
        }
        // Each cloud is built of 3 to 5 faint pieces without colliders.
        foreach (GameObject cloud in Engine.ActiveObjects("Cloud(Clone)"))
        {
            // Each active cloud has 3 to 5 pieces; the first sits at the cloud's own position, and
            // every piece has an alpha between 0.25 and 0.4.
            Assert.InRange(cloud.transform.childCount, 3, 5);
            Assert.Equal(cloud.transform.position, cloud.transform.GetChild(0).position);
            Assert.All(cloud.GetComponentsInChildren<MeshRenderer>(false), piece => Assert.InRange(piece.material.color.a, 0.25f, 0.4f));
            Assert.Empty(cloud.GetComponentsInChildren<Collider>(false));
        }

        Camera sky = Find("BackgroundCamera").GetComponent<Camera>();
        Do("press BackgroundCamera SetBackgroundSkyWithStarsForQuantum");
        // The quantum sky sets the dark blue background and adds a single star field; switching to
        // the water sky must remove the star field again.
        Assert.Equal(SkyColors.SkyColorDarkBlue, sky.backgroundColor);
        Assert.Single(Engine.ActiveObjects("StarField(Clone)"));
        Do("press BackgroundCamera SetBackgroundSkyColorsForWater");
        Assert.Equal(SkyColors.WaterColorBlue, sky.backgroundColor);
        Assert.Empty(Engine.ActiveObjects("StarField(Clone)"));

        // The trailing 1 or 0 is passed to the weather call; 1 starts rain or snow, and a new
        // weather removes the other, while 0 leaves neither.
        Do("press WeatherManager StartRainyWeather 1");
        Assert.Single(Engine.ActiveObjects("Rain"));
        Do("press WeatherManager StartSnowyWeather 1");
        Assert.Empty(Engine.ActiveObjects("Rain"));
        Assert.Single(Engine.ActiveObjects("Snow"));
        Do("press WeatherManager StartRainyWeather 0");
        Assert.Empty(Engine.ActiveObjects("Rain"));
        Assert.Empty(Engine.ActiveObjects("Snow"));
    }

    [Fact]
    public void EachNewGameTakesAnotherThemeWithItsOwnGround()
    {
        LoadGame();
        ThemeManager themes = Game.themeManager;
        // Both arrays are indexed by the theme's int value, so the fact relies on the enum order
        // SEA, grass, dirt, quantum matching these arrays.
        Material[] grounds = { themes.seaGroundMaterial, themes.grassGroundMaterial, themes.dirtGroundMaterial, themes.quantumGroundMaterial };
        GameObject[][] objects = { themes.seaObjectPrefabs, themes.grassObjectsPrefabs, themes.dirtObjectsPrefabs, themes.quantumObjectsPrefabs };
        var seen = new HashSet<ThemeManager.Theme>();
        // Eight new games, each required to change the theme, must between them reach all four
        // themes.
        for (int i = 0; i < 8; i++)
        {
            ThemeManager.Theme before = themes.currentTheme;
            Do("press GameManager NewGame");
            Run(0.1f);
            int theme = (int)themes.currentTheme;
            Assert.NotEqual(before, themes.currentTheme);
            seen.Add(themes.currentTheme);
            foreach (FlyZone zone in Zones())
            {
                Assert.Same(grounds[theme], zone.groundRenderer.sharedMaterial);
                // The first ground object of each zone must be a clone of one of the current
                // theme's prefabs.
                Assert.Contains(ChildNames(zone.groundObjectsContainer)[0], objects[theme].Select(o => o.name + "(Clone)"));
            }
        }
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void FlyZonesRecycleAroundThePlayer()
    {
        LoadGame();
        // The middle zone of the grid is row 1, col 1; the row 0 zones and all their ground
        // objects are kept to see what happens to them.
        FlyZone middle = Zones().Single(z => z.row == 1 && z.col == 1);
        List<FlyZone> farRow = Zones().Where(z => z.row == 0).ToList();
        List<Transform> farGround = farRow.SelectMany(z => z.groundObjectsContainer.Cast<Transform>()).ToList();

        // Into the next zone along x: the row left behind moves ahead with new ground.
        Game.player.transform.position = middle.transform.position + new Vector3(40f, 0f, 0f);
        // The player starts 40 units along x, which is one zone width away, and after 2.5 seconds
        // the grid must have recentred on it.
        Run(2.5f);
        Vector3 player = Game.player.transform.position;
        FlyZone centre = Zones().Single(z => z.GetComponent<BoxCollider>().bounds.Contains(player));
        // Whichever zone now contains the player must have been renumbered as the middle one.
        Assert.Equal((1, 1), (centre.row, centre.col));
        foreach (FlyZone zone in Zones())
        {
            // Worked example: the zone with row 0, col 2 must be at the centre plus (-40, 0, 40),
            // so row follows x and col follows z.
            Vector3 expected = centre.transform.position + new Vector3((zone.row - 1) * 40f, 0f, (zone.col - 1) * 40f);
            Assert.True(Vector3.Distance(expected, zone.transform.position) < 0.01f);
        }
        // The row left behind is moved ahead and renumbered 2, and its old ground objects are
        // destroyed; the == null check uses Unity's test for destroyed objects.
        Assert.All(farRow, zone => Assert.Equal(2, zone.row));
        Assert.All(farGround, old => Assert.True(old == null));
    }

    /// <summary>
    /// Every active FlyZone clone, read again on each call so that zones moved since the last call
    /// are seen where they are now.
    /// </summary>
    static List<FlyZone> Zones() => Engine.ActiveObjects("FlyZone(Clone)").Select(go => go.GetComponent<FlyZone>()).ToList();

    /// <summary>
    /// Names of the direct children only, in transform order.
    /// </summary>
    static List<string> ChildNames(Transform parent) => parent.Cast<Transform>().Select(t => t.name).ToList();

    // Sound

    [Fact]
    public void MusicSettingSilencesMusicAndClipsFadeWithDistance()
    {
        LoadGame();
        AudioSource music = SoundManager.Instance.musicSource;
        Assert.True(music.isPlaying);

        // Switching music off saves 0 under the music key (unset reads as 1), stops the music,
        // keeps it off after a new game, and stops clips played at a position from creating any
        // one-shot audio.
        SetMusicOption(false);
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1));
        Assert.False(music.isPlaying);
        Do("press GameManager NewGame");
        Assert.False(music.isPlaying);
        Do("press SoundManager PlayClipAtPosition explosionSound 0,0,0 1 10");
        Assert.Empty(Engine.ActiveObjects("One shot audio"));

        SetMusicOption(true);
        Assert.True(music.isPlaying);
        // Switching music back on restarts it with the intro clip.
        Assert.Same(SoundManager.Instance.introMusic, music.clip);

        // A clip at a position fades from full at the nearest distance to none at the farthest.
        foreach ((float distance, float volume) in new[] { (0.5f, 1f), (3.25f, 0.75f), (10f, 0f), (20f, 0f) })
        {
            // Each clip plays at that distance in front of the player, with a nearest distance of
            // 1 and a farthest of 10.
            Vector3 at = Game.player.transform.position + new Vector3(0f, 0f, distance);
            SoundManager.Instance.PlayClipAtPosition(SoundManager.Instance.explosionSound, at, 1f, 10f);
            // Worked value: at 3.25 the volume is (10 - 3.25) / (10 - 1) = 0.75; at 0.5, nearer
            // than 1, it stays at 1; at 10 or more it is 0. Only the newest one-shot object is
            // read.
            Assert.Equal(volume, Engine.ActiveObjects("One shot audio").Last().GetComponent<AudioSource>().volume, 3);
        }
    }

    /// <summary>
    /// Sets the toggle without firing its event, then calls the options handler, so the handler
    /// runs just once with the wanted value.
    /// </summary>
    void SetMusicOption(bool on)
    {
        Do("press TutorialPanel OnButtonOptions");
        Run(0.1f);
        Do("press MusicToggle SetIsOnWithoutNotify " + on);
        Do("press OptionsPanel OnToggleOptionMusic");
    }

    // Events

    [Fact]
    public void EventsReachTheirListenersUntilStopped()
    {
        LoadGame();
        int first = 0, second = 0, other = 0;
        List<int> got = new List<int>();
        UnityAction firstListener = () => first++;
        // A listener with an int parameter is registered under the same name as the parameterless
        // ones; the two kinds are kept apart.
        UnityAction<int> intListener = value => got.Add(value);
        EventManager.StartListening("TestEvent", firstListener);
        EventManager.StartListening("TestEvent", () => second++);
        EventManager.StartListening("OtherEvent", () => other++);
        EventManager.StartListening("TestEvent", intListener);
        EventManager.TriggerEvent("TestEvent");
        // The plain trigger reaches only the two parameterless listeners, and the trigger with 7
        // reaches only the int listener; OtherEvent is never touched.
        EventManager.TriggerEvent("TestEvent", 7);
        Assert.Equal((1, 1, 0), (first, second, other));
        Assert.Equal(new[] { 7 }, got);

        // Stopping takes the delegate instance that was registered, which is why those two were
        // kept in variables; the lambda behind second cannot be removed and keeps counting.
        EventManager.StopListening("TestEvent", firstListener);
        EventManager.StopListening("TestEvent", intListener);
        EventManager.TriggerEvent("TestEvent");
        EventManager.TriggerEvent("TestEvent", 8);
        // Triggering a name that has no listeners, with or without a value, must do nothing and
        // not throw.
        EventManager.TriggerEvent("NoListenerEvent");
        EventManager.TriggerEvent("NoListenerEvent", 9);
        Assert.Equal((1, 2, 0), (first, second, other));
        Assert.Equal(new[] { 7 }, got);
    }

    // Small behaviours

    [Fact]
    public void SmallEffectsEndOnTheirOwn()
    {
        LoadGame();
        // The shield waits one second, then blinks for one second before destroying itself.
        BlinkAndDestroy shield = new GameObject("Shield", typeof(MeshRenderer)).AddComponent<BlinkAndDestroy>();
        shield.meshRenderer = shield.GetComponent<MeshRenderer>();
        shield.startWaitDuration = 1f;
        shield.blinkDuration = 1f;
        GameObject timed = new GameObject("Timed");
        // Lifetime 0.5 s: still there at 0.4 s and gone by 0.9 s.
        timed.AddComponent<DestroyByTime>().lifetime = 0.5f;
        // Three particle objects with a 0.3 s duration: one destroyed, one only deactivated, and
        // one looping, which must stay active.
        GameObject fx = Particles(false, false), fxKept = Particles(false, true), fxLooping = Particles(true, false);

        Run(0.4f);
        Assert.True(timed != null && fx != null);
        // Samples run from 0.4 s to 0.9 s, still within the shield's one-second wait, so its
        // renderer must stay enabled the whole time.
        List<bool> steady = Sample(0.5f, () => shield.meshRenderer.enabled);
        Assert.True(timed == null && fx == null);
        Assert.True(fxKept != null && !fxKept.activeSelf);
        Assert.True(fxLooping.activeSelf);
        Assert.All(steady, Assert.True);
        // The next second is the blink phase, so both enabled and disabled must be seen; after 0.2
        // s more, at 2.1 s in total, the shield is gone.
        List<bool> blinking = Sample(1f, () => shield.meshRenderer.enabled);
        Assert.Equal(new[] { false, true }, blinking.Distinct().OrderBy(b => b));
        Run(0.2f);
        Assert.True(shield == null);
    }

    /// <summary>
    /// Builds a particle object with a 0.3 s duration whose AutoDestructShuriken either destroys it
    /// or, when onlyDeactivate is set, deactivates it.
    /// </summary>
    static GameObject Particles(bool loop, bool onlyDeactivate)
    {
        GameObject go = new GameObject("Fx", typeof(ParticleSystem));
        ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.duration = 0.3f;
        main.loop = loop;
        go.AddComponent<AutoDestructShuriken>().OnlyDeactivate = onlyDeactivate;
        return go;
    }

    [Fact]
    public void SmallMoversMoveAndSettle()
    {
        LoadGame();
        Rotator rotator = new GameObject("Spinner").AddComponent<Rotator>();
        rotator.speed = 0.5f;
        FollowTarget follower = new GameObject("Follower").AddComponent<FollowTarget>();
        GameObject target = new GameObject("Target");
        follower.Follow(target.transform);
        CameraShake shaker = new GameObject("Shaker").AddComponent<CameraShake>();
        Vector3 pose = shaker.transform.position = new Vector3(0f, 5f, 0f);
        // A flat floor 10 by 10 for the hopper to land on; the hopper starts half a unit above it
        // with a box collider and a Jumper.
        new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f);
        GameObject hopper = new GameObject("Hopper");
        hopper.transform.position = new Vector3(0f, 0.5f, 0f);
        hopper.AddComponent<BoxCollider>();
        hopper.AddComponent<Jumper>();

        shaker.Shake();
        target.transform.position = new Vector3(5f, 0f, 0f);
        Run(0.25f);
        // Worked value: speed 0.5 over 0.25 s turns the spinner by 45 degrees, that is 180 degrees
        // a second.
        Assert.Equal(45f, rotator.transform.eulerAngles.y, 1);
        // The follower sits on the target's x and z, 7.5 units above it, once the target has moved
        // to (5, 0, 0).
        Assert.Equal(new Vector3(5f, 7.5f, 0f), follower.transform.position);
        Assert.NotEqual(pose, shaker.transform.position);

        rotator.StopRotating();
        UnityEngine.Object.Destroy(target);
        Run(1f);
        // After StopRotating the angle stays at 45, and once the target is destroyed the follower
        // stays where it last was.
        Assert.Equal(45f, rotator.transform.eulerAngles.y, 1);
        Assert.Equal(new Vector3(5f, 7.5f, 0f), follower.transform.position);
        // The shake has ended by now; position and rotation are back within a small tolerance of
        // where they were.
        Assert.True(Vector3.Distance(pose, shaker.transform.position) < 0.02f);
        Assert.True(Quaternion.Dot(Quaternion.identity, shaker.transform.rotation) > 0.99f);
        Assert.True(hopper.transform.position.y > 5f);

        // Lands after about 2.45 s and jumps again.
        Run(1.4f);
        // At 2.65 s the hopper has landed, about 2.45 s in, and is rising again but is still low.
        Assert.True(hopper.GetComponent<Rigidbody>().velocity.y > 0f);
        Assert.InRange(hopper.transform.position.y, 0f, 4f);
    }

    [Fact]
    public void SmallIndicatorsShowTheirState()
    {
        LoadGame();
        // The health bar is taken from the biplane enemy prefab and built on its own.
        GameObject barPrefab = Game.GetComponent<PoolManager>().enemyBiplanePrefab.GetComponent<Enemy>().healthBarPrefab;
        HealthBar bar = UnityEngine.Object.Instantiate(barPrefab).GetComponent<HealthBar>();
        Run(0.05f);
        bar.SetMaxHealth(50);
        bar.UpdateHealth(25);
        Run(0.05f);
        // Worked value: 25 of 50 is half of five segments, 2.5, and two segments show at full
        // alpha while the other three stay faint at 0.1.
        Assert.Equal(new[] { 1f, 1f, 0.1f, 0.1f, 0.1f }, BarAlphas(bar));
        // Negative health leaves every segment faint.
        bar.UpdateHealth(-5);
        Assert.All(BarAlphas(bar), alpha => Assert.Equal(0.1f, alpha));

        Color red = new Color(1f, 0f, 0f), blue = new Color(0f, 0f, 1f);
        Blink blink = new GameObject("Box", typeof(MeshRenderer)).AddComponent<Blink>();
        blink.renderer2 = blink.GetComponent<MeshRenderer>();
        (blink.color1, blink.color2) = (red, blue);
        BlinkingButton button = new GameObject("Button").AddComponent<BlinkingButton>();
        (button.blinkColor1, button.blinkColor2) = (red, blue);
        // Reads both colours at once: the blinking box's material and the button's RawImage.
        Func<(Color, Color)> colors = () => (blink.renderer2.material.color, button.GetComponent<RawImage>().color);
        blink.StartBlinking();
        List<(Color, Color)> seen = Sample(1f, colors);
        // Over a second both colours must appear on each; ordering by the blue channel puts red
        // first.
        Assert.Equal(new[] { red, blue }, seen.Select(c => c.Item1).Distinct().OrderBy(c => c.b));
        Assert.Equal(new[] { red, blue }, seen.Select(c => c.Item2).Distinct().OrderBy(c => c.b));
        blink.StopBlinking();
        button.StopBlinking();
        // After stopping, the box rests on white and the button on its first colour, red.
        Assert.All(Sample(0.5f, colors), c => Assert.Equal((Color.white, red), c));
    }

    /// <summary>
    /// Alpha of each direct child's material; each child of the bar needs a MeshRenderer or this
    /// throws.
    /// </summary>
    static float[] BarAlphas(HealthBar bar) =>
        bar.transform.Cast<Transform>().Select(t => t.GetComponent<MeshRenderer>().material.color.a).ToArray();

    [Fact]
    public void CloudsCurtainClosesAndOpens()
    {
        LoadGame();
        CloudsCurtain curtain = UI.cloudsCurtain;

        // Closing with animation turns the curtain on and starts it animating.
        curtain.CloseWithAnimation(true);
        Assert.True(curtain.gameObject.activeSelf && curtain.IsAnimating());
        Run(curtain.GetAnimatedDuration() + 0.1f);
        Assert.False(curtain.IsAnimating());
        // Closed, every cloud lies within 17.6 units of the centre, the level ribbon is at the
        // centre, and round 1 is shown.
        Assert.All(CurtainCloudsX(curtain), x => Assert.InRange(x, -17.6f, 17.6f));
        Assert.Equal(Vector3.zero, curtain.levelRibbon.transform.localPosition);
        Assert.Equal("Round: 1", curtain.levelText.GetComponent<TextMesh>().text);

        curtain.OpenWithAnimation(true);
        Run(1f);
        Assert.True(curtain.gameObject.activeSelf && curtain.IsAnimating());
        // Still animating one second after opening; one full animation later the curtain is off
        // and every cloud is at least 29.9 units out.
        Run(curtain.GetAnimatedDuration());
        Assert.False(curtain.gameObject.activeSelf || curtain.IsAnimating());
        Assert.All(CurtainCloudsX(curtain), x => Assert.True(Mathf.Abs(x) >= 29.9f));
    }

    /// <summary>
    /// The curtain's clouds are all its direct children except the ribbon.
    /// </summary>
    static List<float> CurtainCloudsX(CloudsCurtain curtain) =>
        curtain.transform.Cast<Transform>().Where(t => t.name != "LevelRibbon").Select(t => t.localPosition.x).ToList();

    // Starts playing with this score and lets the player die, up to Game Over 2.
    void GameOver(int score = 0)
    {
        // Scores below five skip Game Over 1, so the callers here, with 0 and 3, reach Game Over 2
        // after the three-second wait.
        StartPlaying();
        Game.score = score;
        // The damage is large enough to kill the player whatever their health.
        Do("press " + Game.player.name + " TakeDamage 1000");
        Run(3f);
        Assert.True(IsOpen("GameOver2Panel"));
    }

    // Runs the game for that long, reading a value every three frames.
    List<T> Sample<T>(float seconds, Func<T> read)
    {
        // One value after each 0.05 s step, so 0.5 s gives 10 values and 1 s gives 20.
        List<T> values = new List<T>();
        // The extra 0.01 keeps the last step despite float rounding in the repeated addition of
        // 0.05.
        for (float t = 0.05f; t < seconds + 0.01f; t += 0.05f)
        {
            Run(0.05f);
            values.Add(read());
        }
        return values;
    }
}
