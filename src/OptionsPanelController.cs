/*
 * Backs the options panel. Its toggles mirror PlayerPrefs keys for music and reminders, and its
 * buttons forward rating, credits and restore-purchase requests. The banner ad is hidden while the
 * panel is open and shown again on close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OptionsPanelController : MonoBehaviour {

	public Toggle musicToggle;
	public Toggle remindersToggle;
	public Button rateButton;
	public Button restorePurchasesButton;

	void Start () {
		// Music defaults to on and reminders to off when no value is saved.
		musicToggle.isOn = PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1) == 1 ? true : false;
		remindersToggle.isOn = PlayerPrefs.GetInt(Constants.PrefKeyNotifications, 0) == 1 ? true : false;

		GameManager.Instance.HideAdmobBannerAd ();
	}

	public void OnButtonCloseOptions() {
		// The toggle handlers only SetInt, so closing is the point where the values are written to
		// disk.
		PlayerPrefs.Save ();
		UIManager.Instance.CloseOptions ();
		GameManager.Instance.ShowAdmobBannerAd ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnToggleOptionMusic() {
		// The music setting is saved before playback changes, so the stored value always matches
		// what the toggle shows.
		PlayerPrefs.SetInt(Constants.PrefKeyMusic, musicToggle.isOn ? 1: 0);
		if (false == musicToggle.isOn) {
			SoundManager.Instance.StopBackgroundMusic ();
		}
		else {
			SoundManager.Instance.ResumeBackgroundMusic ();
		}
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnToggleNotifications() {
		PlayerPrefs.SetInt(Constants.PrefKeyNotifications, remindersToggle.isOn ? 1: 0);
	}

	public void OnButtonRate() {
		GameManager.Instance.RateGame ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonCredits() {
		UIManager.Instance.ShowCredits ();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonRestorePurchases() {
		GameManager.Instance.GetComponent<Purchaser>().RestorePurchases();
		SoundManager.Instance.PlaySfx (SoundManager.Instance.buttonClickSound);
	}

	public void OnButtonPrivacyPolicy() {
		Application.OpenURL ("http://www.studio.example/wingyshooters/privacy_policy.html");
	}
}
