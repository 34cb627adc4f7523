/*
 * The game's two scenes, built in code as the engine would load them from scene files: every
 * object, script and inspector value that the game's code reads. Art is blank placeholders: empty
 * meshes, untextured materials, silent clips and empty sprites. Objects kept as prefabs are assets
 * outside the scene, as in the engine.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Each scene is registered as a builder callback under its build index. Builders create scene
/// objects directly and pass asset-like objects through Engine.Prefab, so those objects are not
/// left as scene objects.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Program calls this before Engine.LoadScene(0), so both indexes are known when the splash
        // scene loads.
        Engine.AddScene(0, BuildLoadingScene);
        Engine.AddScene(1, BuildGameScene);
    }

    // ================ BUILDING BLOCKS ================

    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        // The components are added when the object is constructed.
        GameObject go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform comes from the constructor, and the remaining types are added after it in
        // the order given.
        GameObject go = Obj(name, parent, typeof(RectTransform));
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    static Text Label(string name, Transform parent) { return Ui(name, parent, typeof(Text)).GetComponent<Text>(); }

    /// <summary>
    /// Returns the GameObject, not the Button, so callers that need the component call GetComponent
    /// themselves.
    /// </summary>
    static GameObject Button(string name, Transform parent) { return Ui(name, parent, typeof(Button), typeof(RawImage)); }

    static GameObject BlinkButton(string name, Transform parent)
    {
        // Unlike Button, it carries no RawImage. Blinking is switched off at start, with white and
        // yellow set as its two colours.
        GameObject go = Ui(name, parent, typeof(Button), typeof(BlinkingButton));
        BlinkingButton blink = go.GetComponent<BlinkingButton>();
        blink.blinkOnStart = false;
        blink.blinkColor1 = Color.white;
        blink.blinkColor2 = Color.yellow;
        return go;
    }

    static GameObject Mesh(string name, Transform parent, Material material = null)
    {
        GameObject go = Obj(name, parent, typeof(MeshRenderer));
        // With no material given, each mesh gets its own fresh, untextured Standard material named
        // after the object. A material that is passed in is shared as is.
        go.GetComponent<MeshRenderer>().sharedMaterial = material ?? new Material(Shader.Find("Standard")) { name = name };
        return go;
    }

    static T Trigger<T>(GameObject go) where T : Collider
    {
        // Returns the collider so callers can set its size or radius in one expression.
        T collider = go.AddComponent<T>();
        collider.isTrigger = true;
        return collider;
    }

    static GameObject Particles(string name, float duration, bool loop, bool autoDestruct)
    {
        GameObject go = Obj(name, null, typeof(ParticleSystem));
        // MainModule is a struct whose setters write through to the particle system, so assigning
        // fields on this local copy still changes the system.
        ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.duration = duration;
        main.loop = loop;
        // Every caller that asks for auto-destruct also passes loop false (explosion, hit, slash,
        // firecracker, pickup). The looping effects (star field, snow, rain, machine gun, powerup)
        // keep themselves.
        if (autoDestruct)
            go.AddComponent<AutoDestructShuriken>();
        // Built with no parent and returned as a prefab, so the effect exists only as an asset.
        return Engine.Prefab(go);
    }

    /// <summary>
    /// Clips carry only a name and a length, 0.5 seconds unless stated.
    /// </summary>
    static AudioClip Clip(string name, float length = 0.5f) { return new AudioClip { name = name, length = length }; }

    // ================ SCENE 0: SPLASH ================

    static void BuildLoadingScene()
    {
        GameObject camera = Obj("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        GameObject loading = Obj("Loading", null, typeof(LoadingScene), typeof(SceneLoader));
        // The logo is a UI child of the same object that holds LoadingScene and SceneLoader.
        loading.GetComponent<LoadingScene>().logo = Ui("Logo", loading.transform).transform;
    }

    // ================ SCENE 1: THE GAME ================

    static void BuildGameScene()
    {
        // Cameras
        GameObject mainCamera = Obj("Main Camera", null, typeof(Camera), typeof(FollowTarget), typeof(CameraShake), typeof(Grayscale));
        mainCamera.tag = "MainCamera";
        // A 90-degree turn about X points the camera's forward straight down the world Y axis, so
        // it looks down on the play area.
        mainCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        mainCamera.GetComponent<Camera>().fieldOfView = 100f;
        // The grayscale image effect is present but off at start.
        mainCamera.GetComponent<Grayscale>().enabled = false;

        GameObject bkgCamera = Obj("BackgroundCamera", null, typeof(Camera), typeof(BackgroundController));
        // A culling mask of 0 draws no layers from this camera. Its BackgroundController receives
        // a looping star-field prefab.
        bkgCamera.GetComponent<Camera>().cullingMask = 0;
        bkgCamera.GetComponent<BackgroundController>().starFieldParticlePrefab = Particles("StarField", 5f, true, false);

        Obj("EventManager", null, typeof(EventManager));
        BuildSoundManager();

        WeatherManager weather = Obj("WeatherManager", null, typeof(WeatherManager)).GetComponent<WeatherManager>();
        weather.snowParticlePrefab = Particles("Snow", 5f, true, false);
        weather.rainParticlePrefab = Particles("Rain", 5f, true, false);

        Obj("GCManager", null, typeof(GCManager));

        // The UI is built before the GameManager because BuildGameManager reads
        // ui.hitParticlePrefab for bullets and the wood box.
        UIManager ui = BuildUI(mainCamera, bkgCamera);

        GameObject boundary = Obj("Boundary", null, typeof(FollowTarget));
        boundary.tag = "Boundary";
        boundary.GetComponent<FollowTarget>().offset = Vector3.zero;
        // The boundary follows a target with zero offset and carries a trigger sphere of radius 20
        // centred on it.
        Trigger<SphereCollider>(boundary).radius = 20f;

        // An empty container that the GameManager receives as mapContainer.
        GameObject map = Obj("Map", null);

        BuildGameManager(boundary, map.transform, ui);
    }

    static void BuildSoundManager()
    {
        GameObject go = Obj("SoundManager", null, typeof(SoundManager));
        SoundManager sound = go.GetComponent<SoundManager>();
        // Effects and music get separate AudioSource children, so the two can be set
        // independently.
        sound.efxSource = Obj("EfxSource", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        sound.musicSource = Obj("MusicSource", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        // Only the intro music gets a long length, 60 seconds. Every other clip keeps the 0.5
        // second default.
        sound.introMusic = Clip("IntroMusic", 60f);
        sound.pickupCoinSound = Clip("PickupCoin");
        sound.powerUpSound = Clip("PowerUp");
        sound.explosionSound = Clip("Explosion");
        sound.engineStartSound = Clip("EngineStart");
        sound.machineGunSound = Clip("MachineGun");
        sound.machineGunLoopSound = Clip("MachineGunLoop");
        sound.missileLaunchSound = Clip("MissileLaunch");
        sound.bulletHitSound = Clip("BulletHit");
        sound.uhohSound = Clip("UhOh");
        sound.countSound = Clip("Count");
        sound.buttonClickSound = Clip("ButtonClick");
        sound.buttonMoveSound = Clip("ButtonMove");
        sound.unlockSound = Clip("Unlock");
        sound.jumpSound = Clip("Jump");
        sound.shakeSound = Clip("Shake");
        sound.popSound = Clip("Pop");
        sound.punchSound = Clip("Punch");
        sound.fireworksSound = Clip("Fireworks");
        sound.tickSound = Clip("Tick");
        sound.tockSound = Clip("Tock");
        sound.pickupPowerupBombSound = Clip("PickupPowerupBomb");
        sound.crashWoodSound = Clip("CrashWood");
        sound.highscoreApplauseSound = Clip("HighscoreApplause");
    }

    // ================ UI ================

    static UIManager BuildUI(GameObject mainCamera, GameObject bkgCamera)
    {
        GameObject canvas = Ui("Canvas", null);
        GameObject weatherCanvas = Ui("WeatherCanvas", null);

        GameObject go = Obj("UIManager", null, typeof(UIManager));
        UIManager ui = go.GetComponent<UIManager>();
        // Starts empty, so Host.State shows "panels=" until a panel name is added.
        ui.panelNamesStack = new List<string>();
        ui.bkgCamera = bkgCamera;
        ui.uiCanvas = canvas;
        ui.weatherCanvas = weatherCanvas;

        ui.highScoreStat = Ui("HighScoreStat", canvas.transform);
        ui.bestScoreText = Label("BestScoreText", ui.highScoreStat.transform);
        ui.scoreStat = Ui("ScoreStat", canvas.transform);
        ui.scoreText = Label("ScoreText", ui.scoreStat.transform);
        ui.levelStat = Ui("LevelStat", canvas.transform);
        ui.coinStat = Ui("CoinStat", canvas.transform);
        ui.numCoinsText = Label("NumCoinsText", ui.coinStat.transform);
        ui.pauseButton = Button("PauseButton", canvas.transform).GetComponent<Button>();
        ui.resumeCountText = Label("ResumeCountText", canvas.transform);
        // The resume countdown label exists from the start but is hidden.
        ui.resumeCountText.gameObject.SetActive(false);
        // Stored as a GameObject holding a Text, unlike Label, which returns the Text component
        // itself.
        ui.mazeNumberText = Ui("MazeNumberText", canvas.transform, typeof(Text));
        ui.shopImage = Button("ShopImage", canvas.transform);

        // Only the machine-gun effect loops. The firecracker, hit and slash effects are one-shot
        // and destroy themselves.
        ui.machineGunParticlePrefab = Particles("MachineGunParticle", 0.2f, true, false);
        ui.fireCrackerParticlePrefab = Particles("FireCrackerParticle", 1.5f, false, true);
        ui.hitParticlePrefab = Particles("HitParticle", 0.5f, false, true);
        ui.slashParticlePrefab = Particles("SlashParticle", 0.5f, false, true);
        ui.coinImagePrefab = Engine.Prefab(Ui("CoinImage", null, typeof(Image)));
        ui.planeImagePrefab = Engine.Prefab(Ui("PlaneImage", null, typeof(Image)));

        // Parented to the main camera and placed 3 units along its local forward axis, so the
        // curtain moves with the camera.
        ui.cloudsCurtain = BuildCloudsCurtain(mainCamera.transform);

        // Each panel below is built with no parent and returned as a prefab, so none of them is in
        // the scene until something creates one from its prefab.
        ui.tutorialPanel = TutorialPanel();
        ui.gameOver1Panel = GameOver1Panel();
        ui.gameOver2Panel = GameOver2Panel();
        // The pause panel and the two thank-you panels carry only their controller and have no
        // children.
        ui.pausePanel = Panel("PausePanel", typeof(PausePanelController));
        ui.optionsPanel = OptionsPanel();
        ui.creditsPanel = CreditsPanel();
        ui.pickCharacterPanel = PickCharacterPanel();
        ui.freeGiftPanel = FreeGiftPanel();
        ui.dailyRewardPanel = DailyRewardPanel();
        ui.unlockCharacterPanel = UnlockCharacterPanel();
        ui.winPrizePanel = WinPrizePanel();
        ui.shopPanel = ShopPanel();
        ui.thankYouPurchasingRemoveAdsPanel = Panel("ThankYouPurchasingRemoveAdsPanel", typeof(ThankYouPurchasingRemoveAdsPanelController));
        ui.thankYouPurchasingCoinsPanel = Panel("ThankYouPurchasingCoinsPanel", typeof(ThankYouPurchasingCoinsPanelController));
        ui.loadingPanel = LoadingPanel();
        ui.ratePanel = RatePanel();
        ui.remindersPermissionPanel = RemindersPermissionPanel();
        return ui;
    }

    static CloudsCurtain BuildCloudsCurtain(Transform mainCamera)
    {
        GameObject go = Obj("CloudsCurtain", mainCamera, typeof(CloudsCurtain));
        go.transform.localPosition = new Vector3(0f, 0f, 3f);
        CloudsCurtain curtain = go.GetComponent<CloudsCurtain>();
        curtain.cloudMat = new Material(Shader.Find("Standard")) { name = "CloudMaterial" };
        curtain.levelRibbon = Mesh("LevelRibbon", go.transform);
        curtain.levelText = Obj("LevelText", curtain.levelRibbon.transform, typeof(TextMesh));
        curtain.highScore = Obj("HighScore", curtain.levelRibbon.transform, typeof(TextMesh));
        return curtain;
    }

    // Panels are prefabs named as UIManager closes them.
    static GameObject Panel(string name, params Type[] components)
    {
        // Extra components are added after RectTransform, and the result is returned as a prefab.
        GameObject go = Ui(name, null, components);
        return Engine.Prefab(go);
    }

    static GameObject TutorialPanel()
    {
        GameObject go = Ui("TutorialPanel", null, typeof(TutorialPanelController));
        TutorialPanelController c = go.GetComponent<TutorialPanelController>();
        // Named, empty sprites stand in for the hand images the controller switches between.
        c.handImage = new Sprite { name = "Hand" };
        c.handTapImage = new Sprite { name = "HandTap" };
        c.leftHand = Ui("LeftHand", go.transform, typeof(Image));
        c.rightHand = Ui("RightHand", go.transform, typeof(Image));
        c.logo = Ui("Logo", go.transform);
        c.leftButtonsGroup = Ui("LeftButtonsGroup", go.transform);
        c.rightButtonsGroup = Ui("RightButtonsGroup", go.transform);
        // The rate button sits under the right group and the plane picker under the left, each a
        // blinking button.
        c.rateButton = BlinkButton("RateButton", c.rightButtonsGroup.transform);
        c.planePickerButton = BlinkButton("PlanePickerButton", c.leftButtonsGroup.transform);
        return Engine.Prefab(go);
    }

    static GameObject GameOver1Panel()
    {
        GameObject go = Ui("GameOver1Panel", null, typeof(GameOver1PanelController));
        GameOver1PanelController c = go.GetComponent<GameOver1PanelController>();
        c.countDownText = Label("CountDownText", go.transform);
        c.useCoinsButton = Button("UseCoinsButton", go.transform);
        // The text sits under the button it labels, so it moves and hides with the button.
        c.useCoinsButtonText = Label("UseCoinsButtonText", c.useCoinsButton.transform);
        c.watchAdButton = BlinkButton("WatchAdButton", go.transform);
        return Engine.Prefab(go);
    }

    static GameObject GameOver2Panel()
    {
        GameObject go = Ui("GameOver2Panel", null, typeof(GameOver2PanelController));
        GameOver2PanelController c = go.GetComponent<GameOver2PanelController>();
        Transform t = go.transform;
        c.scoreText = Label("ScoreText", t);
        c.bestScoreText = Label("BestScoreText", t);
        c.dailyRewardButton = BlinkButton("DailyRewardButton", t);
        // Stored as a GameObject with a Text, not as the Text itself.
        c.dailyRewardTimeLeftLabel = Ui("DailyRewardTimeLeftLabel", t, typeof(Text));
        c.winPrizeButton = BlinkButton("WinPrizeButton", t);
        c.watchAdButton = BlinkButton("WatchAdButton", t);
        c.rateButton = BlinkButton("RateButton", t);
        c.freeGiftButton = BlinkButton("FreeGiftButton", t);
        c.freeGiftTimeLeftLabel = Ui("FreeGiftTimeLeftLabel", t);
        // Not stored in any field, so it exists only as a child of the time-left label object.
        Label("FreeGiftTimeLeftText", c.freeGiftTimeLeftLabel.transform);
        c.optionsButton = Button("OptionsButton", t);
        c.polaroid = Ui("Polaroid", t);
        c.polaroidImage = Ui("PolaroidImage", c.polaroid.transform, typeof(RawImage)).GetComponent<RawImage>();
        // Stored as a Transform. The share, replay, leaderboard and star-rate buttons below are
        // all its children.
        c.bottomButtonsGroup = Ui("BottomButtonsGroup", t).transform;
        c.shareButton = Button("ShareButton", c.bottomButtonsGroup);
        c.replayButton = Button("ReplayButton", c.bottomButtonsGroup);
        c.leaderboardButton = Button("LeaderboardButton", c.bottomButtonsGroup);
        c.starRateButton = Button("StarRateButton", c.bottomButtonsGroup);
        return Engine.Prefab(go);
    }

    static GameObject OptionsPanel()
    {
        GameObject go = Ui("OptionsPanel", null, typeof(OptionsPanelController));
        OptionsPanelController c = go.GetComponent<OptionsPanelController>();
        // The toggles are stored as components, unlike most panel buttons, which are stored as
        // GameObjects.
        c.musicToggle = Ui("MusicToggle", go.transform, typeof(Toggle)).GetComponent<Toggle>();
        c.remindersToggle = Ui("RemindersToggle", go.transform, typeof(Toggle)).GetComponent<Toggle>();
        c.rateButton = Button("RateButton", go.transform).GetComponent<Button>();
        c.restorePurchasesButton = Button("RestorePurchasesButton", go.transform).GetComponent<Button>();
        return Engine.Prefab(go);
    }

    static GameObject CreditsPanel()
    {
        GameObject go = Ui("CreditsPanel", null, typeof(CreditsPanelController));
        go.GetComponent<CreditsPanelController>().versionText = Label("VersionText", go.transform);
        return Engine.Prefab(go);
    }

    static GameObject PickCharacterPanel()
    {
        GameObject go = Ui("PickCharacterPanel", null, typeof(PickCharacterPanelController));
        PickCharacterPanelController c = go.GetComponent<PickCharacterPanelController>();
        c.charactersScrollSnap = Ui("CharactersScrollSnap", go.transform, typeof(HorizontalScrollSnap));
        c.scrollSnapContent = Ui("Content", c.charactersScrollSnap.transform).transform;
        HorizontalScrollSnap pager = c.charactersScrollSnap.GetComponent<HorizontalScrollSnap>();
        // Wires the pager's page-change and change-end events to the controller's OnItemChanged
        // and OnItemChangedEnd methods by method name, rather than through a code delegate.
        pager.OnSelectionPageChangedEvent.AddPersistentListener(c, "OnItemChanged");
        pager.OnSelectionChangeEndEvent.AddPersistentListener(c, "OnItemChangedEnd");
        c.shareButton = Button("ShareButton", go.transform);
        c.winPrizeButton = BlinkButton("WinPrizeButton", go.transform);

        // The list item is built without a parent and kept only as a prefab on the controller, so
        // the panel itself starts with an empty Content.
        GameObject item = Ui("CharacterListItem", null, typeof(CharacterListItem));
        CharacterListItem cli = item.GetComponent<CharacterListItem>();
        cli.nameText = Label("NameText", item.transform);
        cli.selectButton = Button("SelectButton", item.transform).GetComponent<Button>();
        cli.buyButton = Button("BuyButton", item.transform).GetComponent<Button>();
        cli.priceText = Label("PriceText", cli.buyButton.transform);
        cli.modelContainer = Ui("ModelContainer", item.transform).transform;
        cli.normalShader = Shader.Find("Standard");
        // Two shaders are looked up by name, one for normal drawing and one for grayscale.
        cli.grayscaleShader = Shader.Find("Grayscale");
        c.characterListItemPrefab = Engine.Prefab(item);
        return Engine.Prefab(go);
    }

    static GameObject FreeGiftPanel()
    {
        GameObject go = Ui("FreeGiftPanel", null, typeof(FreeGiftPanelController));
        FreeGiftPanelController c = go.GetComponent<FreeGiftPanelController>();
        c.numCoinsRewardedContainer = Ui("NumCoinsRewarded", go.transform);
        // The text is not stored in a field. It exists only under the container the controller
        // holds.
        Label("NumCoinsRewardedText", c.numCoinsRewardedContainer.transform);
        c.openGiftButton = Button("OpenGiftButton", go.transform);
        c.continueButton = Button("ContinueButton", go.transform);
        c.timeLeftText = Ui("TimeLeftText", go.transform, typeof(Text));
        return Engine.Prefab(go);
    }

    static GameObject DailyRewardPanel()
    {
        GameObject go = Ui("DailyRewardPanel", null, typeof(DailyRewardPanelController));
        DailyRewardPanelController c = go.GetComponent<DailyRewardPanelController>();
        c.closeButton = Button("CloseButton", go.transform);
        c.collectButton = Button("CollectButton", go.transform);
        c.continueButton = Button("ContinueButton", go.transform);
        // Three rows, Row0 to Row2, each with a RawImage and CanvasGroup and the same three
        // children in a fixed order: RewardValueText, CoinImage and DaysInARowText.
        c.rows = new GameObject[3];
        for (int i = 0; i < c.rows.Length; i++)
        {
            GameObject row = Ui("Row" + i, go.transform, typeof(RawImage), typeof(CanvasGroup));
            Label("RewardValueText", row.transform);
            Ui("CoinImage", row.transform, typeof(Image));
            Label("DaysInARowText", row.transform);
            c.rows[i] = row;
        }
        return Engine.Prefab(go);
    }

    static GameObject UnlockCharacterPanel()
    {
        GameObject go = Ui("UnlockCharacterPanel", null, typeof(UnlockCharacterPanelController));
        UnlockCharacterPanelController c = go.GetComponent<UnlockCharacterPanelController>();
        c.characterName = Label("CharacterName", go.transform);
        c.characterContainer = Ui("CharacterContainer", go.transform);
        c.newText = Ui("NewText", go.transform, typeof(Text));
        c.closeButton = Button("CloseButton", go.transform);
        c.shareButton = Button("ShareButton", go.transform);
        c.selectButton = Button("SelectButton", go.transform);
        return Engine.Prefab(go);
    }

    static GameObject WinPrizePanel()
    {
        GameObject go = Ui("WinPrizePanel", null, typeof(WinPrizePanelController));
        WinPrizePanelController c = go.GetComponent<WinPrizePanelController>();
        c.closeButton = Button("CloseButton", go.transform);
        c.openPrizeButton = Button("OpenPrizeButton", go.transform);
        c.numCoinsToWinPrizeText = Label("NumCoinsToWinPrizeText", go.transform);
        // This BoxCollider is added directly, not through Trigger, so it is not a trigger. The
        // Pokeball's model is a mesh child.
        c.pokeball = Ui("Pokeball", go.transform, typeof(Pokeball), typeof(BoxCollider));
        c.pokeball.GetComponent<Pokeball>().pokeballModel = Mesh("PokeballModel", c.pokeball.transform).transform;
        return Engine.Prefab(go);
    }

    static GameObject ShopPanel()
    {
        GameObject go = Ui("ShopPanel", null, typeof(ShopPanelController));
        ShopPanelController c = go.GetComponent<ShopPanelController>();
        c.removeAdsPriceText = Label("RemoveAdsPriceText", go.transform);
        c.coinsPriceText = Label("CoinsPriceText", go.transform);
        c.watchAdButton = Button("WatchAdButton", go.transform).GetComponent<Button>();
        return Engine.Prefab(go);
    }

    static GameObject LoadingPanel()
    {
        // The CanvasGroup sits beside LoadingPanel on the same object.
        GameObject go = Ui("LoadingPanel", null, typeof(LoadingPanel), typeof(CanvasGroup));
        go.GetComponent<LoadingPanel>().logo = Ui("Logo", go.transform).transform;
        return Engine.Prefab(go);
    }

    static GameObject RatePanel()
    {
        GameObject go = Ui("RatePanel", null, typeof(RatePanelController));
        RatePanelController c = go.GetComponent<RatePanelController>();
        c.bkgPanel = Ui("BkgPanel", go.transform).transform;
        // The rate panel is set to reward 50 coins. Its OK label sits under the background panel.
        c.numRewardedCoins = 50;
        c.okButtonText = Label("OkButtonText", c.bkgPanel);
        return Engine.Prefab(go);
    }

    static GameObject RemindersPermissionPanel()
    {
        GameObject go = Ui("RemindersPermissionPanel", null, typeof(RemindersPermissionPanelController));
        go.GetComponent<RemindersPermissionPanelController>().bkgPanel = Ui("BkgPanel", go.transform).transform;
        return Engine.Prefab(go);
    }

    // ================ GAME MANAGER AND THE WORLD ================

    static void BuildGameManager(GameObject boundary, Transform map, UIManager ui)
    {
        // All these managers share one object, so each GetComponent on go below finds its own
        // component.
        GameObject go = Obj("GameManager", null, typeof(GameManager), typeof(ThemeManager), typeof(FreeGiftMapManager),
            typeof(Purchaser), typeof(DailyRewardManager), typeof(GiftManager), typeof(TakeScreenshot), typeof(NativeShare), typeof(PoolManager));

        // One explosion prefab is shared by players, enemies, missiles and the wood box.
        GameObject explosion = Particles("Explosion", 1f, false, true);
        GameObject healthBar = HealthBarPrefab();
        GameObject coin = CoinPrefab();
        // PoolableObject sits with TextMesh on the pooled floating score text.
        GameObject scoreText = Engine.Prefab(Obj("ScoreText", null, typeof(TextMesh), typeof(PoolableObject)));
        // Player bullets do 10 damage at speed 12, and enemy bullets do 5 at speed 6. Both use the
        // UI's hit particle. The guns built later are given the same pairs.
        GameObject playerBullet = BulletPrefab("PlayerBullet", true, 10, 12f, ui.hitParticlePrefab);
        GameObject enemyBullet = BulletPrefab("EnemyBullet", false, 5, 6f, ui.hitParticlePrefab);
        GameObject playerMissile = MissilePrefab("PlayerMissile", true, explosion);
        GameObject enemyMissile = MissilePrefab("EnemyMissile", false, explosion);

        GameManager gm = go.GetComponent<GameManager>();
        gm.boundary = boundary;
        gm.mapContainer = map;
        // One fly-zone prefab is shared by every player prefab.
        GameObject flyZone = FlyZonePrefab();
        // Five player prefabs. Random, Classic and Jet start unlocked, Balloon starts locked, and
        // Apache is the only in-app purchase, with its id taken from Purchaser's constant.
        gm.playerPrefabs = new[]
        {
            PlayerPrefab("random", "Random", true, false, flyZone, explosion, playerBullet, playerMissile),
            PlayerPrefab("classic", "Classic", true, false, flyZone, explosion, playerBullet, playerMissile),
            PlayerPrefab("jet", "Jet", true, false, flyZone, explosion, playerBullet, playerMissile),
            PlayerPrefab("balloon", "Balloon", false, false, flyZone, explosion, playerBullet, playerMissile),
            PlayerPrefab(Purchaser.kProductIDApacheWS, "Apache", false, true, flyZone, explosion, playerBullet, playerMissile),
        };

        PoolManager pools = go.GetComponent<PoolManager>();
        pools.coinPrefab = coin;
        pools.scoreTextPrefab = scoreText;
        pools.playerBulletPrefab = playerBullet;
        pools.playerMissilePrefab = playerMissile;
        pools.enemyBulletPrefab = enemyBullet;
        pools.enemyMissilePrefab = enemyMissile;
        // The arguments are spawn chance, minimum level, health and whether the enemy gets
        // missiles. Biplane is 50/0/20 with no missiles, Apache 30/1/30 with missiles, JetFighter
        // 20/2/40 with missiles, and Mallard 40/0/10 with no missiles.
        pools.enemyBiplanePrefab = EnemyPrefab("EnemyBiplane", 50, 0, 20, false, explosion, healthBar, coin, scoreText, enemyBullet, enemyMissile);
        pools.enemyApachePrefab = EnemyPrefab("EnemyApache", 30, 1, 30, true, explosion, healthBar, coin, scoreText, enemyBullet, enemyMissile);
        pools.enemyJetFighterPrefab = EnemyPrefab("EnemyJetFighter", 20, 2, 40, true, explosion, healthBar, coin, scoreText, enemyBullet, enemyMissile);
        pools.mallardPrefab = EnemyPrefab("Mallard", 40, 0, 10, false, explosion, healthBar, coin, scoreText, enemyBullet, enemyMissile);
        // The same prefab objects the pools hold, in the order biplane, Apache, jet fighter,
        // mallard.
        gm.enemyPrefabs = new[] { pools.enemyBiplanePrefab, pools.enemyApachePrefab, pools.enemyJetFighterPrefab, pools.mallardPrefab };
        gm.woodBoxPrefab = WoodBoxPrefab(explosion, healthBar, ui.hitParticlePrefab);

        ThemeManager themes = go.GetComponent<ThemeManager>();
        themes.seaGroundMaterial = new Material(Shader.Find("Standard")) { name = "SeaGround" };
        // The dolphin is the only ground object built to jump. The boat and the other themes'
        // objects are plain meshes.
        themes.seaObjectPrefabs = new[] { GroundObject("Boat", false), GroundObject("Dolphin", true) };
        themes.grassGroundMaterial = new Material(Shader.Find("Standard")) { name = "GrassGround" };
        themes.grassObjectsPrefabs = new[] { GroundObject("Tree", false), GroundObject("House", false) };
        themes.dirtGroundMaterial = new Material(Shader.Find("Standard")) { name = "DirtGround" };
        themes.dirtObjectsPrefabs = new[] { GroundObject("Rock", false) };
        themes.quantumGroundMaterial = new Material(Shader.Find("Standard")) { name = "QuantumGround" };
        themes.quantumObjectsPrefabs = new[] { GroundObject("Crystal", false) };
        GameObject cloud = Obj("Cloud", null, typeof(Cloud));
        // The cloud gets its own material instance, separate from the curtain's, even though both
        // are named CloudMaterial.
        cloud.GetComponent<Cloud>().cloudMat = new Material(Shader.Find("Standard")) { name = "CloudMaterial" };
        themes.cloudPrefab = Engine.Prefab(cloud);

        FreeGiftMapManager giftMap = go.GetComponent<FreeGiftMapManager>();
        giftMap.rewardPlane = HelicopterPrefab();
        giftMap.giftBox = GiftBoxPrefab();

        // Four daily rewards: 25, 50, 75 and 100.
        go.GetComponent<DailyRewardManager>().daysInARowRewards = new[] { 25, 50, 75, 100 };
        GiftManager gifts = go.GetComponent<GiftManager>();
        // Spans and values pair by index, so index 2 pairs span 30 with value 60. Both arrays have
        // five entries.
        gifts.freeGiftSpans = new[] { 0, 10, 30, 60, 120 };
        gifts.freeGiftValues = new[] { 100, 50, 60, 75, 100 };
    }

    static GameObject PlayerPrefab(string id, string name, bool unlocked, bool inAppPurchase, GameObject flyZone, GameObject explosion, GameObject bullet, GameObject missile)
    {
        GameObject go = Obj(name, null, typeof(Player), typeof(AudioSource));
        Player p = go.GetComponent<Player>();
        // Plane must run first because it creates the Model child and weaponsContainer. The
        // Find("Model") and weapon lines below would find nothing if they ran before it. Players
        // get health 100, speed 4, turn speed 3 and kamikaze damage 50.
        Plane(p, "Player", 100, 4f, 3f, 50, explosion);
        p.playerId = id;
        p.playerName = name;
        p.defaultUnlocked = unlocked;
        p.isInAppPurchase = inAppPurchase;
        p.flyZonePrefab = flyZone;
        p.engineAudioSource = go.GetComponent<AudioSource>();
        // The clip name comes from the display name, such as "JetEngine", and the clip is 2
        // seconds long.
        p.engineAudioClip = Clip(name + "Engine", 2f);
        // The propeller mesh sits under the Model child and spins through a Rotator with speed 4.
        Mesh("Propeller", go.transform.Find("Model")).AddComponent<Rotator>().speed = 4f;
        // The player gun fires every 0.15 with bullet speed 12 and damage 10. The launcher fires
        // every 1 with missile speed 8 and damage 20.
        Gun(p.weaponsContainer.transform, true, bullet, 0.15f, 12f, 10);
        Launcher(p.weaponsContainer.transform, true, missile, 1f, 8f, 20);
        return Engine.Prefab(go);
    }

    static GameObject EnemyPrefab(string name, int chance, int minLevel, int health, bool missiles, GameObject explosion, GameObject healthBar, GameObject coin, GameObject scoreText, GameObject bullet, GameObject missile)
    {
        GameObject go = Obj(name, null, typeof(Enemy));
        Enemy e = go.GetComponent<Enemy>();
        // Enemies take their health from the argument and share speed 2, turn speed 2 and kamikaze
        // damage 20. Unlike players, they get no AudioSource.
        Plane(e, "Enemy", health, 2f, 2f, 20, explosion);
        e.chanceToSpawn = chance;
        e.minLevelToSpawn = minLevel;
        e.healthBarPrefab = healthBar;
        e.coinPrefab = coin;
        e.scoreTextPrefab = scoreText;
        // Every enemy gets a gun firing every 1.5 at speed 6 for 5 damage. Only enemies flagged
        // for missiles also get a launcher, firing every 4 at speed 4 for 10 damage.
        Gun(e.weaponsContainer.transform, false, bullet, 1.5f, 6f, 5);
        if (missiles)
            Launcher(e.weaponsContainer.transform, false, missile, 4f, 4f, 10);
        return Engine.Prefab(go);
    }

    // What players and enemies share: tag, layer, collider, flight, explosion, model and weapons.
    static void Plane(Character c, string tag, int health, float speed, float turnSpeed, int kamikazeDamage, GameObject explosion)
    {
        GameObject go = c.gameObject;
        go.tag = tag;
        // Every plane is put on the "Characters" layer, looked up by name.
        go.layer = LayerMask.NameToLayer("Characters");
        // The trigger box is half as tall as it is wide or long, 1 by 0.5 by 1.
        Trigger<BoxCollider>(go).size = new Vector3(1f, 0.5f, 1f);
        c.initialHealth = health;
        c.initialMoveSpeed = speed;
        c.turnSpeed = turnSpeed;
        c.tiltAngle = 30f;
        c.kamikazeDamage = kamikazeDamage;
        c.explosionPrefab = explosion;
        // The clip name comes from the object name, for example "EnemyBiplaneExplosion".
        c.explosionSound = Clip(go.name + "Explosion");
        Mesh("Model", go.transform);
        // Model and Weapons are both direct children of the plane, so the weapons are siblings of
        // the model, not inside it.
        c.weaponsContainer = Obj("Weapons", go.transform);
    }

    static void Gun(Transform weapons, bool isPlayer, GameObject bullet, float fireRate, float speed, int damage)
    {
        MachineGun gun = Mesh("MachineGun", weapons).AddComponent<MachineGun>();
        gun.isPlayer = isPlayer;
        gun.bulletPrefab = bullet;
        gun.fireRate = fireRate;
        // Guns wait 0.1 before their first shot, while launchers wait 0.5.
        gun.firstDelay = 0.1f;
        gun.bulletSpeed = speed;
        gun.bulletDamage = damage;
    }

    static void Launcher(Transform weapons, bool isPlayer, GameObject missile, float fireRate, float speed, int damage)
    {
        MissileLauncher launcher = Mesh("MissileLauncher", weapons).AddComponent<MissileLauncher>();
        launcher.isPlayer = isPlayer;
        launcher.missilePrefab = missile;
        launcher.fireRate = fireRate;
        launcher.firstDelay = 0.5f;
        launcher.missileSpeed = speed;
        launcher.missileDamage = damage;
    }

    static GameObject BulletPrefab(string name, bool isPlayer, int damage, float speed, GameObject hitParticle)
    {
        GameObject go = Mesh(name, null);
        go.tag = "Bullet";
        Bullet b = go.AddComponent<Bullet>();
        // The trigger box is twice as long on z as it is wide, 0.2 by 0.2 by 0.4.
        Trigger<BoxCollider>(go).size = new Vector3(0.2f, 0.2f, 0.4f);
        b.isPlayer = isPlayer;
        b.damage = damage;
        b.speed = speed;
        b.hitParticlePrefab = hitParticle;
        // The bullet keeps a reference to its own renderer, the one Mesh created.
        b.bulletRenderer = go.GetComponent<MeshRenderer>();
        return Engine.Prefab(go);
    }

    static GameObject MissilePrefab(string name, bool isPlayer, GameObject explosion)
    {
        GameObject go = Mesh(name, null);
        go.tag = "Missile";
        Missile m = go.AddComponent<Missile>();
        // The missile prefab carries no damage or speed. Those are set on the launcher that holds
        // it.
        Trigger<BoxCollider>(go).size = new Vector3(0.3f, 0.3f, 0.6f);
        m.isPlayer = isPlayer;
        m.missileRenderer = go.GetComponent<MeshRenderer>();
        m.turnSpeed = 3f;
        m.explosionPrefab = explosion;
        return Engine.Prefab(go);
    }

    static GameObject CoinPrefab()
    {
        GameObject go = Obj("Coin", null, typeof(Coin));
        go.tag = "Coin";
        Trigger<BoxCollider>(go).size = new Vector3(0.6f, 0.6f, 0.6f);
        // The Rotator sits on the model child, not the coin root, and the Coin script holds a
        // reference to it.
        go.GetComponent<Coin>().rotator = Mesh("Model", go.transform).AddComponent<Rotator>();
        return Engine.Prefab(go);
    }

    static GameObject HealthBarPrefab()
    {
        GameObject bar = Mesh("Bar", null);
        // Each bar segment is 0.2 by 0.05 by 0.05 and becomes its own prefab. HealthBar keeps it
        // with a spacing of 0.05.
        bar.transform.localScale = new Vector3(0.2f, 0.05f, 0.05f);
        GameObject go = Obj("HealthBar", null, typeof(HealthBar));
        go.GetComponent<HealthBar>().barPrefab = Engine.Prefab(bar);
        go.GetComponent<HealthBar>().barSpacing = 0.05f;
        return Engine.Prefab(go);
    }

    static GameObject WoodBoxPrefab(GameObject explosion, GameObject healthBar, GameObject hitParticle)
    {
        GameObject go = Obj("WoodBox", null, typeof(PowerupBox));
        go.tag = "PowerupBox";
        // This trigger box keeps the default size Unity gives a BoxCollider, unlike the sized
        // colliders elsewhere.
        Trigger<BoxCollider>(go);
        PowerupBox box = go.GetComponent<PowerupBox>();
        box.initialHealth = 20;
        box.healthBarPrefab = healthBar;
        box.explosionPrefab = explosion;
        box.boxModel = Mesh("BoxModel", go.transform);
        box.boxModel.AddComponent<Rotator>();
        Blink blink = box.boxModel.AddComponent<Blink>();
        blink.renderer2 = box.boxModel.GetComponent<MeshRenderer>();
        blink.color1 = Color.white;
        // The box model blinks between white and a light red on its own renderer.
        blink.color2 = new Color(1f, 0.3f, 0.3f);

        GameObject shield = Mesh("Shield", null);
        shield.tag = "Shield";
        // The shield is a trigger sphere of radius 1.5. BlinkAndDestroy works on the shield's own
        // renderer.
        Trigger<SphereCollider>(shield).radius = 1.5f;
        shield.AddComponent<BlinkAndDestroy>().meshRenderer = shield.GetComponent<MeshRenderer>();
        // The magnet has no collider. It carries a CoinMagnet and DestroyByTime.
        GameObject magnet = Obj("CoinMagnet", null, typeof(CoinMagnet), typeof(DestroyByTime));
        magnet.tag = "CoinMagnet";

        GameObject powerupParticle = Particles("PowerupParticle", 1f, true, false);
        // All four powerups share one looping particle prefab.
        box.powerupPrefabs = new[]
        {
            Powerup("PowerupBomb", typeof(PowerupBomb), powerupParticle),
            Powerup("PowerupFreeze", typeof(PowerupFreeze), powerupParticle),
            Powerup("PowerupMagnet", typeof(PowerupMagnet), powerupParticle),
            Powerup("PowerupShield", typeof(PowerupShield), powerupParticle),
        };
        // Indexes 2 and 3 depend on the array order above. Reordering the array would point these
        // lines at a powerup without the component.
        box.powerupPrefabs[2].GetComponent<PowerupMagnet>().magnetPrefab = Engine.Prefab(magnet);
        box.powerupPrefabs[3].GetComponent<PowerupShield>().shieldPrefab = Engine.Prefab(shield);
        return Engine.Prefab(go);
    }

    static GameObject Powerup(string name, Type type, GameObject particle)
    {
        GameObject go = Mesh(name, null);
        go.tag = "PowerupItem";
        go.AddComponent(type);
        Trigger<BoxCollider>(go).size = new Vector3(0.8f, 0.8f, 0.8f);
        ((Powerup)go.GetComponent(type)).powerupParticlePrefab = particle;
        return Engine.Prefab(go);
    }

    static GameObject FlyZonePrefab()
    {
        GameObject go = Obj("FlyZone", null, typeof(FlyZone));
        // The fly zone is a 40-unit trigger cube around its centre.
        Trigger<BoxCollider>(go).size = new Vector3(40f, 40f, 40f);
        FlyZone zone = go.GetComponent<FlyZone>();
        zone.groundObjectsContainer = Obj("GroundObjects", go.transform).transform;
        GameObject ground = Mesh("Ground", go.transform);
        // The ground sits 20 below the centre, the cube's bottom face. Its collider of 10 by 10,
        // scaled by 4, covers 40 by 40, the zone's full footprint.
        ground.transform.localPosition = new Vector3(0f, -20f, 0f);
        ground.transform.localScale = new Vector3(4f, 1f, 4f);
        ground.AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f);
        zone.groundRenderer = ground.GetComponent<MeshRenderer>();
        return Engine.Prefab(go);
    }

    static GameObject GroundObject(string name, bool jumps)
    {
        GameObject go = Mesh(name, null);
        // Every ground object is put on the "Environment" layer, looked up by name.
        go.layer = LayerMask.NameToLayer("Environment");
        if (jumps)
        {
            go.AddComponent<Jumper>();
            // Only jumping objects get a collider, and it is a plain one, not a trigger.
            go.AddComponent<BoxCollider>();
        }
        return Engine.Prefab(go);
    }

    static GameObject HelicopterPrefab()
    {
        GameObject go = Obj("RewardHelicopter", null, typeof(GiftHelicopter), typeof(AudioSource));
        GiftHelicopter heli = go.GetComponent<GiftHelicopter>();
        heli.blades = Mesh("Blades", go.transform).transform;
        heli.pickupParticlePrefab = Particles("PickupParticle", 1f, false, true);
        go.GetComponent<AudioSource>().clip = Clip("Helicopter", 3f);
        // The helicopter's 3-second clip is set to loop.
        go.GetComponent<AudioSource>().loop = true;
        return Engine.Prefab(go);
    }

    static GameObject GiftBoxPrefab()
    {
        // The Rigidbody and non-trigger BoxCollider let the gift box take part in physics, unlike
        // the trigger-only pickups.
        GameObject go = Obj("GiftBox", null, typeof(GiftBox), typeof(Rigidbody), typeof(BoxCollider));
        GiftBox box = go.GetComponent<GiftBox>();
        box.giftBoxModel = Mesh("GiftBoxModel", go.transform);
        // The box has two materials, named red and blue.
        box.boxMaterials = new[]
        {
            new Material(Shader.Find("Standard")) { name = "RedBox" },
            new Material(Shader.Find("Standard")) { name = "BlueBox" },
        };
        return Engine.Prefab(go);
    }
}
