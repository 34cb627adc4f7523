/*
 * Offers a revive after a loss. A countdown, 9 by default, ticks once a second and calls GameOver2
 * when it reaches zero. The player can pay coins, a third of the score with a minimum of 3, or
 * watch a rewarded video. Both paths cancel the countdown before reviving. The two buttons pop in
 * one after the other.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GameOver1PanelController : MonoBehaviour {
    public Text countDownText;
    public GameObject useCoinsButton;
    public Text useCoinsButtonText;
    public GameObject watchAdButton;

    public int numCountDown = 9;
    private int numCoinsToRevive;

    // Use this for initialization
    void Start() {
        UIManager.Instance.ShowCoinStat();
        countDownText.text = "" + numCountDown;

        var numCoinsToReviveMin = 3;
        // Integer division: a score of 20 costs 6 coins, while a score of 7 gives 2, which is
        // raised to the minimum of 3.
        numCoinsToRevive = GameManager.Instance.score / 3;
        numCoinsToRevive = numCoinsToRevive > numCoinsToReviveMin ? numCoinsToRevive : numCoinsToReviveMin;
        useCoinsButtonText.text = string.Format("Yes, Use {0} coins", numCoinsToRevive);

        // The first tick comes after one second, so the starting number stays visible for a full
        // second.
        InvokeRepeating("CountDown", 1.0f, 1.0f);


        ShowButtons();
    }

    private void ShowButtons() {
        useCoinsButton.SetActive(false);
        watchAdButton.SetActive(false);

        // Both buttons start hidden. The coins button scales up from 0 over 0.25 s with OutBack,
        // then a callback plays a pop and shows and blinks the ad button. The ad button then
        // scales in the same way, followed by a second pop.
        Sequence seq = DOTween.Sequence();
        var popTime = 0.25f;

        useCoinsButton.SetActive(true);
        seq.Append(useCoinsButton.transform.
            DOScale(0, popTime).SetEase(Ease.OutBack).From());
        seq.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.popSound);
            watchAdButton.SetActive(true);
            watchAdButton.GetComponent<BlinkingButton>().StartBlinking();
        });
        seq.Append(watchAdButton.transform.
            DOScale(0, popTime).SetEase(Ease.OutBack).From());
        seq.AppendCallback(() => {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.popSound);
        });
    }

    public void OnButtonUseCoinsToContinue() {
        var numCoins = GameManager.Instance.numCoins;
        if (numCoins >= numCoinsToRevive) {
            CancelInvoke("CountDown"); // prevent the bug when the Count down ended.

            GameManager.Instance.numCoins -= numCoinsToRevive;
            UIManager.Instance.UpdateCoinScore();
            GameManager.Instance.ReviveGame();
            UIManager.Instance.CloseGameOver1();
        }
        else {
            // The scale is reset before punching, so repeated presses with too few coins start
            // from the same size.
            UIManager.Instance.numCoinsText.transform.localScale = Vector3.one;
            UIManager.Instance.numCoinsText.transform.DOPunchScale(new Vector3(2, 2, 2), 0.5f, 10, 1.0f);
            SoundManager.Instance.PlaySfx(SoundManager.Instance.uhohSound);
        }
    }

    public void OnButtonWatchAdToContinue() {
        ShowRewardedAd();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    void CountDown() {
        numCountDown--;
        countDownText.text = "" + numCountDown;
        SoundManager.Instance.PlaySfx(SoundManager.Instance.countSound);

        // With the default of 9, the ninth tick reaches 0 and hands over to GameOver2.
        if (numCountDown == 0 || numCountDown < 0) {
            CancelInvoke("CountDown"); // prevent the bug when the Count down ended.

            GameManager.Instance.GameOver2();
        }
    }

    public void ShowRewardedAd() {
        // The ad plays only when the "rewardedVideo" placement is ready and the player is not
        // premium; otherwise nothing happens and the countdown keeps running.
        if (Advertisement.IsReady("rewardedVideo") && PlayerPrefs.GetInt(Constants.PrefKeyIsPremium, 0) == 0) {
            CancelInvoke("CountDown"); // prevent the bug when the Count down ended.

            var options = new ShowOptions { resultCallback = HandleRewardedAdShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// A finished video revives the game; a skipped or failed video starts a new game instead. The
    /// countdown was already cancelled before the ad was shown.
    /// </summary>
    void HandleRewardedAdShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                Debug.Log("Video completed. Offer a reward to the player.");
                UIManager.Instance.CloseGameOver1();
                GameManager.Instance.ReviveGame();
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                GameManager.Instance.NewGame();
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                GameManager.Instance.NewGame();
                break;
        }
    }
}
