/*
 * Runs the rate prompt: the background slides up, and the OK button offers numRewardedCoins. Every
 * exit path goes through OnButtonClose, which closes the panel and clears the GameManager rating
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RatePanelController : MonoBehaviour {

	public Transform bkgPanel;
	public int numRewardedCoins;
	public Text okButtonText;

	void Start () {
		bkgPanel.DOLocalMoveY (-320, 0.5f)
			.SetEase (Ease.OutBack).From ()
			.OnComplete (() => {
				SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonMoveSound);
			});
		// Example: numRewardedCoins 50 shows "OK! +50".
		okButtonText.text = string.Format ("OK! +{0}", numRewardedCoins);
	}

	public void OnButtonOk() {
		// Closing first clears shouldAskForRating before the rating page opens and the coins
		// burst.
		OnButtonClose ();
		GameManager.Instance.RateGame ();
		UIManager.Instance.BurstCoins (numRewardedCoins);
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonLater() {
		OnButtonClose ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonClose() {
		UIManager.Instance.CloseRate ();
		GameManager.Instance.shouldAskForRating = false;
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}
}
