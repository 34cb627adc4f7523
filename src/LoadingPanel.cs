using UnityEngine;
using DG.Tweening;

public class LoadingPanel : MonoBehaviour {
	public Transform logo;
	public GameObject cloudsCurtainPrefab;

	private CloudsCurtain cloudsCurtain;

	void Start () {
		Singleton<GameManager>.Instance.HideAdmobBannerAd ();
		Singleton<UIManager>.Instance.HideAll ();
		AnimateLogo ();
	}

	private void AnimateLogo() {
		Sequence logoSequence = DOTween.Sequence ();
		logo.localPosition = new Vector3 (1000, 0, -600);
		float logoRunDuration = 1f;
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (0, logoRunDuration).SetEase (Ease.InBack);
			Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonMoveSound);
		});
		logoSequence.AppendInterval (logoRunDuration);
		float delay = 1f;
		logoSequence.AppendInterval (delay);
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (-1000, logoRunDuration).SetEase (Ease.OutBack);
			Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonMoveSound);
		});
		logoSequence.AppendInterval (logoRunDuration);
		logoSequence.AppendCallback (() => {
			Singleton<GameManager>.Instance.NewGame();
		});
		float fadeDuration = 1f;
		logoSequence.AppendCallback (() => {
			this.GetComponent<CanvasGroup>().DOFade(0, fadeDuration).SetEase(Ease.OutBack);
		});
		logoSequence.AppendInterval (fadeDuration);
		logoSequence.OnComplete (() => {
			if (Singleton<GameManager>.Instance.allTimeReplayCount > 1 &&
				Singleton<GameManager>.Instance.sessionReplayCount > 1 &&
				Singleton<GameManager>.Instance.sessionReplayCount % Singleton<GameManager>.Instance.numGameOverToShowInterstitialAd == 0) {
				Singleton<GameManager>.Instance.ShowInterstitialAd();
			}
			Singleton<UIManager>.Instance.CloseLoading ();
		});
	}
}
