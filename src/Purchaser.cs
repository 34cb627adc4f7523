using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

/*
 * Purchaser class handle the in app purchase managements
 * Methods:
 *      void Start()                                : Initialize purchasing 
 *      void InitializePurchasing()                 : Create a store controller to manage iaps
 *      bool IsInitialized()                        : Pre-checks   
 *      
 *      void BuyProductID(string)                   : Handle buy product id once store is initialize   
 *      Product GetProduct(string)                  : Get an available product once store is initialize
 *      void RestorePurchases()                     : Handle restore purchases once store is initialize
 *      
 *      IStoreListener Implementations
 *      void OnInitialized()
 *      void OnInitializeFailed()
 *      PurchaseProcessingResult ProcessPurchase()
 *      void OnPurchaseFailed()
 *  
 */
public class Purchaser : MonoBehaviour, IStoreListener
{
    // declare public delegates
    public delegate void IAPInitialized();
    public event IAPInitialized OnIAPInitialized;

    public delegate void IAPPurchasedRemoveAdsSuccessfully();
    public event IAPPurchasedRemoveAdsSuccessfully OnIAPPurchasedRemoveAdsSuccessfully;

    public delegate void IAPPurchasedUnlockSuccessfully(string playerId);
    public event IAPPurchasedUnlockSuccessfully OnIAPPurchasedUnlockSuccessfully;

    public delegate void IAPPurchasedCoinsSuccessfully();
    public event IAPPurchasedCoinsSuccessfully OnIAPPurchasedCoinsSuccessfully;

    //static product ids
    public static string kProductIDRemoveAds = "com.alvino.wingy.shooters.removeads";
    public static string kProductIDBuyCoins = "com.alvino.wingy.shooters.coins";

    public static string kProductIDApacheWS = "com.alvino.wingy.shooters.apachews";
    public static string kProductIDJetFighterWS = "com.alvino.wingy.shooters.jetws";
    public static string kProductIDBalloonWS= "com.alvino.wingy.shooters.balloonws";
    public static string kProductIDBlimpWS = "com.alvino.wingy.shooters.blimpws";
    
    //apple product ids
    private static string kProductNameAppleRemoveAds = "com.alvino.wingy.shooters.removeads";
    private static string kProductNameAppleBuyCoins = "com.alvino.wingy.shooters.coins";
    private static string kProductNameAppleApacheFW = "com.alvino.wingy.shooters.apachews";
    private static string kProductNameAppleJetFighterWS = "com.alvino.wingy.shooters.jetws";
    private static string kProductNameAppleBalloonWS = "com.alvino.wingy.shooters.balloonws";
    private static string kProductNameAppleBlimpWS = "com.alvino.wingy.shooters.blimpws";

    //google play product ids
    private static string kProductNameGooglePlayRemoveAds = "com.alvino.wingy.shooters.removeads";
    private static string kProductNameGooglePlayBuyCoins = "com.alvino.wingy.shooters.coins";
    private static string kProductNameGooglePlayApacheFW = "com.alvino.wingy.shooters.apachews";
    private static string kProductNameGooglePlayJetFighterWS = "com.alvino.wingy.shooters.jetws";
    private static string kProductNameGooglePlayBalloonWS = "com.alvino.wingy.shooters.balloonws";
    private static string kProductNameGooglePlayBlimpWS = "com.alvino.wingy.shooters.blimpws";
    
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        //If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            //... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //    [Information]
        //
        //    -Consumable: consumable items, can be purchased multiple times and they will stack.e.g.coins, food, clothing.
        //
        //    -Non - consumable: non - consumable items, once purchased are stored by the app store and can be restored if the user loses it.e.g.remove ads, unlock levels
        //
        //    -Subscription: subscription - based items, provides access to protected resources based on recurring payments.e.g.a monthly access newspaper

        //buy coins
        builder.AddProduct(kProductIDBuyCoins, ProductType.Consumable, new IDs {
            {kProductNameAppleBuyCoins, AppleAppStore.Name},
            {kProductNameGooglePlayBuyCoins, GooglePlay.Name},
        });

        //remove ads
        builder.AddProduct(kProductIDRemoveAds, ProductType.NonConsumable, new IDs {
            {kProductNameAppleRemoveAds, AppleAppStore.Name},
            {kProductNameGooglePlayRemoveAds, GooglePlay.Name},
        });

        //Apache Water Seeker
        builder.AddProduct(kProductIDApacheWS, ProductType.NonConsumable, new IDs
        {
            {kProductNameAppleApacheFW, AppleAppStore.Name},
            {kProductNameGooglePlayApacheFW, GooglePlay.Name},
        });

