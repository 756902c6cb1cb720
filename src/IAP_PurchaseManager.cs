using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;


/// <summary>
/// Singleton store listener. It builds the catalog from IAP_Setup, starts Unity Purchasing, copies
/// receipts and metadata into each IAP_Product, and raises the events below.
/// </summary>
public class IAP_PurchaseManager : IAP_Singleton<IAP_PurchaseManager>, IStoreListener
{
    IAP_Setup setup;
    const string KEY_PREF_FIRST_APP_START = "IAP_M_KEY_PREF_FIRST_APP_START";

    private IStoreController controller;
    private IExtensionProvider extensions;
    bool _initDone = false;
    bool _initFailed = false;
    InitializationFailureReason _initFailedReason;


    /// <summary>
    /// event is fired after store init, true if init succeeded, false if it failed
    /// </summary>
    public Action<bool> OnInitDone;
    /// <summary>
    /// event is fired after success summarized with IAP_Product (contains our config of product to match backend product), success true/false and message
    /// </summary>
    public Action<IAP_Product, bool, string> OnProductPurchased;
    /// <summary>
    /// even called if product states are set initially after Store-Init or whenever a product states change
    /// </summary>
    public Action OnProductStatesChange;
    /// <summary>
    /// is fired if user cancels by any reason, f.ex in buy popup menu (appstore = purchase canceled by user looks different in code as we user manually canceles)
    /// </summary>
    public Action<IAP_Product> OnPurchaseCanceledByUser;
    /// <summary>
    /// app store only, f.ex. for managing and showing parent gate when this is sent      
    /// </summary>
    public Action PromotionalPurchaseEvent;
    /// <summary>
    /// app store only, when family allows, purchases are waiting for parent-approval, produt contains product id
    /// </summary>
    public Action<Product> DeferredPurchaseEvent;

    /// <summary>
    /// Runs when Instance() creates the manager. If the setup is missing or has no products, it
    /// returns early, the store is never initialized, IsInitDone stays false and OnInitDone never
    /// fires.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        Debug.Log("IAP_PurchaseManager , <color=magenta>OnCreate</color>");

        setup = IAP_Setup.GetSetupData();
        if (setup == null)
        {
            Debug.LogWarning("IAP FAILURE: no setup found, please provide IAP_Setup first.");
            return;
        }

        if (setup.products == null || setup.products.Count <= 0)
        {
            Debug.LogWarning("IAP FAILURE: setup has no products, please fix IAP_Setup and provide products.");
            return;
        }

        //init
        if (PlayerPrefs.GetInt(KEY_PREF_FIRST_APP_START, 1) == 1)
        {
            Debug.Log("iap - handle first app start, reset all products");

            PlayerPrefs.SetInt(KEY_PREF_FIRST_APP_START, 0);
            foreach (IAP_Product p in setup.products)
            {
                if (p != null)
                {
                    p.HandleFirstAppStart();
                }
            }
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < setup.products.Count; i++)
        {
            if (setup.products[i] == null)
            {
                Debug.LogWarning("IAP Product " + i + " ignored, it is null, please fix IAP_Setup for this product nr in the list.");
                continue;
            }
            // Each product is registered under idUnity with its store ids, idAndroid for
            // GooglePlay and idIOS for MacAppStore. The store reports products back under idUnity,
            // which is how they are matched to setup entries.
            builder.AddProduct(setup.products[i].idUnity, setup.products[i].type, new IDs
            {
                {setup.products[i].idAndroid, GooglePlay.Name},
                {setup.products[i].idIOS, MacAppStore.Name},
            });
        }
        // Initialization is asynchronous. OnInitialized or OnInitializeFailed is called later.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("IAP, OnInitialized");
        this.controller = controller;
        this.extensions = extensions;

