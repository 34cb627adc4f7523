/*
 * Shows the startup logo: it slides in from x 1000, holds for 2 s, slides out to x -1000, and
 * after about 4 s tells SceneLoader to switch to scene index 1.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingScene : MonoBehaviour {

	public Transform logo;

	void Start () {
		Sequence logoSequence = DOTween.Sequence ();
		logo.localPosition = new Vector3 (1000, 0, -600);
		float logoRunDuration = 1f;
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (0, logoRunDuration).SetEase (Ease.InBack);
		});
		logoSequence.AppendInterval (logoRunDuration);
		float delay = 2f;
		logoSequence.AppendInterval (delay);
		logoSequence.AppendCallback (() => {
			logo.DOLocalMoveX (-1000, logoRunDuration).SetEase (Ease.OutBack);
		});
		logoSequence.AppendInterval (logoRunDuration);
		logoSequence.OnComplete (() => {
			this.GetComponent<SceneLoader>().SwitchToScene(1);

		});
	}
}
