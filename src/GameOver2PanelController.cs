/*
 * Builds the game-over screen: the score and best-score lines, one set of reward or prompt buttons
 * in the middle, and the bottom bar with a screenshot polaroid. Start runs once: it fills the
 * score text, lays out the middle buttons, then the best-score line, then slides in the bottom
 * bar. The middle buttons depend on GameManager counters, saved PlayerPrefs flags, the
 * daily-reward and gift managers and ad readiness. Two PlayerPrefs flags persist between game
 * overs, so a "time left" label appears once after each reward is claimed and randomly after that.
 * The remaining public methods are button handlers that hand off to the UIManager, GameManager,
 * GCManager and SoundManager singletons.
 */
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
		UIManager.Instance.ShowCoinStat ();

		scoreText.text = "Score: " + GameManager.Instance.score;

		ShowMiddleButtons ();

		// Compares against the saved best score, not GameManager.bestScore, as ShowMiddleButtons
		// does. Only a strictly higher score counts: a score equal to the saved best shows the
		// plain "Best" line.
		int prefsBestScore = PlayerPrefs.GetInt (Constants.PrefKeyBestScore, 0);
		if (GameManager.Instance.score > prefsBestScore) {
			GameManager.Instance.bestScore = GameManager.Instance.score;
			bestScoreText.text = "New High Score: " + GameManager.Instance.bestScore;
			bestScoreText.color = Color.yellow;
			SoundManager.Instance.PlaySfx (SoundManager.Instance.highscoreApplauseSound);
			UIManager.Instance.UpdateBestScore ();
		}
		else {
			bestScoreText.text = "Best: " + GameManager.Instance.bestScore;
			bestScoreText.color = Color.white;
		}

		ShowBottomButtons ();
	}

	/// <summary>
	/// Hides every middle element, then turns some back on. A rating prompt excludes all the
	/// others. Otherwise at most one of daily reward, win prize or a daily-reward label appears,
	/// plus the watch-ad button, plus either the free-gift button or its label.
	/// </summary>
	private void ShowMiddleButtons() {
		dailyRewardButton.SetActive (false);
		dailyRewardTimeLeftLabel.SetActive (false);
		winPrizeButton.SetActive (false);
		watchAdButton.SetActive (false);
		freeGiftButton.SetActive (false);
		freeGiftTimeLeftLabel.SetActive (false);
		rateButton.SetActive (false);

		// The daily-reward flag defaults to 1 and the free-gift flag to 0. On the very first game
		// over, the gift label is therefore forced on, while the daily-reward label only has its
		// 50% chance.
		bool isShownDailyRewardTimeLeft = PlayerPrefs.GetInt (Constants.PrefKeyIsShownDailyRewardTimeLeft, 1) == 1 ? true : false;
		bool isShownFreeGiftTimeLeft = PlayerPrefs.GetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 0) == 1 ? true : false;
		int prefsBestScore = PlayerPrefs.GetInt (Constants.PrefKeyBestScore, 0);
		bool isHighScore = GameManager.Instance.score > prefsBestScore ? true : false;
		bool isDailyRewardAvailable = GameManager.Instance.GetComponent<DailyRewardManager> ().IsDailyRewardAvailable ();
		bool canWinPrize = GameManager.Instance.numCoins >= GameManager.Instance.numCoinsToWinPrize ? true : false;
		bool canFreeGift = GameManager.Instance.GetComponent<GiftManager> ().IsFreeGiftAvailable ();
		bool canWatchAd = Advertisement.IsReady ("video");

		// Example: allTimeReplayCount 11 with score 250 and saved best 200 gives true through the
		// high-score path. Any score above 300 also gives true. With a replay count of 10 or less
		// it is always false.
		bool shouldAskForRating = GameManager.Instance.allTimeReplayCount > 10 && (isHighScore || GameManager.Instance.score > 300);

		// Shown buttons pop in one after another once a 0.75 s pause ends, each scaling up from 0
		// over 0.25 s with a pop sound. For example, daily reward plus free gift pop at 1.0 s and
		// 1.25 s. The rate button is not part of this sequence.
		Sequence mySequence = DOTween.Sequence();
		mySequence.AppendInterval (0.75f);
		float duration = 0.25f;
		if (shouldAskForRating) {
			rateButton.SetActive (true);
			rateButton.GetComponent<BlinkingButton>().StartBlinking ();
		}
		else {
			string dailyRewardTimeLeft = GameManager.Instance.GetComponent<DailyRewardManager> ().DailyRewardTimeSpanLeft();
			// Uses the includeInactive overload because the label was just deactivated, so an
			// active-only search could miss its Text.
			dailyRewardTimeLeftLabel.GetComponentInChildren<Text>(true).text = string.Format("Next Daily Reward in {0}", dailyRewardTimeLeft);
			if (isDailyRewardAvailable) {
				dailyRewardButton.SetActive (true);
				// A reward button blinks only when no ad is ready, because the watch-ad button
				// always blinks and takes that role.
				if (!canWatchAd) {
					dailyRewardButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (dailyRewardButton.transform.DOScale (0f, duration).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					SoundManager.Instance.PlaySfx (SoundManager.Instance.popSound);}
				);
				// Clearing the flag makes the daily-reward label appear once, without the coin
				// flip, on the next game over where the reward is not yet available.
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownDailyRewardTimeLeft, 0);
				PlayerPrefs.Save ();
			}
			else if (canWinPrize) {
				winPrizeButton.SetActive (true);
				if (!canWatchAd) {
					winPrizeButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (winPrizeButton.transform.DOScale (0f, duration).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					SoundManager.Instance.PlaySfx (SoundManager.Instance.popSound);}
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

			// The ad button is offered only when no daily reward and no free gift are waiting, so
			// it never competes with those buttons.
			if (canWatchAd && !isDailyRewardAvailable && !canFreeGift) {
				watchAdButton.SetActive (true);
				watchAdButton.GetComponent<BlinkingButton>().StartBlinking ();
				mySequence.Append (watchAdButton.transform.DOScale (0f, duration).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					SoundManager.Instance.PlaySfx (SoundManager.Instance.popSound);}
				);
			}

			if (canFreeGift) {
				freeGiftButton.SetActive (true);
				// The gift blinks only when no other highlighted button is active and no ad is
				// ready.
				if (!dailyRewardButton.activeSelf && !winPrizeButton.activeSelf && !canWatchAd) {
					freeGiftButton.GetComponent<BlinkingButton>().StartBlinking ();
				}
				mySequence.Append (freeGiftButton.transform.DOScale (0f, duration).SetEase (Ease.InExpo).From ());
				mySequence.AppendCallback (() => {
					SoundManager.Instance.PlaySfx (SoundManager.Instance.popSound);}
				);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 0);
				PlayerPrefs.Save ();
			}
			else if (!isShownFreeGiftTimeLeft || Random.value < 0.5) {
				freeGiftTimeLeftLabel.SetActive (true);
				string freeGiftTimeLeft = GameManager.Instance.GetComponent<GiftManager> ().FreeGiftTimeSpanLeft();
				freeGiftTimeLeftLabel.GetComponentInChildren<Text>().text = string.Format("Next Free Gift in {0}", freeGiftTimeLeft);
				PlayerPrefs.SetInt (Constants.PrefKeyIsShownFreeGiftTimeLeft, 1);
				PlayerPrefs.Save ();
			}
		}
	}

	private void ShowBottomButtons() {
		float duration = 0.25f;
		// From() moves the group from local y -320 to its current position, so the layout position
		// in the scene is the resting place.
		bottomButtonsGroup.DOLocalMoveY (-320, duration).SetEase (Ease.InExpo).From ().OnComplete (() => {
			SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonMoveSound);
		});

		// The polaroid appears only when a screenshot file exists. Otherwise sharing is disabled,
		// because OnButtonShare sends that same path.
		if (File.Exists (GameManager.Instance.GetComponent<TakeScreenshot> ().savedScreenshotPath)) {
			Texture2D polaroidTexture = MiscUtil.LoadPNG (GameManager.Instance.GetComponent<TakeScreenshot> ().savedScreenshotPath);
			polaroidImage.texture = polaroidTexture;

			Sequence mySequence = DOTween.Sequence ();
			mySequence.AppendInterval (duration);
			mySequence.Append (polaroid.transform.DOLocalMoveY (-320, duration).SetEase (Ease.InOutBack).From ());
			mySequence.AppendCallback (() => {
				// Once the polaroid has slid in, it makes three small hops in place over 0.5 s on
				// an endless loop, with a 2 s delay before it starts.
				polaroid.transform.DOLocalJump (polaroid.transform.localPosition, 4, 3, 0.5f, false).SetDelay (2f).SetLoops (-1);
			});
		}
		else {
			shareButton.GetComponent<Button>().interactable = false;
			polaroid.SetActive (false);
		}
	}
		
	public void OnButtonDailyReward() {
		UIManager.Instance.HideAll ();
		UIManager.Instance.ShowDailyReward ();
	}
		
	public void OnButtonWinPrize() {
		UIManager.Instance.ShowWinPrize ();
	}
		
	public void OnButtonGift() {
		GameManager.Instance.GetComponent<GiftManager> ().RequestFreeGift ();
	}

	public void OnButtonWatchAd() {
		// The button is hidden before the ad is requested, so it cannot be tapped again on this
		// screen.
		watchAdButton.SetActive (false);
		GameManager.Instance.ShowRewardedAd ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}
		
	public void OnButtonOptions() {
		UIManager.Instance.ShowOptions ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonShare() {
		string savedScreenshotPath = GameManager.Instance.GetComponent<TakeScreenshot>().savedScreenshotPath;
		string message = string.Format ("Scored {0} in #WingyShooters! My best is {1}!", GameManager.Instance.score, GameManager.Instance.bestScore);
		string url = "http://www.studio.example";
		GameManager.Instance.Share (message, savedScreenshotPath, url, string.Empty);
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonReplay() {
		// Sets the GameManager rating flag only for scores above 300, and only while the saved
		// rated flag is still 0.
		if (GameManager.Instance.score > 300 &&
			PlayerPrefs.GetInt (Constants.PrefKeyIsRatedGame, 0) == 0) {
			GameManager.Instance.shouldAskForRating = true;
		}
		UIManager.Instance.ShowLoading ();
	}
		
	public void OnButtonRate() {
		GameManager.Instance.RateGame ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}
		
	public void OnButtonLeaderboard() {
		GCManager.Instance.ShowLeaderBoard ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}
}
