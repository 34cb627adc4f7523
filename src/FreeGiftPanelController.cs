/*
 * Runs the free-gift panel through events. While enabled it listens for "TouchedGiftBox" and
 * "OpenedGiftBox", and its open button only raises "ClickedButtonGiftBox" for another listener to
 * handle. Touching the box hides the open button. Opening it consumes the gift, bursts the awarded
 * coins, and shows the count with a punch followed by an endless pulse. It then reveals Continue
 * and the time left until the next gift.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftPanelController : MonoBehaviour {
    public GameObject numCoinsRewardedContainer;
    public GameObject openGiftButton;
    public GameObject continueButton;
    public GameObject timeLeftText;

    // Use this for initialization
    void Start() {
        UIManager.Instance.ShowCoinStat();
        numCoinsRewardedContainer.SetActive(false);
        openGiftButton.SetActive(true);
        continueButton.SetActive(false);
        timeLeftText.SetActive(false);
    }

    /// <summary>
    /// Listening is tied to the enabled state, so a hidden panel reacts to neither event.
    /// </summary>
    private void OnEnable() {
        EventManager.StartListening("TouchedGiftBox", OnTouchedGiftBox);
        EventManager.StartListening("OpenedGiftBox", OnOpenedGiftBox);
    }

    private void OnDisable() {
        EventManager.StopListening("TouchedGiftBox", OnTouchedGiftBox);
        EventManager.StopListening("OpenedGiftBox", OnOpenedGiftBox);
    }

    private void OnTouchedGiftBox() {
        openGiftButton.SetActive(false);
    }

    private void OnOpenedGiftBox(int numRewardedCoins) {
        GameManager.Instance.GetComponent<GiftManager>().ConsumeFreeGift();

        GameObject particle = Instantiate(UIManager.Instance.fireCrackerParticlePrefab);
        particle.transform.parent = transform;

        UIManager.Instance.BurstCoins(numRewardedCoins);
        numCoinsRewardedContainer.SetActive(true);
        numCoinsRewardedContainer.GetComponentInChildren<Text>().text = string.Format("{0}", numRewardedCoins);
        numCoinsRewardedContainer.transform.DOPunchScale(new Vector3(2, 2, 2), 0.5f, 30, 1.0f);
        // The yoyo loop of -1 repeats forever; its 0.5 s delay lets the 0.5 s punch finish first.
        numCoinsRewardedContainer.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 1)
            .SetDelay(0.5f)
            .SetLoops(-1, LoopType.Yoyo);
        continueButton.SetActive(true);
        timeLeftText.SetActive(true);
        timeLeftText.GetComponent<Text>().text = string.Format("Next Free Gift in {0}",
            GameManager.Instance.GetComponent<GiftManager>().FreeGiftTimeSpanLeft());
    }

    public void OnButtonOpenGiftBox() {
        EventManager.TriggerEvent("ClickedButtonGiftBox");
    }

    public void OnButtonClose() {
        UIManager.Instance.CloseFreeGift();
        UIManager.Instance.ShowGameOver2();
        // A rating prompt is flagged only when the score is above 200 and the rated flag is still
        // 0; a score of exactly 200 does not qualify.
        if (GameManager.Instance.score > 200 && PlayerPrefs.GetInt(Constants.PrefKeyIsRatedGame, 0) == 0) {
            GameManager.Instance.shouldAskForRating = true;
        }
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }
}
