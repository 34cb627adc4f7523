using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Prime31;
using System.IO;
using UnityEngine.Advertisements;

public class GameOver2PanelController : MonoBehaviour {

	public Text scoreText;
	public Text bestScoreText;

	public GameObject dailyRewardButton;
	public GameObject dailyRewardTimeLeftLabel;
	public GameObject winPrizeButton;
	public GameObject watchAdButton;
	public GameObject rateButton;
	public GameObject freeGiftButton;
	public GameObject freeGiftTimeLeftLabel;
	public GameObject optionsButton;
	public GameObject shareButton;
	public GameObject polaroid;
	public RawImage polaroidImage;
	public GameObject replayButton;
	public GameObject leaderboardButton;
	public GameObject starRateButton;
	public Transform bottomButtonsGroup;

	void Start () {
		Singleton<UIManager>.Instance.ShowCoinStat ();

		scoreText.text = "Score: " + Singleton<GameManager>.Instance.score;

		ShowMiddleButtons ();

		int prefsBestScore = PlayerPrefs.GetInt (Constants.PrefKeyBestScore, 0);
		if (Singleton<GameManager>.Instance.score > prefsBestScore) {
			Singleton<GameManager>.Instance.bestScore = Singleton<GameManager>.Instance.score;
			bestScoreText.text = "New High Score: " + Singleton<GameManager>.Instance.bestScore;
			bestScoreText.color = Color.yellow;
			Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.highscoreApplauseSound);
			Singleton<UIManager>.Instance.UpdateBestScore ();
		}
		else {
			bestScoreText.text = "Best: " + Singleton<GameManager>.Instance.bestScore;
			bestScoreText.color = Color.white;
		}

