/*
 * Shows the application version on the credits panel, and closes the panel with a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanelController : MonoBehaviour {
    public Text versionText;

    private void Start() {
        versionText.text = string.Format("Version {0}", Application.version);
    }

    public void OnButtonClose() {
        UIManager.Instance.CloseCredits();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
