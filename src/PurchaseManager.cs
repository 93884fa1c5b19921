using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class PurchaseManager : IStoreListener
{
    // Receipt validation
    private CrossPlatformValidator validator;



    private static PurchaseManager _instance;


    public static string CoinMultiplier = "com.lorneza.vikings.coins_multiplier";
    public static string RemoveAds = "com.lorneza.vikings.remove_ads";
    public static string BronzePack = "com.lorneza.vikings.bronze_pack";
    public static string SilverPack = "com.lorneza.vikings.silver_pack";
    public static string GoldPack = "com.lorneza.vikings.gold_pack";

    // Unity IAP objects 
    private IStoreController m_StoreController;


    private IExtensionProvider m_StoreExtensionProvider;

    //Singelton
    private PurchaseManager()
    {
        InitializePurchasing();
    }

    public static PurchaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PurchaseManager();
            }

            return _instance;
        }
    }

    //Initializes the pûrchasing stuff
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(CoinMultiplier, ProductType.NonConsumable);
        builder.AddProduct(RemoveAds, ProductType.NonConsumable);
        builder.AddProduct(BronzePack, ProductType.Consumable);
        builder.AddProduct(SilverPack, ProductType.Consumable);
        builder.AddProduct(GoldPack, ProductType.Consumable);

        validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
            Application.identifier);

        UnityPurchasing.Initialize(this, builder);
    }

    //Checks if it's initialized
    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //On initalized passes the controller and extensions and updates the shop articles to make sure they are in their right state.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        MenuShop.Instance.UpdateArticles();
    }

    public string GetDoubleCoinPrice()
    {
        if (!IsInitialized())
        {
            return "Offline";
        }

        foreach (var allProduct in m_StoreController.products.all)
        {
            if (allProduct.definition.id == CoinMultiplier)
            {
                return allProduct.metadata.localizedPriceString;
            }
        }

        return "Offline";
    }

    public string GetNoAdsPrice()
    {
        if (!IsInitialized())
        {
            return "Offline";
        }

        foreach (var allProduct in m_StoreController.products.all)
        {
            if (allProduct.definition.id == RemoveAds)
            {
                return allProduct.metadata.localizedPriceString;
            }
        }

        return "Offline";
    }

    public string GetBronzePackPrice()
    {
        if (!IsInitialized())
        {
            return "Offline";
        }

        foreach (var allProduct in m_StoreController.products.all)
        {
            if (allProduct.definition.id == BronzePack)
            {
                return allProduct.metadata.localizedPriceString;
            }
        }

        return "Offline";
    }

    public string GetSilverPackPrice()
    {
        if (!IsInitialized())
        {
            return "Offline";
        }

        foreach (var allProduct in m_StoreController.products.all)
        {
            if (allProduct.definition.id == SilverPack)
            {
                return allProduct.metadata.localizedPriceString;
            }
        }

        return "Offline";
    }

    public string GetGoldPackPrice()
    {
        if (!IsInitialized())
        {
            return "Offline";
        }

        foreach (var allProduct in m_StoreController.products.all)
        {
            if (allProduct.definition.id == GoldPack)
            {
                return allProduct.metadata.localizedPriceString;
            }
        }

        return "Offline";
    }

    //on initalize failed it will cathc this statements
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up unsuccessful. Check inspector for Unity Editor
        // Or check Debug.log on device for error reasons
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    //Instantly gets itemId of the function you press
    public void BuyNonConsumable(string itemId)
    {
        BuyProductID(itemId);
    }

    //Checks if the product is avaliable and then instant purchase it!
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                // asynchronously
                m_StoreController.InitiatePurchase(product);
                //Send analytics
                AnalyticsManager.NewDesignEvent("Shop:StartPurchase:" + productId);
            }
        }
    }

    //If the purchase has success it will come here to pass the product
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;

#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX
        // Only unlock content for receipts that pass validation
        try
        {
            validator.Validate(product.receipt);
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            return PurchaseProcessingResult.Complete;
        }
#endif

        if (product.hasReceipt)
        {

            var androidReceiptWrapper = JsonUtility.FromJson<StoreReceipe>(product.receipt);
            if (androidReceiptWrapper != null && androidReceiptWrapper.Store == "GooglePlay")
            {
                var payload = JsonUtility.FromJson<AndroidPayLoad>(androidReceiptWrapper.Payload);
                AnalyticsManager.NewBusinessEventGooglePlay(product.metadata.isoCurrencyCode,
                    (int) (product.metadata.localizedPrice * 100), "purchase", product.definition.id, "shop",
                        payload.json, payload.signature);
            }
        }

        //Send analytics
        AnalyticsManager.NewDesignEvent("Shop:PurchaseDone:" + e.purchasedProduct.definition.id);
       
        //See if the produt idis the coin multiplier and then "buy/grant" it!
        if (String.Equals(e.purchasedProduct.definition.id, CoinMultiplier, StringComparison.InvariantCultureIgnoreCase))
        {
            GamePlayVariables.Instance.CoinDoublerActive = true;

            MenuShop.Instance.UpdateArticles();
        }
        //See if the produt idis the remove ads and then "buy/grant" it!
        else if (String.Equals(e.purchasedProduct.definition.id, RemoveAds, StringComparison.InvariantCultureIgnoreCase))
        {
            GamePlayVariables.Instance.NoAdsActive = true;

            MenuShop.Instance.UpdateArticles();
        }
        else if (String.Equals(e.purchasedProduct.definition.id, BronzePack, StringComparison.InvariantCultureIgnoreCase))
        {
            MenuShop.Instance.OnCurencyPackBought(1000);
        }
        else if (String.Equals(e.purchasedProduct.definition.id, SilverPack, StringComparison.InvariantCultureIgnoreCase))
        {
            MenuShop.Instance.OnCurencyPackBought(15000);
        }
        else if (String.Equals(e.purchasedProduct.definition.id, GoldPack, StringComparison.InvariantCultureIgnoreCase))
        {
            MenuShop.Instance.OnCurencyPackBought(200000);
        }

        //Yay it has succeeded! :D
        return PurchaseProcessingResult.Complete;
    }

    //If hte purchase has failed it will end up hre and leave a analytics data
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        //Analytics send!
        AnalyticsManager.NewDesignEvent("Shop:PurchaseFailed:" + product.definition.id);
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Fetch the Apple store-specific subsystem.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
               Application.platform == RuntimePlatform.OSXPlayer)
        {
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions(OnTransactionsRestored);
        }
    }



    [Serializable]
    private class StoreReceipe
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }

    [Serializable]
    private class AndroidPayLoad
    {
        public string json;
        public string signature;
    }

    private static void OnTransactionsRestored(bool result) { }
}