		ShowBottomButtons ();
	}

	private void ShowMiddleButtons() {
		dailyRewardButton.SetActive (false);
		dailyRewardTimeLeftLabel.SetActive (false);
		winPrizeButton.SetActive (false);
		watchAdButton.SetActive (false);
		freeGiftButton.SetActive (false);
		freeGiftTimeLeftLabel.SetActive (false);
		rateButton.SetActive (false);

		bool isShownDailyRewardTimeLeft = PlayerPrefs.GetInt (Constants.PrefKeyIsShownDailyRewardTimeLeft, 1) == 1 ? true : false;
		bool isShownFreeGiftTimeLeft = PlayerPrefs.GetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 0) == 1 ? true : false;
		int prefsBestScore = PlayerPrefs.GetInt (Constants.PrefKeyBestScore, 0);
		bool isHighScore = Singleton<GameManager> .Instance.score > prefsBestScore ? true : false;
		bool isDailyRewardAvailable = Singleton<GameManager> .Instance.GetComponent<DailyRewardManager> ().IsDailyRewardAvailable ();
		bool canWinPrize = Singleton<GameManager> .Instance.numCoins >= Singleton<GameManager> .Instance.numCoinsToWinPrize ? true : false;
		bool canFreeGift = Singleton<GameManager> .Instance.GetComponent<GiftManager> ().IsFreeGiftAvailable ();
		bool canWatchAd = false;
		canWatchAd = Advertisement.IsReady ("video");

		bool shouldAskForRating = Singleton<GameManager> .Instance.allTimeReplayCount > 10 && (isHighScore || Singleton<GameManager> .Instance.score > 300);

		Sequence mySequence = DOTween.Sequence();
		mySequence.AppendInterval (0.75f);
		float i = 0.25f;
		if (shouldAskForRating) {
			rateButton.SetActive (true);
			rateButton.GetComponent<BlinkingButton>().StartBlinking ();
		}
		else {
			string dailyRewardTimeLeft = Singleton<GameManager> .Instance.GetComponent<DailyRewardManager> ().DailyRewardTimeSpanLeft();
			dailyRewardTimeLeftLabel.GetComponentInChildren<Text>(true).text = string.Format("Next Daily Reward in {0}", dailyRewardTimeLeft);
			if (isDailyRewardAvailable) {
				dailyRewardButton.SetActive (true);
				if (!canWatchAd) {
					dailyRewardButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (dailyRewardButton.transform.DOScale (0f, i).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					Singleton<SoundManager>.Instance.PlaySfx (Singleton<SoundManager>.Instance.popSound);}
				);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownDailyRewardTimeLeft, 0);
				PlayerPrefs.Save ();
			}
			else if (canWinPrize) {
				winPrizeButton.SetActive (true);
				if (!canWatchAd) {
					winPrizeButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (winPrizeButton.transform.DOScale (0f, i).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					Singleton<SoundManager>.Instance.PlaySfx (Singleton<SoundManager>.Instance.popSound);}
				);
			}
			else if (!isShownDailyRewardTimeLeft) {
				dailyRewardTimeLeftLabel.SetActive (true);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownDailyRewardTimeLeft, 1);
				PlayerPrefs.Save ();
			}
			else if (Random.value < 0.5) {
				dailyRewardTimeLeftLabel.SetActive (true);
			}

			if (canWatchAd && !isDailyRewardAvailable && !canFreeGift) {
				watchAdButton.SetActive (true);
				watchAdButton.GetComponent<BlinkingButton>().StartBlinking ();
				mySequence.Append (watchAdButton.transform.DOScale (0f, i).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					Singleton<SoundManager>.Instance.PlaySfx (Singleton<SoundManager>.Instance.popSound);}
				);
			}

			if (canFreeGift) {
				freeGiftButton.SetActive (true);
				if (!dailyRewardButton.activeSelf && !winPrizeButton.activeSelf && !canWatchAd) {
					freeGiftButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (freeGiftButton.transform.DOScale (0f, i).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					Singleton<SoundManager>.Instance.PlaySfx (Singleton<SoundManager>.Instance.popSound);}
				);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 0);
				PlayerPrefs.Save ();
			}
			else if (!isShownFreeGiftTimeLeft || Random.value < 0.5) {
				freeGiftTimeLeftLabel.SetActive (true);
				string freeGiftTimeLeft = Singleton<GameManager> .Instance.GetComponent<GiftManager> ().FreeGiftTimeSpanLeft();
				freeGiftTimeLeftLabel.GetComponentInChildren<Text>().text = string.Format("Next Free Gift in {0}", freeGiftTimeLeft);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 1);
				PlayerPrefs.Save ();
			}
		}
	}

	private void ShowBottomButtons() {
		float i = 0.25f;
		bottomButtonsGroup.DOLocalMoveY (-320, i).SetEase (Ease.InExpo).From ().OnComplete (() => {
			Singleton<SoundManager>.Instance.PlaySfx (Singleton<SoundManager>.Instance.buttonMoveSound);
		});

		if (File.Exists (Singleton<GameManager> .Instance.GetComponent<TakeScreenshot> ().savedScreenshotPath)) {
			Texture2D polaroidTexture = MiscUtil.LoadPNG (Singleton<GameManager> .Instance.GetComponent<TakeScreenshot> ().savedScreenshotPath);
			polaroidImage.texture = polaroidTexture;

			Sequence mySequence = DOTween.Sequence ();
			mySequence.AppendInterval (i);
			mySequence.Append (polaroid.transform.DOLocalMoveY (-320, i).SetEase (Ease.InOutBack).From ());
			mySequence.AppendCallback (() => {
				polaroid.transform.DOLocalJump (polaroid.transform.localPosition, 4, 3, 0.5f, false).SetDelay (2f).SetLoops (-1);
			});
		}
		else {
			shareButton.GetComponent<Button>().interactable = false;
			polaroid.SetActive (false);
		}
	}
		
	public void OnButtonDailyReward() {
		Singleton<UIManager> .Instance.HideAll ();
		Singleton<UIManager> .Instance.ShowDailyReward ();
	}
		
	public void OnButtonWinPrize() {
		Singleton<UIManager> .Instance.ShowWinPrize ();
	}
		
	public void OnButtonGift() {
		Singleton<GameManager>.Instance.GetComponent<GiftManager> ().RequestFreeGift ();
	}

	public void OnButtonWatchAd() {
		watchAdButton.SetActive (false);
		Singleton<GameManager>.Instance.ShowRewardedAd ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}
		
	public void OnButtonOptions() {
		Singleton<UIManager> .Instance.ShowOptions ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonShare() {
		string savedScreenshotPath = Singleton<GameManager> .Instance.GetComponent<TakeScreenshot>().savedScreenshotPath;
		string message = string.Format ("Scored {0} in #WingyShooters! My best is {1}!", Singleton<GameManager> .Instance.score, Singleton<GameManager> .Instance.bestScore);
		string url = "http://www.studio.example";
		Singleton<GameManager> .Instance.Share (message, savedScreenshotPath, url, string.Empty);
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonReplay() {
		if (Singleton<GameManager> .Instance.score > 300 &&
			PlayerPrefs.GetInt (Constants.PrefKeyIsRatedGame, 0) == 0) {
			Singleton<GameManager> .Instance.shouldAskForRating = true;
		}
		Singleton<UIManager> .Instance.ShowLoading ();
	}
		
	public void OnButtonRate() {
		Singleton<GameManager> .Instance.RateGame ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}
		
	public void OnButtonLeaderboard() {
		Singleton<Prime31.GCManager> .Instance.ShowLeaderBoard ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}
}
