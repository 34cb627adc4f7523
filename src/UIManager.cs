/*
 * Drives the game's UI. It opens and closes panels as named clones under the UI canvas, toggles
 * HUD stats, writes score and coin values to text and PlayerPrefs, and animates coin rewards.
 * ShowPanel and ClosePanel share panelNamesStack, and both rely on each clone carrying its
 * prefab's name so it can be found again. Game-over and pause panels also toggle a Grayscale
 * effect on the main camera. HideAll resets to a state with no panels and no stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;

public class UIManager : Singleton<UIManager>
{
	public GameObject bkgCamera;
	public GameObject uiCanvas;
	public GameObject weatherCanvas;

	public GameObject gameOver1Panel;
	public GameObject gameOver2Panel;
	public GameObject pausePanel;
	public GameObject tutorialPanel;
	public GameObject optionsPanel;
	public GameObject creditsPanel;
	public GameObject pickCharacterPanel;
	public GameObject freeGiftPanel;
	public GameObject dailyRewardPanel;
	public GameObject unlockCharacterPanel;
	public GameObject winPrizePanel;
	public GameObject shopPanel;
	public GameObject thankYouPurchasingRemoveAdsPanel;
	public GameObject thankYouPurchasingCoinsPanel;
	public GameObject loadingPanel;
	public GameObject ratePanel;
	public GameObject remindersPermissionPanel;

	public Text scoreText;
	public Text bestScoreText;
	public Button pauseButton;
	public Text numCoinsText;
	public Text resumeCountText;
	public GameObject mazeNumberText;
	public GameObject highScoreStat;
	public GameObject scoreStat;
	public GameObject coinStat;
	public GameObject levelStat;
	public GameObject shopImage;

	public GameObject machineGunParticlePrefab;
	public GameObject fireCrackerParticlePrefab;
	public GameObject hitParticlePrefab;
	public GameObject slashParticlePrefab;
	public GameObject coinImagePrefab;
	public GameObject planeImagePrefab;

	[HideInInspector]
	public List<string> panelNamesStack;

	public  CloudsCurtain cloudsCurtain;

	/// <summary>
	/// Calls every Close method, and each leaves the stack alone when its panel is not open. The
	/// stat and pause button changes come last because CloseTutorial turns the score and level
	/// stats and the pause button back on.
	/// </summary>
	public void HideAll()
	{
		// Hide tutorial
		CloseTutorial();
		// Hide game over 1
		CloseGameOver1();
		// Hide game over 2
		CloseGameOver2();
		// Hide pick characters
		ClosePickCharacter();
		// Hide pause
		ClosePause();
		// Close options
		CloseOptions();
		// Close credits
		CloseCredits();
		// Hide free gift
		CloseFreeGift();
		// Hide daily reward
		CloseDailyReward();
		// Hide unlock character
		CloseUnlockCharacter();
		// Hide win prize
		CloseWinPrize();
		// Hide shop
		CloseShop();
		// Hide thank you purchasing remove ads
		CloseThankYouPurchasingRemoveAds();
		// Hide thank you purchasing coins
		CloseThankYouPurchasingCoins();
		// Hide rate panel
		CloseRate();
		// Hide reminders permission
		CloseRemindersPermission();
		// Open curtain
		cloudsCurtain.OpenWithAnimation(false);
		// Hide stats
		HideStats();
		// Hide pause pauseButton
		pauseButton.gameObject.SetActive(false);
		// Show shop image
		shopImage.SetActive(true);
	}

	/// <summary>
	/// Returns the new panel, or null when the same panel is already on top, so a double tap stacks
	/// no duplicate. A panel lower in the stack can still be opened again.
	/// </summary>
	private GameObject ShowPanel(GameObject panelPrefab)
	{
		if (panelNamesStack.Count > 0 && panelNamesStack[panelNamesStack.Count - 1].Equals(panelPrefab.name))
			return null;

		GameObject panelObject = GameObject.Instantiate(panelPrefab);
		// Instantiate appends a clone suffix. Restoring the prefab name lets ClosePanel find the
		// panel by that name.
		panelObject.name = panelPrefab.name;
		panelObject.SetActive(true);
		// Passing false keeps the prefab's local layout instead of its world position.
		panelObject.transform.SetParent(uiCanvas.transform, false);
		panelNamesStack.Add(panelObject.name);

		Debug.Log (panelObject.name);
		Analytics.CustomEvent(panelObject.name);
		return panelObject;
	}

	private void ClosePanel(string panelName)
	{
		// GameObject.Find matches by name and returns only active objects, so the literal passed
		// in must equal the prefab's name.
		GameObject existPanel = GameObject.Find(panelName);
		if (existPanel != null)
		{
			GameObject.Destroy(existPanel);
			// List.Remove drops the first matching name. The new top panel, if any, is then
			// reported to Analytics again.
			panelNamesStack.Remove(panelName);
			if (panelNamesStack.Count > 0)
			{
				Debug.Log(panelNamesStack[panelNamesStack.Count - 1]);
				Analytics.CustomEvent(panelNamesStack[panelNamesStack.Count - 1]);
			}
		}
	}

	public void ShowTutorial()
	{
		ShowPanel(tutorialPanel);
		ShowHighScoreStat();
		ShowCoinStat();
		pauseButton.gameObject.SetActive(false);
		// Show admob banner
		GameManager.Instance.ShowAdmobBannerAd();
	}

	/// <summary>
	/// Switches the HUD from menu stats to the in-game score and level stats and enables pausing.
	/// </summary>
	public void CloseTutorial()
	{
		ClosePanel("TutorialPanel");
		ShowScoreStat();
		ShowLevelStat();
		pauseButton.gameObject.SetActive(true);
		// Hide admob banner
		GameManager.Instance.HideAdmobBannerAd();
	}

	public void ShowPickCharacter()
	{
		ShowPanel(pickCharacterPanel);
	}

	public void ClosePickCharacter()
	{
		ClosePanel("PickCharacterPanel");
	}

	public void ShowGameOver1()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = true;
		ShowPanel(gameOver1Panel);
	}

	public void ShowGameOver2()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = true;
		ShowPanel(gameOver2Panel);
		// Show admob banner
		GameManager.Instance.ShowAdmobBannerAd();
	}

	/// <summary>
	/// Grayscale is switched off unconditionally, including when HideAll calls this with no
	/// game-over panel open.
	/// </summary>
	public void CloseGameOver1()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = false;
		ClosePanel("GameOver1Panel");
	}

	public void CloseGameOver2()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = false;
		ClosePanel("GameOver2Panel");
		// Hide admob banner
		GameManager.Instance.HideAdmobBannerAd();
	}

	public void ShowPause()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = true;
		ShowPanel(pausePanel);
	}

	public void ClosePause()
	{
		var grayscaleEffect = Camera.main.GetComponent<Grayscale> ();
		grayscaleEffect.enabled = false;
		ClosePanel("PausePanel");
	}
	
	public void ShowOptions()
	{
		ShowPanel(optionsPanel);
	}

	public void CloseOptions()
	{
		ClosePanel("OptionsPanel");
	}

	public void ShowCredits()
	{
		ShowPanel(creditsPanel);
	}

	public void CloseCredits()
	{
		ClosePanel("CreditsPanel");
	}

	public void ShowFreeGift()
	{
		ShowPanel(freeGiftPanel);
	}

	public void CloseFreeGift()
	{
		ClosePanel("FreeGiftPanel");
	}

	public void ShowDailyReward()
	{
		ShowPanel(dailyRewardPanel);
	}
	
	public void CloseDailyReward()
	{
		ClosePanel("DailyRewardPanel");
	}

	public void ShowUnlockCharacter(int characterIndex)
	{
		// Instantiate unlock panel
		var panelObject = ShowPanel(unlockCharacterPanel);
		// ShowPanel returns null when this panel is already on top. The open panel then keeps its
		// earlier characterToUnlockIndex.
		if (panelObject != null)
			panelObject.GetComponent<UnlockCharacterPanelController>().characterToUnlockIndex = characterIndex;
	}

	public void CloseUnlockCharacter()
	{
		ClosePanel("UnlockCharacterPanel");
	}

	public void ShowWinPrize()
	{
		ShowPanel(winPrizePanel);
	}

	public void CloseWinPrize()
	{
		ClosePanel("WinPrizePanel");
	}

	public void ShowShop()
	{
		ShowPanel(shopPanel);
	}

	public void CloseShop()
	{
		ClosePanel("ShopPanel");
	}

	public void ShowThankYouPurchasingRemoveAds()
	{
		ShowPanel(thankYouPurchasingRemoveAdsPanel);
	}

	public void CloseThankYouPurchasingRemoveAds()
	{
		ClosePanel("ThankYouPurchasingRemoveAdsPanel");
	}

	public void ShowThankYouPurchasingCoins()
	{
		ShowPanel(thankYouPurchasingCoinsPanel);
	}

	public void CloseThankYouPurchasingCoins()
	{
		ClosePanel("ThankYouPurchasingCoinsPanel");
	}

	public void ShowLoading()
	{
		ShowPanel(loadingPanel);
	}

	public void CloseLoading()
	{
		ClosePanel("LoadingPanel");
	}

	public void ShowRate()
	{
		ShowPanel(ratePanel);
	}

	public void CloseRate()
	{
		ClosePanel("RatePanel");
	}

	public void ShowRemindersPermission()
	{
		ShowPanel(remindersPermissionPanel);
	}

	public void CloseRemindersPermission()
	{
		ClosePanel("RemindersPermissionPanel");
	}

	public void ShowStats()
	{
		ShowHighScoreStat();
		ShowScoreStat();
		ShowLevelStat();
		ShowCoinStat();
	}

	public void HideStats()
	{
		HideHighScoreStat();
		HideScoreStat();
		HideLevelStat();
		HideCoinStat();
	}

	public void ShowHighScoreStat()
	{
		highScoreStat.SetActive(true);
	}

	public void HideHighScoreStat()
	{
		highScoreStat.SetActive(false);
	}

	public void ShowScoreStat()
	{
		scoreStat.SetActive(true);
	}

	public void HideScoreStat()
	{
		scoreStat.SetActive(false);
	}

	public void ShowCoinStat()
	{
		coinStat.SetActive(true);
		// Moves the coin stat to the end of its parent's children so it renders above earlier
		// siblings.
		coinStat.transform.SetAsLastSibling();
	}
	
	public void HideCoinStat()
	{
		coinStat.SetActive(false);
	}

	public void ShowLevelStat()
	{
		levelStat.SetActive(true);
	}
	
	public void HideLevelStat()
	{
		levelStat.SetActive(false);
	}

	public void UpdateScore()
	{
		if (scoreText != null)
			scoreText.text = "" + GameManager.Instance.score;
	}

	public void UpdateBestScore()
	{
		if (bestScoreText != null)
			bestScoreText.text = "" + GameManager.Instance.bestScore;
		
		// Save best score
		PlayerPrefs.SetInt(Constants.PrefKeyBestScore, GameManager.Instance.bestScore);
		// The best score is saved even when bestScoreText is not assigned.
		PlayerPrefs.Save();		
	}

	public void UpdateCoinScore()
	{
		if (numCoinsText != null)
			numCoinsText.text = "" + GameManager.Instance.numCoins;

		// Save num coins
		PlayerPrefs.SetInt(Constants.PrefKeyNumCoins, GameManager.Instance.numCoins);
		PlayerPrefs.Save();
	}

	public void UpdateLevelScore()
	{
		for (int i = 0; i < levelStat.transform.childCount; i++)
		{
			var child = levelStat.transform.GetChild(i);
			// Lights one pip per kill still needed. With 5 children, nextLevelNumKills 10 and
			// currentLevelNumKills 7, the first 3 are yellow and the last 2 gray.
			if (i < GameManager.Instance.nextLevelNumKills - GameManager.Instance.currentLevelNumKills)
				child.GetComponent<Image>().color = new Color(254f/255f, 233f/255f, 81f/255f);
			else
				child.GetComponent<Image>().color = new Color(128f/255f, 128f/255f, 128f/255f);
		}
	}

	/// <summary>
	/// Up to 30 coins are added one at a time as animated images reach the counter, and the rest
	/// are added at once. For 50 coins, 30 images animate and 20 are added immediately. Zero or
	/// negative input animates nothing and changes no count.
	/// </summary>
	public void BurstCoins(int numRewardedCoins)
	{
		// Always show coin stat
		ShowCoinStat();

		// Cap number of particles to 30
		int numGiftCoins = 30;

		// If cap is smaller than number of rewarded coins, then we
		// use the cap's value. Else we use the rewarded number
		int numParticles = Mathf.Min (numRewardedCoins, numGiftCoins);

		// Burst coin particles
		for (int i = 0; i < numParticles; i++)
		{
			float randomScale = UnityEngine.Random.Range(1.5f, 2f);
			var randomAngle = UnityEngine.Random.Range(0, 360);
			// Random offset in canvas-local units, within 320 left or right and 240 up or down of
			// the canvas centre.
			Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-320, 320), UnityEngine.Random.Range(-240, 240), 0f);
			var coinImgObj = Instantiate(coinImagePrefab);
			coinImgObj.transform.SetParent (uiCanvas.transform);
			coinImgObj.transform.localPosition = randomPosition;
			coinImgObj.transform.localScale = new Vector3(randomScale, randomScale, randomScale);
			coinImgObj.transform.localEulerAngles = new Vector3(0f, 0f, randomAngle);
			// Kept hidden until the sequence's first callback, so coins pop in after a random
			// delay of 0.1 to 0.5 seconds.
			coinImgObj.SetActive(false);
			
			Sequence coinSequence = DOTween.Sequence();

			coinSequence.PrependInterval(UnityEngine.Random.Range(0.1f, 0.5f));
			coinSequence.AppendCallback(delegate() {
				coinImgObj.SetActive(true);
			});
			coinSequence.AppendInterval(UnityEngine.Random.Range(1f, 2f));
			// After showing for 1 to 2 seconds, the coin flies to the counter in 0.25 to 0.5
			// seconds. Each coin therefore lands 1.35 to 3 seconds after the call.
			coinSequence.Append(coinImgObj.transform.DOMove(numCoinsText.transform.position, UnityEngine.Random.Range(0.25f, 0.5f)).SetEase(Ease.InQuad));
			coinSequence.AppendCallback(delegate() {
				// Each arriving coin adds one and saves, so the total climbs gradually after the
				// immediate remainder.
				GameManager.Instance.numCoins++;
				UpdateCoinScore();
				// Remove image from scene
				Destroy(coinImgObj);
				// Play sfx pickup coin
				SoundManager.Instance.PlaySfx(SoundManager.Instance.pickupCoinSound);
			});
		}

		// If numRewardedCoins > 30, we need to add the rest of the coins
		if (numParticles < numRewardedCoins)
		{
			GameManager.Instance.numCoins += (numRewardedCoins - numParticles);
			// Only the text is set here. The UpdateCoinScore call below saves the count.
			numCoinsText.text = string.Format("{0}", GameManager.Instance.numCoins);
		}
		
		// Saves the count at call time, which covers the immediate remainder. Animated coins save
		// again as they arrive.
		UpdateCoinScore();
	}

	public void OnButtonShop()
	{
		ShowShop();
	}
}
