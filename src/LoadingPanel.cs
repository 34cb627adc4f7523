/*
 * Plays the logo transition shown between games and starts the new game while the panel still
 * covers the screen. The logo enters from x 1000, holds, and leaves to x -1000.
 * GameManager.NewGame is then called, and the panel fades out over 1 s before it closes and may
 * show an interstitial ad.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingPanel : MonoBehaviour {
	public Transform logo;
	public GameObject cloudsCurtainPrefab;

	private CloudsCurtain cloudsCurtain;

	void Start () {
		GameManager.Instance.HideAdmobBannerAd ();
		UIManager.Instance.HideAll ();
		AnimateLogo ();
	}

	private void AnimateLogo() {
		Sequence logoSequence = DOTween.Sequence ();
		logo.localPosition = new Vector3 (1000, 0, -600);
		float logoRunDuration = 1f;
		// The moves run as callbacks, so the appended intervals alone set the timing: enter 0–1 s,
		// hold 1–2 s, exit 2–3 s, NewGame at 3 s, fade 3–4 s.
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (0, logoRunDuration).SetEase (Ease.InBack);
			SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonMoveSound);
		});
		logoSequence.AppendInterval (logoRunDuration);
		float delay = 1f;
		logoSequence.AppendInterval (delay);
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (-1000, logoRunDuration).SetEase (Ease.OutBack);
			SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonMoveSound);
		});
		logoSequence.AppendInterval (logoRunDuration);
		logoSequence.AppendCallback (() => {
			GameManager.Instance.NewGame();
		});
		float fadeDuration = 1f;
		logoSequence.AppendCallback (() => {
			this.GetComponent<CanvasGroup>().DOFade(0, fadeDuration).SetEase(Ease.OutBack);
		});
		logoSequence.AppendInterval (fadeDuration);
		logoSequence.OnComplete (() => {
			// Example with numGameOverToShowInterstitialAd 3: an ad is shown on session replays 3,
			// 6, 9 and so on, never on the first replay of a session or the first game ever.
			if (GameManager.Instance.allTimeReplayCount > 1 &&
				GameManager.Instance.sessionReplayCount > 1 &&
				GameManager.Instance.sessionReplayCount % GameManager.Instance.numGameOverToShowInterstitialAd == 0) {
				GameManager.Instance.ShowInterstitialAd();
			}
			UIManager.Instance.CloseLoading ();
		});
	}
}
