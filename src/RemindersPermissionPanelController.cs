/*
 * Slides the reminder prompt into view and records the player's answer. Both buttons set the asked
 * flag, store whether reminders are on, save preferences at once, then close the panel through the
 * UI manager. Only the OK path registers for notifications.
 */
using UnityEngine;
using DG.Tweening;

public class RemindersPermissionPanelController : MonoBehaviour 
{
    public Transform bkgPanel;

	// Use this for initialization
	void Start () 
    {
        // From() makes 320 the starting height, so the panel drops from there to its placed
        // position with a slight overshoot, and the move sound plays once it lands.
        bkgPanel.DOLocalMoveY(320f, 0.5f)
            .SetEase(Ease.OutBack)
            .From()
            .OnComplete(() =>
            {
                SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonMoveSound);
            });
    }
	
	public void OnButtonOk()
    {
        GameManager.Instance.RegisterForNotifications();
        PlayerPrefs.SetInt(Constants.PrefKeyNotifications, 1);
        PlayerPrefs.SetInt(Constants.PrefKeyIsNotificationPermissionAsked, 1);
        PlayerPrefs.Save();

        UIManager.Instance.CloseRemindersPermission();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);

    }

    public void OnButtonNo()
    {
        PlayerPrefs.SetInt(Constants.PrefKeyNotifications, 0);
        PlayerPrefs.SetInt(Constants.PrefKeyIsNotificationPermissionAsked, 1);
        PlayerPrefs.Save();

        UIManager.Instance.CloseRemindersPermission();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
