/*
 * Purchase confirmation for coins: it hides the banner while shown and, on claim, closes itself
 * and asks the UI manager to burst 1000 coins.
 */
using UnityEngine;

public class ThankYouPurchasingCoinsPanelController : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        GameManager.Instance.HideAdmobBannerAd();
    }
	
	public void OnButtonClaimPurchase()
    {
        UIManager.Instance.CloseThankYouPurchasingCoins();
        UIManager.Instance.BurstCoins(1000);
    }
}
