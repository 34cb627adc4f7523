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
				Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonMoveSound);
			});
		okButtonText.text = string.Format ("OK! +{0}", numRewardedCoins);
	}

	public void OnButtonOk() {
		OnButtonClose ();
		Singleton<GameManager> .Instance.RateGame ();
		Singleton<UIManager> .Instance.BurstCoins (numRewardedCoins);
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonLater() {
		OnButtonClose ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonClose() {
		Singleton<UIManager> .Instance.CloseRate ();
		Singleton<GameManager> .Instance.shouldAskForRating = false;
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}
}
