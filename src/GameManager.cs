#pragma warning disable 0618

using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Prime31;
using DG.Tweening;
using GoogleMobileAds.Api;

using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public class GameManager : Singleton<GameManager>
{
    public float overFloatingThreshold = 100f;
    public float touchInputSensitivity = 6f;

    public static float touchLongPressTime = 0.1f;
    public int numInitialEnemies = 10;

    public GameObject[] playerPrefabs;
    public GameObject[] enemyPrefabs;
    public GameObject woodBoxPrefab;

    public GameObject boundary;
    public Transform mapContainer;

    [HideInInspector]
    public float touchInputValue;
    private float touchStartTime;

    [HideInInspector]
    public int allTimeReplayCount;
    [HideInInspector]
    public int sessionReplayCount;

    [HideInInspector]
    public int score;
    [HideInInspector]
    public int bestScore;
    [HideInInspector]
    public int numCoins;

    [HideInInspector]
    public GameObject player;
    [HideInInspector]
    public bool isGameOver;
    [HideInInspector]
    public bool isPaused;
    [HideInInspector]
    public bool isStarted;
    [HideInInspector]
    public bool isRevived;
    [HideInInspector]
    public bool shouldAskForRating;

    [HideInInspector]
    public List<GameObject> spawnedEnemies = new List<GameObject>();
    [HideInInspector]
    public List<int> enemySpawningChances = new List<int>();
    [HideInInspector]
    public ThemeManager themeManager;
    [HideInInspector]
    public FreeGiftMapManager freeGiftMapManager;

    [HideInInspector]
    public bool isFirstGameOver = true;
    [HideInInspector]
    private BannerView admobBannerView;
    [HideInInspector]
    private InterstitialAd admobInterstitial;

    [HideInInspector]
    public int currentLevel;
    public int numCoinsToWinPrize = 100;
    public int numCoinsRewardedForWatchAd = 10;
    [HideInInspector]
    public List<GameObject> spawnedCoins = new List<GameObject>();

    [HideInInspector]
    public int nextLevelNumKills;
    [HideInInspector]
    public int currentLevelNumKills;
    public int numGameOverToShowInterstitialAd = 1;
    public int firstLevelNumKills = 5;
    public float powerupSpawningRate = 10f;

    [HideInInspector]
    public bool isFreezed;
    private bool isTick;

    protected override void AwakeSingleton()
    {
        freeGiftMapManager = GetComponent<FreeGiftMapManager>();
        themeManager = GetComponent<ThemeManager>();
    }

    void Start()
    {
        InitGame();
        NewGame();

        RequestAdmobBanner();
        RequestAdmobInterstitial();

        // Notification
        if (PlayerPrefs.GetInt(Constants.PrefKeyIsNotificationPermissionAsked, 0) == 1)
        {
            RegisterForNotifications();
        }

        GetComponent<Purchaser>().OnIAPPurchasedUnlockSuccessfully += OnPurchasedUnlockCharacter;
        GetComponent<Purchaser>().OnIAPPurchasedCoinsSuccessfully += OnPurchasedCoins;
        GetComponent<Purchaser>().OnIAPPurchasedRemoveAdsSuccessfully += OnPurchasedRemoveAds;
    }

    void OnEnable()
    {
        EventManager.StartListening("NewGame", NewGame);
        EventManager.StartListening("RequestFreeGift", OnRequestFreeGift);
        EventManager.StartListening("UnlockRandomCharacter", OnUnlockRandomCharacter);
    }

    void OnDisable()
    {
        GetComponent<Purchaser>().OnIAPPurchasedUnlockSuccessfully -= OnPurchasedUnlockCharacter;
        GetComponent<Purchaser>().OnIAPPurchasedCoinsSuccessfully -= OnPurchasedCoins;
        GetComponent<Purchaser>().OnIAPPurchasedRemoveAdsSuccessfully -= OnPurchasedRemoveAds;

        EventManager.StopListening("NewGame", NewGame);
        EventManager.StopListening("RequestFreeGift", OnRequestFreeGift);
        EventManager.StopListening("UnlockRandomCharacter", OnUnlockRandomCharacter);
    }

    protected override void OnDestroy()
    {
        if (this.admobBannerView != null)
        {
            this.admobBannerView.Destroy();
        }

        if (this.admobInterstitial != null)
        {
            this.admobInterstitial.Destroy();
        }
    }

    public GameObject GetSelectedPlayerPrefab()
    {
        int index = GetSelectedPlayerIndex();

        List<GameObject> unlockedPlayerPrefabs = new List<GameObject>();
        for (int i = 1; i < playerPrefabs.Length; i++)
        {
            bool unlocked = (PlayerPrefs.GetInt(playerPrefabs[i].GetComponent<Player>().playerId, playerPrefabs[i].GetComponent<Player>().defaultUnlocked ? 1 : 0) == 1) ? true : false;
            if (unlocked)
            {
                unlockedPlayerPrefabs.Add(playerPrefabs[i]);
            }
        }

        if (index < 0 || index >= playerPrefabs.Length)
        {
            index = 0;
        }

        if (index == 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, unlockedPlayerPrefabs.Count);
            return unlockedPlayerPrefabs[randomIndex];
        } else {
            return playerPrefabs[index];
        }
    }

    public int GetSelectedPlayerIndex()
    {
        int selectedIndex = 0;
        string selectedPlayerId = PlayerPrefs.GetString(Constants.PrefKeySeletedPlayerId, "random");

        for (int i = 1; i < playerPrefabs.Length; i++)
        {
            string playerId = playerPrefabs[i].GetComponent<Player>().playerId;
            if (playerId.Equals(selectedPlayerId))
            {
                return i;
            }
        }

        return selectedIndex;
    }

    // ================ GAME MANAGER ================

    void InitGame()
    {
        // Set target frame rate
        Application.targetFrameRate = 60;

        // Load num coins
        numCoins = PlayerPrefs.GetInt(Constants.PrefKeyNumCoins, 0);
        UIManager.Instance.UpdateCoinScore();

        // Load best score
        bestScore = PlayerPrefs.GetInt(Constants.PrefKeyBestScore, 0);
        UIManager.Instance.UpdateBestScore();

        // Load all time replay count
        allTimeReplayCount = PlayerPrefs.GetInt(Constants.PrefKeyAllTimePlayCount, 0);

        StartCoroutine(SpawnEnemyWaves());
        StartCoroutine(SpawnPowerups());

        enemySpawningChances.Clear();
        for (int i = 0; i < enemyPrefabs.Length; i++)
        {
            enemySpawningChances.Add(enemyPrefabs[i].GetComponent<Enemy>().chanceToSpawn);
        }
    }

    public void NewGame()
    {
        ClearMap();

        SoundManager.Instance.PlayBackgroundMusic(SoundManager.Instance.introMusic);
        SoundManager.Instance.PlaySfx(SoundManager.Instance.engineStartSound);

        ResetScore();

        isGameOver = false;
        isPaused = false;
        isStarted = false;
        isRevived = false;

        sessionReplayCount++;
        allTimeReplayCount++;

        PlayerPrefs.SetInt(Constants.PrefKeyAllTimePlayCount, allTimeReplayCount);
        PlayerPrefs.Save();

        UIManager.Instance.HideAll();
        UIManager.Instance.ShowTutorial();

        currentLevel = 0;
        currentLevelNumKills = 0;
        nextLevelNumKills = firstLevelNumKills;

        UIManager.Instance.cloudsCurtain.CloseWithAnimation(false);
        UIManager.Instance.cloudsCurtain.OpenWithAnimation(true);

        themeManager.NewTheme();

        SpawnPlayer();

        MiscUtil.DestroyChildren(UIManager.Instance.levelStat.transform);
        for (int i = 0; i < nextLevelNumKills; i++)
        {
            GameObject clone = Instantiate(UIManager.Instance.planeImagePrefab);
            clone.transform.SetParent(UIManager.Instance.levelStat.transform);
            clone.transform.localScale = new Vector3(1, 1, 1);
        }

        ResetPowerups();

        ShowAdmobBannerAd();
    }

    public void NewGameAndShare()
    {
        NewGame();

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(2f);
        sequence.AppendCallback(()=> {
            // Destroy all generated screenshots
            if (Directory.Exists(Application.persistentDataPath + "/Screenshots"))
            {
                Directory.Delete(Application.persistentDataPath + "/Screenshots", true);
            }

            // take screenshot
            Player p = player.GetComponent<Player>();
            GetComponent<TakeScreenshot>().TakeCharacterScreenshot(p.playerName);

            // share
            string screenshotPath = GetComponent<TakeScreenshot>().savedScreenshotPath;
            string shareText = string.Format("{0} in #WingyShooters!", p.playerName);
            string shareUrl = "http://www.studio.example";
            GetComponent<NativeShare>().Share(shareText, screenshotPath, shareUrl, string.Empty);
        });
    }

    void ClearMap()
    {
        foreach (Transform child in mapContainer.transform)
        {
            if (child.CompareTag("Bullet"))
            {
                child.GetComponent<Bullet>().DestroyWithFx(false);
            } else if (child.CompareTag("Missile")) 
            {
                child.GetComponent<Missile>().DestroyWithFx(false);
            } else if (child.CompareTag("Enemy"))
            {
                child.GetComponent<Enemy>().DieWithFx(false, false);
            } else if (child.CompareTag("Coin"))
            {
                child.GetComponent<Coin>().DestroyWithFx(false, 0);
            }
        }

        MiscUtil.DestroyChildren(mapContainer);
        spawnedEnemies.Clear();
        spawnedCoins.Clear();

        freeGiftMapManager.DestroyMap();
    }

    public void DestroyVisibleObjectsAndScore(bool isScored)
    {
        foreach (Transform child in mapContainer.transform)
        {
            bool visible = MiscUtil.IsWithinAnyCameraView(child.gameObject);
            if (child.CompareTag("Bullet"))
            {
                if (visible)
                {
                    child.GetComponent<Bullet>().DestroyWithFx(true);
                }
                else
                {
                    child.GetComponent<Bullet>().DestroyWithFx(false);
                }
            } else if (child.CompareTag("Missile"))
            {
                if (visible)
                {
                    child.GetComponent<Missile>().DestroyWithFx(true);
                }
                else
                {
                    child.GetComponent<Missile>().DestroyWithFx(false);
                }
            } else if (child.CompareTag("Enemy"))
            {
                if (visible)
                {
                    child.GetComponent<Enemy>().DieWithFx(true, isScored);
                }
                else
                {
                    child.GetComponent<Enemy>().DieWithFx(false, false);
                }
            }
        }
    }

    public void ResetPowerups()
    {
        UnFreezeEnemies();
        player.GetComponent<Player>().RemoveShield();
        player.GetComponent<Player>().RemoveCoinMagnet();
    }

    public void FreezeEnemies(float seconds)
    {
        UnFreezeEnemies();
        isFreezed = true;
        Invoke("UnFreezeEnemies", seconds);
        InvokeRepeating("TickTock", 0, 0.5f);
    }

    public void UnFreezeEnemies()
    {
        isFreezed = false;
        CancelInvoke("UnFreezeEnemies");
        CancelInvoke("TickTock");
    }

    void TickTock()
    {
        isTick = !isTick;
        if (isTick)
        {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.tickSound);
        } else
        {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.tockSound);
        }
    }

    public void StartGame()
    {
        if (isStarted || UIManager.Instance.cloudsCurtain.IsAnimating())
        {
            return;
        }

        UIManager.Instance.CloseTutorial();
        isStarted = true;

        SoundManager.Instance.StopBackgroundMusic();

        Analytics.CustomEvent("Playing Screen", null);
        Debug.Log("Playing Screen");
    }

    public void ReviveGame()
    {
        isRevived = true;
        isGameOver = false;
        UIManager.Instance.ShowStats();
        UIManager.Instance.pauseButton.gameObject.SetActive(true);
        player.GetComponent<Player>().Revive();
    }

    public void FinishLevel()
    {
        isStarted = false;
        Sequence sequence = DOTween.Sequence();

        // Blow in
        sequence.AppendCallback(()=> {
            UIManager.Instance.HideAll();
            UIManager.Instance.cloudsCurtain.CloseWithAnimation(true);

            currentLevel++;
            currentLevelNumKills = 0;
            nextLevelNumKills = firstLevelNumKills + currentLevel;

            MiscUtil.DestroyChildren(UIManager.Instance.levelStat.transform);
            for (int i = 0; i < nextLevelNumKills; i++)
            {
                GameObject clone = Instantiate(UIManager.Instance.planeImagePrefab);
                clone.transform.SetParent(UIManager.Instance.levelStat.transform);
                clone.transform.localScale = new Vector3(1, 1, 1);
            }

            player.GetComponent<Player>().BecomeInvincible();
            player.GetComponent<Player>().StopEngineSound();

            DestroyVisibleObjectsAndScore(false);
        });

        // Enter new level
        sequence.AppendInterval(UIManager.Instance.cloudsCurtain.GetAnimatedDuration());
        sequence.AppendCallback(()=> {
            ClearMap();

            SoundManager.Instance.PlaySfx(SoundManager.Instance.engineStartSound);

            themeManager.NewTheme();
            SpawnPlayer();
        });

        // Blow out
        sequence.AppendCallback(()=> {
            UIManager.Instance.cloudsCurtain.OpenWithAnimation(true);

            UIManager.Instance.ShowStats();
            UIManager.Instance.pauseButton.gameObject.SetActive(true);

            ResetPowerups();

            isStarted = true;
        });
    }

    public void ResetScore()
    {
        score = 0;
        UIManager.Instance.UpdateScore();
    }

    public void AddScore(int increment)
    {
        score += increment;
        currentLevelNumKills++;

        UIManager.Instance.UpdateScore();
        UIManager.Instance.UpdateLevelScore();

        if (isStarted && currentLevelNumKills >= nextLevelNumKills && !player.GetComponent<Player>().IsDead())
        {
            FinishLevel();
        }
    }

    public void AddCoin(int increment)
    {
        numCoins += increment;
        UIManager.Instance.UpdateCoinScore();
    }

    public void GameOver1()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.PrependInterval(1f);
        sequence.AppendCallback(()=> {
            UIManager.Instance.HideAll();
            UIManager.Instance.ShowGameOver1();
            isGameOver = true;
        });
    }

    public void GameOver2()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1f);
        sequence.AppendCallback(()=> {
            UIManager.Instance.HideAll();
            UIManager.Instance.ShowGameOver2();
            GCManager.Instance.ReportScore(score);
            isGameOver = true;
        });
    }

    public void PauseGame()
    {        
        if (isGameOver || isPaused) {
            return;
        }

        isPaused = true;

        // Stop background music
        SoundManager.Instance.StopBackgroundMusic();

        // Show pause popup
        UIManager.Instance.ShowPause();

        // Show admob ad
        ShowAdmobBannerAd();
    }

    public void ResumeGame()
    {
        if (isGameOver || !isPaused) {
            return;
        }

        // Count down from 2
        int countDownNum = 2;
        UIManager.Instance.resumeCountText.gameObject.SetActive(true);
        UIManager.Instance.resumeCountText.text = string.Empty + countDownNum;

        Sequence sequence = DOTween.Sequence();
        for (int i = countDownNum; i > 0; i--)
        {
            sequence.AppendInterval(1f);
            sequence.AppendCallback(()=> {
                int nextCount = int.Parse(UIManager.Instance.resumeCountText.text) - 1;
                UIManager.Instance.resumeCountText.text = string.Empty + nextCount;
                SoundManager.Instance.PlaySfx(SoundManager.Instance.countSound);
            });
        }
        sequence.AppendCallback(()=> {
            UIManager.Instance.resumeCountText.gameObject.SetActive(false);

            isPaused = false;

            SoundManager.Instance.ResumeBackgroundMusic();
        });

        HideAdmobBannerAd();
    }

    public void RateGame()
    {
        PlayerPrefs.SetInt(Constants.PrefKeyIsRatedGame, 1);
        PlayerPrefs.Save();

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.fighty.wings");
    }

    public void NewFreeGiftMap(int giftValue)
    {
        Camera.main.GetComponent<FollowTarget>().Unfollow();
        boundary.GetComponent<FollowTarget>().Unfollow();

        freeGiftMapManager.NewMap(giftValue);
        Camera.main.transform.DOMove(freeGiftMapManager.mapHolder.position, 0.5f);

        isGameOver = false;
        isPaused = false;
        isStarted = false;

        UIManager.Instance.HideAll();
    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        GetComponent<NativeShare>().Share(shareText, imagePath, url, subject);
    }

    public void OnConsumedCoin(Vector3 atPosition)
    {
        numCoins++;
        UIManager.Instance.UpdateCoinScore();
    }

    // ================ EVENT ================

    void OnPurchasedUnlockCharacter(string purchasedPlayerId)
    {
        UIManager.Instance.ClosePickCharacter();

        for (int i = 0; i < playerPrefabs.Length; i++)
        {
            string playerId = playerPrefabs[i].GetComponent<Player>().playerId;
            if (purchasedPlayerId.Equals(playerId))
            {
                UIManager.Instance.ShowUnlockCharacter(i);
                return;
            }
        }
    }

    void OnPurchasedCoins()
    {
        UIManager.Instance.ShowThankYouPurchasingCoins();
    }

    void OnPurchasedRemoveAds()
    {
        UIManager.Instance.ShowThankYouPurchasingRemoveAds();
    }

    void OnRequestFreeGift(int giftValue)
    {
        NewFreeGiftMap(giftValue);
    }

    void OnUnlockRandomCharacter()
    {
        List<int> candidateCharacterIndexes = new List<int>();
        for (int i = 1; i < playerPrefabs.Length; i++)
        {
            GameObject playerPrefab = playerPrefabs[i];
            bool unlocked = (PlayerPrefs.GetInt(playerPrefab.GetComponent<Player>().playerId, playerPrefab.GetComponent<Player>().defaultUnlocked ? 1 : 0) == 1) ? true : false;
            bool isInAppPurchase = playerPrefab.GetComponent<Player>().isInAppPurchase;

            if (!isInAppPurchase || unlocked)
            {
                candidateCharacterIndexes.Add(i);
            }
        }

        int randomIndex = candidateCharacterIndexes[UnityEngine.Random.Range(0, candidateCharacterIndexes.Count)];
        UIManager.Instance.ShowUnlockCharacter(randomIndex);
    }

    public void ShowInterstitialAd()
    {
        int isPremium = PlayerPrefs.GetInt(Constants.PrefKeyIsPremium, 0);
        if (isPremium == 1)
        {
            return;
        }

        if (UnityEngine.Advertisements.Advertisement.IsReady("video"))
        {
            UnityEngine.Advertisements.Advertisement.Show("video");
        } else {
            if (admobInterstitial.IsLoaded())
            {
                admobInterstitial.Show();
            }
        }
    }

    public void ShowRewardedAd()
    {
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleRewardedAdShowResult };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
    }

    public bool IsRewardedAdAvailable()
    {
        return UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo");
    }

    private void HandleRewardedAdShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("Video completed. Offer a reward to the player.");
                UIManager.Instance.BurstCoins(numCoinsRewardedForWatchAd);
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                break;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (UIManager.Instance.panelNamesStack.Count == 0)
        {
            this.PauseGame();
        }
    }

    // ================ NOTIFICATION ================

    public void RegisterForNotifications()
    {
        UnityEngine.iOS.NotificationServices.RegisterForNotifications(UnityEngine.iOS.NotificationType.Alert | UnityEngine.iOS.NotificationType.Badge | UnityEngine.iOS.NotificationType.Sound);
    }

    void ScheduleNotification()
    {
    }

    // ================ ADMOB ================

    void RequestAdmobBanner()
    {
        string bannerId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";

        // Create a 320x50 banner at the top of the screen.
        this.admobBannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Top);

        // Register for ad events
        this.admobBannerView.OnAdLoaded += OnAdmobBannerAdLoaded;
        this.admobBannerView.OnAdFailedToLoad += OnAdmobBannerAdFailedToLoad;

        // Create an ad request
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID")
            .Build();

        // Load the banner with the request
        this.admobBannerView.LoadAd(request);
    }

    public void ShowAdmobBannerAd()
    {
        if (this.admobBannerView != null)
        {
            this.admobBannerView.Show();
        }
    }

    public void HideAdmobBannerAd()
    {
        if (this.admobBannerView != null)
        {
            this.admobBannerView.Hide();
        }
    }

    public void OnAdmobBannerAdLoaded(object sender, EventArgs args)
    {
    }

    public void OnAdmobBannerAdFailedToLoad(object sender, EventArgs args)
    {
    }

    void RequestAdmobInterstitial()
    {
        string interstitialId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

        if (this.admobInterstitial != null)
        {
            this.admobInterstitial.Destroy();
        }

        // Initialize an InterstitialAd.
        this.admobInterstitial = new InterstitialAd(interstitialId);

        // Register for ad events
        this.admobInterstitial.OnAdClosed += this.OnAdmobInterstitialAdClosed;
        this.admobInterstitial.OnAdFailedToLoad += this.OnAdmobInterstitialAdFailedToLoad;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        this.admobInterstitial.LoadAd(request);
    }

    public void OnAdmobInterstitialAdClosed(object sender, EventArgs args)
    {
        RequestAdmobInterstitial();
    }

    public void OnAdmobInterstitialAdFailedToLoad(object sender, EventArgs args)
    {
        RequestAdmobInterstitial();
    }

    // ================ UPDATE ================

    void Update()
    {
        #if UNITY_EDITOR
        if (Input.GetMouseButton(0)) {
          if (Input.mousePosition.x < Screen.width / 2) {
            touchInputValue = Mathf.Lerp(touchInputValue, -1, Time.deltaTime * touchInputSensitivity);
          } else {
            touchInputValue = Mathf.Lerp(touchInputValue, 1, Time.deltaTime * touchInputSensitivity);
          }
        } else {
          touchInputValue = Mathf.Lerp(touchInputValue, 0, Time.deltaTime * touchInputSensitivity);
        }
        #else
        if (Input.touchCount > 0) {
          if (Input.GetTouch(0).position.x < Screen.width / 2) {
            touchInputValue = Mathf.Lerp(touchInputValue, -1, Time.deltaTime * touchInputSensitivity);
          } else {
            touchInputValue = Mathf.Lerp(touchInputValue, 1, Time.deltaTime * touchInputSensitivity);
          }
        } else {
          touchInputValue = Mathf.Lerp(touchInputValue, 0, Time.deltaTime * touchInputSensitivity);
        }
        #endif

        if (player == null)
        {
            return;
        }

        bool outFloatingThreshold = player.transform.position.sqrMagnitude > overFloatingThreshold;
        if (outFloatingThreshold)
        {
            Vector3 originalPos = player.transform.position;
            foreach (Transform child in mapContainer.transform)
            {
                child.position -= originalPos;
                if (child.GetComponent<Enemy>())
                {
                    child.GetComponent<Enemy>().AdjustCheckPointsAfterRecenter(originalPos);
                }
            }
        }
    }

    void SpawnPlayer()
    {
        if (player != null)
        {
            Destroy(player);
        }

        GameObject playerPrefab = GetSelectedPlayerPrefab();
        player = Instantiate(playerPrefab, Vector3.zero, Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0)));
        player.transform.parent = mapContainer;

        Camera.main.GetComponent<FollowTarget>().Follow(player.transform);
        boundary.GetComponent<FollowTarget>().Follow(player.transform);
    }

    void SpawnRandomEnemy()
    {
        for (int i = 0; i < enemyPrefabs.Length; i++)
        {
            Enemy enemy = enemyPrefabs[i].GetComponent<Enemy>();
            enemySpawningChances[i] = (enemy.minLevelToSpawn <= currentLevel) ? enemy.chanceToSpawn : 0;
        }

        int randomEnemyIndex = MiscUtil.GetRandomWeightedIndex(enemySpawningChances.ToArray());

        Pooler pool = PoolManager.GetPool(enemyPrefabs[randomEnemyIndex]);
        GameObject clone = pool.Get();

        float boundaryRadius = boundary.GetComponent<SphereCollider>().radius;
        Vector3 boundaryPos = boundary.transform.position;
        Vector3 spawningPoint = boundaryPos + MiscUtil.RandomPointOnCircleRing(boundaryRadius - 10f, boundaryRadius);

        Quaternion spawningDirection = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0));

        clone.transform.position = spawningPoint;
        clone.transform.rotation = spawningDirection;
        clone.transform.parent = mapContainer;

        float percentage = 0.025f * (currentLevel - clone.GetComponent<Enemy>().minLevelToSpawn);
        clone.GetComponent<Enemy>().IncreaseStatsByPercentage(percentage);

        spawnedEnemies.Add(clone);
    }

    IEnumerator SpawnEnemyWaves()
    {
        while (true)
        {
            if (!isPaused && isStarted && !isGameOver)
            {
                int numOldEnemies = spawnedEnemies.Count;
                for (int i = Mathf.Max(nextLevelNumKills, numInitialEnemies); i > numOldEnemies; i--)
                {
                    SpawnRandomEnemy();
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator SpawnPowerups()
    {
        while (true)
        {
            if (!isPaused && isStarted && !isGameOver)
            {
                Vector3 spawningPoint = player.transform.position + MiscUtil.RandomPointOnCircleRing(6f, 10f);
                Quaternion spawningDirection = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0));
                GameObject clone = Instantiate(woodBoxPrefab, spawningPoint, spawningDirection);
                clone.transform.parent = mapContainer;
                clone.GetComponent<PowerupBox>().IncreaseHealthByValue(currentLevel);

                GameObject particles = GameObject.Instantiate(UIManager.Instance.hitParticlePrefab, spawningPoint, spawningDirection);
                particles.transform.parent = mapContainer;

                SoundManager.Instance.PlaySfx(SoundManager.Instance.popSound);
            }

            yield return new WaitForSeconds(powerupSpawningRate);
        }
    }
}
