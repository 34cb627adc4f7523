/*
 * Purchase confirmation for ad removal that hides the banner when it appears and closes itself
 * through the UI manager on claim.
 */
using UnityEngine;

public class ThankYouPurchasingRemoveAdsPanelController : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        GameManager.Instance.HideAdmobBannerAd();
	}
	

    public void OnButtonClaimPurchase()
    {
        UIManager.Instance.CloseThankYouPurchasingRemoveAds();
    }
}
