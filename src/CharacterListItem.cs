/*
 * Drives one entry of a character selection list. Start shows the select or buy button according
 * to isUnlocked, fills the price label from the Purchaser's product when in-app purchasing is
 * ready, attaches a stopped Rotator to the model, and focuses the entry whose itemIndex matches
 * the selected player index. SetFocus enlarges the model, moves it forward, shows the right
 * buttons and picks a grayscale or normal shader. Select stores the player id and starts a new
 * game, buy hands the id to the Purchaser, and Unlock plays effects and records the unlock in
 * PlayerPrefs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class CharacterListItem : MonoBehaviour {
    public Text nameText;
    public Button selectButton;
    public Button buyButton;
    public Text priceText;
    public Transform modelContainer;
    public Shader normalShader;
    public Shader grayscaleShader;

    /// <summary>
    /// These hidden fields are read by Start, so they must be assigned before Start runs.
    /// </summary>
    [HideInInspector] public GameObject playerModel;
    [HideInInspector] public int itemIndex;
    [HideInInspector] public bool isUnlocked;
    [HideInInspector] public string playerId;
    [HideInInspector] public bool isInAppPurchase;

    // Use this for initialization
    private void Start() {
        // The model goes to layer 5 here; locked models that can be bought are moved again to
        // layer 14 further down.
        MiscUtil.SetLayer(playerModel, 5, true);
        if (isUnlocked) {
            selectButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
        }
        else {
            selectButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);

            if (isInAppPurchase) {
                if (GameManager.Instance.GetComponent<Purchaser>().IsInitialized()) {
                    Product product = GameManager.Instance.GetComponent<Purchaser>().GetProduct(playerId);
                    // A null product gives empty strings for both price and currency, so the label
                    // shows only the single space from the format string.
                    var priceText = product == null
                        ? string.Empty
                        : product.metadata.localizedPrice.ToString();
                    var currencyCode = product == null
                        ? string.Empty
                        : MiscUtil.GetCurrencySymbol(product.metadata.isoCurrencyCode);
                    buyButton.interactable = true;
                    this.priceText.text = string.Format("{0} {1}", currencyCode, priceText);
                }
                else {
                    // Before the Purchaser is initialized the label reads "Buy"; OnIAPInitialized,
                    // subscribed at the end of Start, replaces it once the product data arrives.
                    this.priceText.text = "Buy";
                }

                MiscUtil.SetLayer(playerModel, 14, true);
            }
            else {
                // Locked characters that cannot be bought get a disabled, grey button labelled
                // "Locked".
                buyButton.interactable = false;
                buyButton.transform.GetComponent<RawImage>().color = Color.gray;
                this.priceText.text = "Locked";
            }
        }

        MiscUtil.DestroyChildrenComponent(playerModel.transform, typeof(MonoBehaviour));

        // Add rotator component
        var rotator = playerModel.AddComponent<Rotator>();
        rotator.speed = 0.25f;
        // The rotator starts stopped; SetKeepRotating starts or stops it later.
        rotator.StopRotating();

        int playerIndex = GameManager.Instance.GetSelectedPlayerIndex();
        if (itemIndex == playerIndex) {
            SetFocus(true);
        }
        else {
            SetFocus(false);
        }

        GameManager.Instance.GetComponent<Purchaser>().OnIAPInitialized += OnIAPInitialized;
    }

    private void OnDisable() {
        // The null check covers the case where the GameManager instance no longer exists when this
        // item is disabled.
        if (GameManager.Instance != null) {
            GameManager.Instance.GetComponent<Purchaser>().OnIAPInitialized -= OnIAPInitialized;
        }
    }

    /// <summary>
    /// All three widgets are first switched with the flag, then a focused entry shows exactly one
    /// of select or buy, depending on isUnlocked; an unfocused entry hides the name and both
    /// buttons. Locked models are grayscale whether or not they are focused. Focus doubles the
    /// model scale (2 against 1), moves the container from z -200 to -400, and plays the count
    /// sound.
    /// </summary>
    public void SetFocus(bool enable) {
        nameText.gameObject.SetActive(enable);
        selectButton.gameObject.SetActive(enable);
        buyButton.gameObject.SetActive(enable);
        if (!isUnlocked) {
            if (enable) {
                selectButton.gameObject.SetActive(false);
                buyButton.gameObject.SetActive(true);
            }

            MiscUtil.SetChildrenShader(playerModel, grayscaleShader);
        }
        else {
            if (enable) {
                selectButton.gameObject.SetActive(true);
                buyButton.gameObject.SetActive(false);
            }

            MiscUtil.SetChildrenShader(playerModel, normalShader);
        }


        var scale = enable ? 2f : 1f;
        playerModel.transform.localScale = new Vector3(scale, scale, scale);
        modelContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, enable ? -400 : -200);
        if (enable) {
            SoundManager.Instance.PlaySfx(SoundManager.Instance.countSound);
        }
    }

    public void SetKeepRotating(bool enable) {
        if (enable) {
            if (playerModel.GetComponent<Rotator>() != null) {
                playerModel.GetComponent<Rotator>().StartRotating(false, true, false);
            }
        }
        else {
            if (playerModel.GetComponent<Rotator>() != null) {
                playerModel.GetComponent<Rotator>().StopRotating();
            }
        }
    }

    /// <summary>
    /// Does nothing for a locked character; otherwise the id is saved immediately, before NewGame
    /// is called.
    /// </summary>
    public void OnSelectButton() {
        if (isUnlocked) {
            PlayerPrefs.SetString(Constants.PrefKeySeletedPlayerId, playerId);
            PlayerPrefs.Save();

            GameManager.Instance.NewGame();

            SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
        }
    }

    public void OnBuyButton() {
        if (!isUnlocked) {
            GameManager.Instance.GetComponent<Purchaser>().BuyProductID(playerId);
            Debug.Log(playerId);
        }
    }

    /// <summary>
    /// The punch rotation (2 s) and punch scale (1 s) are joined so they start together. The unlock
    /// is stored as the int 1 under the playerId key, and the buttons and shader are switched here
    /// directly.
    /// </summary>
    public void Unlock() {
        GameObject particle = Instantiate(UIManager.Instance.fireCrackerParticlePrefab);
        particle.transform.parent = transform;

        Sequence seq = DOTween.Sequence();
        seq.Append(playerModel.transform.DOPunchRotation(new Vector3(0, 200, 0), 2, 10, 1.0f));
        seq.Join(playerModel.transform.DOPunchScale(new Vector3(1, 1, 1), 1, 10, 1.0f));

        MiscUtil.SetChildrenShader(playerModel, normalShader);
        buyButton.gameObject.SetActive(false);
        selectButton.gameObject.SetActive(true);

        PlayerPrefs.SetInt(playerId, 1);
        PlayerPrefs.Save();

        SoundManager.Instance.PlaySfx(SoundManager.Instance.unlockSound);
    }

    /// <summary>
    /// Does nothing for unlocked items or when no product is found. Unlike Start, this shows the
    /// raw ISO currency code, not the symbol from MiscUtil.GetCurrencySymbol.
    /// </summary>
    private void OnIAPInitialized() {
        if (!isUnlocked) {
            Product product = GameManager.Instance.GetComponent<Purchaser>().GetProduct(playerId);
            if (product == null) {
                return;
            }
            priceText.text = string.Format("{0} {1}", product.metadata.isoCurrencyCode,
                product.metadata.localizedPrice.ToString());
        }
    }
}
