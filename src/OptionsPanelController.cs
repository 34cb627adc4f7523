using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OptionsPanelController : MonoBehaviour {

	public Toggle musicToggle;
	public Toggle remindersToggle;
	public Button rateButton;
	public Button restorePurchasesButton;

	void Start () {
		musicToggle.isOn = PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1) == 1 ? true : false;
		remindersToggle.isOn = PlayerPrefs.GetInt(Constants.PrefKeyNotifications, 0) == 1 ? true : false;

		Singleton<GameManager>.Instance.HideAdmobBannerAd ();
	}

	public void OnButtonCloseOptions() {
		PlayerPrefs.Save ();
		Singleton<UIManager> .Instance.CloseOptions ();
		Singleton<GameManager>.Instance.ShowAdmobBannerAd ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnToggleOptionMusic() {
		PlayerPrefs.SetInt(Constants.PrefKeyMusic, musicToggle.isOn ? 1: 0);
		if (false == musicToggle.isOn) {
			Singleton<SoundManager> .Instance.StopBackgroundMusic ();
		}
		else {
			Singleton<SoundManager> .Instance.ResumeBackgroundMusic ();
		}
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnToggleNotifications() {
		PlayerPrefs.SetInt(Constants.PrefKeyNotifications, remindersToggle.isOn ? 1: 0);
	}

	public void OnButtonRate() {
		Singleton<GameManager> .Instance.RateGame ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonCredits() {
		Singleton<UIManager> .Instance.ShowCredits ();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonRestorePurchases() {
		Singleton<GameManager>.Instance.GetComponent<Purchaser>().RestorePurchases();
		Singleton<SoundManager> .Instance.PlaySfx (Singleton<SoundManager> .Instance.buttonClickSound);
	}

	public void OnButtonPrivacyPolicy() {
		Application.OpenURL ("http://www.studio.example/wingyshooters/privacy_policy.html");
	}
}