        // Product states are copied before _initDone is set and before OnInitDone fires, so
        // listeners already see store data.
        UpdateProductStates(true);
        _initDone = true;
        if (OnInitDone != null)
        {
            OnInitDone(true);
        }

    }

    void UpdateProductStates(bool overrideWithStoreData = true)
    {
        if (overrideWithStoreData)
        {
            //go throug all products connected to store, resolve value to game internal data structure, w also dont care, for products, not configured as intern product, but are configured to store (= weird config setup in store-backend / wrong results in log...)
            var products = controller.products.all;
            foreach (Product p in products)
            {

                if (p == null)
                {
                    Debug.LogWarning("controller.products contains a NULL-Product which will be ignored.");
                    continue;
                }

                // Matching is by idUnity and the first match wins. Store products with no setup
                // entry are only logged.
                var source = setup.products.Where(pp => pp.idUnity == p.definition.id).FirstOrDefault();
                if (source == null)
                {
                    Debug.LogWarning("  product " + p + " could not be matched to setup-configuration of IAP_Setup, Store-product-Data:");
                    Debug.Log(" localizedTitle: " + p.metadata.localizedTitle);
                    Debug.Log(" localizedDescription: " + p.metadata.localizedDescription);
                    Debug.Log(" localizedPriceString: " + p.metadata.localizedPriceString);
                    Debug.Log(" availableToPurchase: " + p.availableToPurchase);
                    Debug.Log(" hasReceipt (purchased): " + p.hasReceipt);
                }
                else
                {
                    //every plattform store should set here the reported value for the idUnity, that is matching the one of the store connected to   
                    source.SetPurchased(p.hasReceipt);
                    source.SetLocalizedTitle(p.metadata.localizedTitle);
                    source.SetLocalizedDescription(p.metadata.localizedDescription);
                    source.SetLocalizedPriceString(p.metadata.localizedPriceString);
                    source.SetLocalizedPriceValue(p.metadata.localizedPrice);
                }
            }
        }

        // This fires even when no store data was applied.
        if (OnProductStatesChange != null)
        {
            OnProductStatesChange();
        }
    }

    /// <summary>
    /// check before purchases are triggered
    /// </summary>
    /// <returns>if store init done</returns>
    public bool IsInitDone()
    {
        return _initDone;
    }


    public void Purchase(IAP_Product iapProduct)
    {
        if (iapProduct == null)
        {
            Debug.LogWarning("Purchase failed, given product to purchase is null");
            return;
        }
        if (String.IsNullOrEmpty(iapProduct.idUnity))
        {
            Debug.LogWarning("Purchase failed, given product has no product id (unityId) set, please fix IAP_Setup for this product");
            return;
        }

        Product unityStoreProduct = GetInternStoreProduct(iapProduct.idUnity);
        if (unityStoreProduct == null)
        {
            Debug.LogWarning("no product with unity product id '" + iapProduct.idUnity + "' prepared, <color=red>purchase failed</color>.");
            // A null store product means either that the controller is not initialized yet or that
            // the store does not know the id.
            OnProductPurchased?.Invoke(iapProduct, false, "store not initialized or product unknown to the store");
            return;
        }

        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(unityStoreProduct);
    }

    Product GetInternStoreProduct(string unityProductId)
    {
        if (controller == null)
        {
            return null;
        }
        foreach (Product p in controller.products.all)
        {
            if (p.definition.id == unityProductId)
            {
                return p;
            }
        }
        return null;
    }


    public void Purchase(string productUnityId)
    {
        // GetProduct can return null; Purchase then logs and returns.
        Purchase(GetProduct(productUnityId));
    }

    public void StartCheckForExistingiOSPurchases()
    {
        Debug.LogWarning("check for already purchased products is only needed and available for ios");
    }

    public bool IsProductPurchased(IAP_Product iapProduct)
    {
        if (iapProduct == null)
        {
            Debug.LogWarning("IsProductPurchased failed, given product to check is null");
            return false;
        }
        return iapProduct.IsPurchased();
    }
    public bool IsProductPurchased(string productUnityId)
    {
        if (productUnityId == null)
        {
            Debug.LogWarning("IsProductPurchased failed, given product to check is null");
            return false;
        }
        IAP_Product iapProduct = GetProduct(productUnityId);
        if (iapProduct == null)
        {
            Debug.LogWarning("IsProductPurchased, no product found for productUnityId: '" + productUnityId + "', return false.");
            return false;
        }
        return iapProduct.IsPurchased();
    }

    /// <summary>
    /// return product as configured in IAP_Setup, may be null
    /// </summary>
    /// <param name="productUnityId"></param>
    /// <returns></returns>
    public IAP_Product GetProduct(string productUnityId)
    {
        IAP_Product foundProduct = null;
        if (setup == null || setup.products == null)
        {
            Debug.LogWarning("GetProduct failed, products not yet created");
        }
        else
        {
     
            // Returns the first entry with a matching idUnity, or null.
            foundProduct = setup.products.Where(p => p.idUnity == productUnityId).FirstOrDefault();
        }
        if (foundProduct == null)
        {
            Debug.LogWarning("GetProduct failed, no product found for productUnityId: " + productUnityId);
        }
        return foundProduct;
    }

    /// <summary>
    /// return product as configured in IAP_Setup, may be null
    /// </summary>
    /// <param name="storeIdiOS"></param>
    /// <returns></returns>
    public IAP_Product GetProductByStoreIdiOS(string storeIdiOS)
    {
        IAP_Product foundProduct = null;
        if (setup == null || setup.products == null)
        {
            Debug.LogWarning("GetProductByStoreIdiOS failed, products not yet created");
        }
        else
        {
            foundProduct = setup.products.Where(p => p.idIOS == storeIdiOS).FirstOrDefault();
        }
        if (foundProduct == null)
        {
            Debug.LogWarning("GetProductByStoreIdiOS failed, no product found for storeIdiOS: " + storeIdiOS);
        }
        return foundProduct;
    }

    /// <summary>
    /// return products as configured in IAP_Setup, may be null
    /// </summary>
    /// <returns></returns>
    public List<IAP_Product> GetAllProducts()
    {
        if (setup == null)
        {
            return null;
        }
        return setup.products;
    }

    #region store inteface

    //called from plattform store just after intentional init, f.ex. user has no google account set in device to do purchases on google, etc.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("IAP, OnInitializeFailed " + error);
        _initFailed = true;
        _initFailedReason = error;

        if (OnInitDone != null)
        {
            OnInitDone(false);
        }

        // Each product loads its saved state through IsPurchased before its price falls back to
        // the default, so purchases saved in PlayerPrefs still count without a store.
        foreach (IAP_Product product in setup.products)
        {
            if (product.IsPurchased())
            {
                Debug.Log("some item is purchased (after initFailed): " + product.GetLog());

            }
            product.OnStoreInitFailed();
        }
        if (OnProductStatesChange != null)
        {
            OnProductStatesChange();
        }
    }

    public bool IsInitializeFailed()
    {
        return _initFailed;
    }

    public InitializationFailureReason GetInitFailedReason()
    {
        return _initFailedReason;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason p)
    {
        Debug.LogWarning("IAP, OnPurchaseFailed product: " + product + " product.definition.id: " + product.definition.id
        + " product.transactionID: " + product.transactionID + ", failed reason: " + p);

        // A user cancellation raises only OnPurchaseCanceledByUser and skips both the state
        // refresh and OnProductPurchased.
        if (p == PurchaseFailureReason.UserCancelled)
        {
            if (OnPurchaseCanceledByUser != null)
            {
                IAP_Product canceledProduct = GetProduct(product.definition.id);
                OnPurchaseCanceledByUser(canceledProduct);
            }
            return;
        }
        // GetProduct can return null here, and that null is passed on to OnProductPurchased.
        OnPurchaseDone(GetProduct(product.definition.id), false, "PurchaseFailureReason: '" + p + "'");

    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("IAP, <color=green>ProcessPurchase/success<color> definition.id: " + e.purchasedProduct.definition.id + " purchasedProduct.transactionID: " + e.purchasedProduct.transactionID + "\n" + e);
        var product = GetProduct(e.purchasedProduct.definition.id);

        // Always Complete, even when the id matches no setup entry, so the store treats every
        // delivered transaction as finished.
        PurchaseProcessingResult result = PurchaseProcessingResult.Complete;

        if (product == null)
        {
            Debug.LogWarning("ProcessPurchase FAILURE, product could not be matched to configured product IAP_Setup, id '" + e.purchasedProduct.definition.id + "' was not found.");
        }

        OnPurchaseDone(product, true, "ok");

        return result;
    }

    void OnPurchaseDone(IAP_Product iapProduct, bool success, string message)
    {
        // All products are refreshed from store receipts before OnProductPurchased fires, so
        // handlers read the updated IsPurchased.
        UpdateProductStates(true);

        if (OnProductPurchased != null)
        {
            OnProductPurchased(iapProduct, success, message);
        }
    }

    #endregion
}
