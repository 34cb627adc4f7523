/*
 * Shop screen that pauses the game while open, fills in the two store prices when the purchaser is
 * ready, and disables the rewarded-ad button when no ad can be shown. The pause flag seen on
 * opening is kept in pauseState and put back by OnButtonClose, so the two must stay paired. The
 * banner ad is hidden on opening and shown again on closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShopPanelController : MonoBehaviour
{

    public Text removeAdsPriceText;
    public Text coinsPriceText;
    public Button watchAdButton;
    bool pauseState;

    // Use this for initialization
    void Start()
    {

        // Remembered so that closing restores whatever pause state the game had, rather than
        // always unpausing.
        pauseState = GameManager.Instance.isPaused;
        GameManager.Instance.isPaused = true;

        UIManager.Instance.ShowCoinStat();


        bool isInitialized = GameManager.Instance.GetComponent<Purchaser>().IsInitialized();
        if (isInitialized)
        {
            // Update item prices
            Product itemProdRemoveAds = GameManager.Instance.GetComponent<Purchaser>().GetProduct(Purchaser.kProductIDRemoveAds);
            string priceRemoveAds = itemProdRemoveAds.metadata.localizedPrice.ToString();
            // The symbol comes from the remove-ads product and is reused for the coins price
            // below.
            string currencySymbol = MiscUtil.GetCurrencySymbol(itemProdRemoveAds.metadata.isoCurrencyCode);
            removeAdsPriceText.text = string.Format("{0} {1}", currencySymbol, priceRemoveAds);


            Product itemProdBuyCoins = GameManager.Instance.GetComponent<Purchaser>().GetProduct(Purchaser.kProductIDBuyCoins);
            string priceBuyCoins = itemProdBuyCoins.metadata.localizedPrice.ToString();
            coinsPriceText.text = string.Format("{0} {1}", currencySymbol, priceBuyCoins);
        }
        else
        {
            // Without an initialized store there is no product metadata, so both prices show as
            // unavailable.
            removeAdsPriceText.text = "N/A";
            coinsPriceText.text = "N/A";
        }


        bool isRewardedAvailable = GameManager.Instance.IsRewardedAdAvailable();
        if (!isRewardedAvailable)
        {
            // This is checked only when the shop opens, so the button stays disabled for the
            // panel's lifetime even if an ad loads later.
            watchAdButton.interactable = false;
            watchAdButton.GetComponent<RawImage>().color = Color.gray;
        }

        GameManager.Instance.HideAdmobBannerAd();
    }

    public void OnButtonRemoveAds()
    {
        GameManager.Instance.GetComponent<Purchaser>().BuyProductID(Purchaser.kProductIDRemoveAds);
        // Closes straight after the purchase request, which also restores the pause state and the
        // banner; buying coins keeps the shop open instead.
        OnButtonClose();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonBuyCoins()
    {
        GameManager.Instance.GetComponent<Purchaser>().BuyProductID(Purchaser.kProductIDBuyCoins);
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonWatchAd()
    {
        GameManager.Instance.ShowRewardedAd();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);
    }

    public void OnButtonClose()
    {
        UIManager.Instance.CloseShop();
        GameManager.Instance.ShowAdmobBannerAd();
        SoundManager.Instance.PlaySfx(SoundManager.Instance.buttonClickSound);

        GameManager.Instance.isPaused = pauseState;
    }
}