        //Jet Fighter Water Seeker
        builder.AddProduct(kProductIDJetFighterWS, ProductType.NonConsumable, new IDs
        {
            {kProductNameAppleJetFighterWS, AppleAppStore.Name},
            {kProductNameGooglePlayJetFighterWS, GooglePlay.Name},
        });


        //Balloon Water Seeker
        builder.AddProduct(kProductIDBalloonWS, ProductType.NonConsumable, new IDs
        {
            {kProductNameAppleBalloonWS, AppleAppStore.Name},
            {kProductNameGooglePlayBalloonWS, GooglePlay.Name},
        });

        //Blimp Water Seeker
        builder.AddProduct(kProductIDBlimpWS, ProductType.NonConsumable, new IDs
        {
            {kProductNameAppleBlimpWS, AppleAppStore.Name},
            {kProductNameGooglePlayBlimpWS, GooglePlay.Name},
        });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }



    public bool IsInitialized()
    {
        //Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductID(string productId)
    {
        //BuyProductID fetches a product by ID and initiates a purchase asynchronously.
        try
        {
            if (IsInitialized())
            {
                //Search for the specific product globally via id anyway
                Product product = m_StoreController.products.WithID(productId);

                //If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    #region GET PRODUCT BY PRODUCT ID
    public Product GetProduct(string productId)
    {
        //GetProduct fetches a product by ID if it is available for purchase.
        try
        {
            if (IsInitialized())
            {
                //Search for the specific product globally via id anyway
                Product product = m_StoreController.products.WithID(productId);

                //If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    return product;
                }
                else
                {
                    Debug.Log("GetProductPrice: FAIL. Either is not found or is not available for purchase");
                    return null;
                }
            }
            else
            {
                Debug.Log("GetProductPrice FAIL. Not initialized.");
                return null;
            }
        }
        catch (Exception e)
        {
            Debug.Log("GetProductPrice: FAIL. Exception during purchase. " + e);
            return null;
        }
    }
    #endregion

    #region RESTORE PURCHASE
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
                           {
                               // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                               // no purchases are available to be restored.
                               Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                           });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    #endregion

    #region IStoreListener Implementation
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if (OnIAPInitialized != null)
        {
            OnIAPInitialized();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDBuyCoins, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (OnIAPPurchasedCoinsSuccessfully != null)
            {
                OnIAPPurchasedCoinsSuccessfully();
            }

            #region ANALYTICS
            //Analyitcs
            Product p = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
            string currency = p.metadata.isoCurrencyCode;
            int revenue = Decimal.ToInt32(p.metadata.localizedPrice * 100);
            Analytics.Transaction(kProductIDBuyCoins, p.metadata.localizedPrice, currency, null, null);
            #endregion
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDRemoveAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //set is premium 
            PlayerPrefs.SetInt(Constants.PrefKeyIsPremium, 1);
            PlayerPrefs.Save();

            if (OnIAPPurchasedRemoveAdsSuccessfully != null)
            {
                OnIAPPurchasedRemoveAdsSuccessfully();
            }

            #region ANALYTICS
            //Analyitcs
            Product p = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
            string currency = p.metadata.isoCurrencyCode;
            int revenue = Decimal.ToInt32(p.metadata.localizedPrice * 100);
            Analytics.Transaction(kProductIDRemoveAds, p.metadata.localizedPrice, currency, null, null);
            #endregion

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDApacheWS, StringComparison.Ordinal) ||
                 String.Equals(args.purchasedProduct.definition.id, kProductIDApacheWS, StringComparison.Ordinal) ||
                 String.Equals(args.purchasedProduct.definition.id, kProductIDJetFighterWS, StringComparison.Ordinal) ||
                 String.Equals(args.purchasedProduct.definition.id, kProductIDBalloonWS, StringComparison.Ordinal) ||
                 String.Equals(args.purchasedProduct.definition.id, kProductIDBlimpWS, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            //Player purchased a char that he doesnt have
            if (OnIAPPurchasedUnlockSuccessfully != null)
            {
                OnIAPPurchasedUnlockSuccessfully(args.purchasedProduct.definition.id);
            }

            //Store info locally and
            //save id for the player to know what he has bought
            PlayerPrefs.SetInt(args.purchasedProduct.definition.id, 1);
            PlayerPrefs.Save();


            //Analyitcs
            Product p = m_StoreController.products.WithID(args.purchasedProduct.definition.id);
            string currency = p.metadata.isoCurrencyCode;
            int revenue = Decimal.ToInt32(p.metadata.localizedPrice * 100);
            Analytics.Transaction(args.purchasedProduct.definition.id, p.metadata.localizedPrice, currency, null, null);

        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still saving purchased products to the cloud, and when that save is delayed
        return PurchaseProcessingResult.Complete;
    }



    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing this reason with the user.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    #endregion


}
