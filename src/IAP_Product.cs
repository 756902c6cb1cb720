/*
 * Holds one in-app product's inspector settings together with its purchase flag and store
 * metadata. That state is kept in PlayerPrefs under keys suffixed with idUnity. Init loads the
 * saved state once, and IsPurchased calls it, so reads work without a separate setup call. Each
 * setter updates its field and writes the matching pref. HandleFirstAppStart and OnStoreInitFailed
 * fall back to defaultPriceString. FixDefautPrice turns a null price string, or one containing
 * 0.01, into "-" whenever the price is set or read.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

[Serializable]
public class IAP_Product
{
    [Tooltip("intern id of product displayed in Unity to find configuration and special store id`s for this product")]
    public string idUnity;
    [Tooltip("consumables can be purchasd multiple times, like fake money/diamonds, etc. Non-Consumables can be purchased only ones and purchase is saved in backend and can be restored used f.ex. to free all levels of the game, etc.")]
    public ProductType type;
    [Tooltip("id's to match product created in store backend google, https://play.google.com/apps/publish/")]
    public string idAndroid;
    [Tooltip("id's to match product created in store backend apple, https://itunesconnect.apple.com/")]
    public string idIOS;
    [Tooltip("will be set on first app start and stays, when no store connection possible/no google account for purchases exists")]
    public string defaultPriceString="-";

    [Header("Optional")]
    [Tooltip("in case product must no longer be purchased in later app versions")]
    [SerializeField] bool _forceFreeWithoutPurchase;
    /// <summary>
    /// When true, IsPurchased returns true before any saved state is loaded.
    /// </summary>
    public bool ForceFreeWithoutPurchase
    {
        get { return _forceFreeWithoutPurchase; }
        set { _forceFreeWithoutPurchase = value; }
    }
    [Tooltip("for debugging in unity editor, will not affect builds")]
    [SerializeField] bool _forceFreeInUnityEditor;
    [Tooltip("write f.ex. what the product shall do / unlock etc. for debug / readability")]
    [SerializeField] string _debugDescription;

    [Header("Visible for debugging")]
    [Tooltip("visible in inspector for debugging, do not change value here, it will be received from player-prefs/store-backend")]
    [SerializeField] bool _purchased;
    [Tooltip("visible in inspector for debugging, will be loaded/updated with value delivered by store backend. Enter some value in case you need to display value on first app start with no internet connection")]
    [SerializeField] decimal _localizedPriceValue;
    [Tooltip("visible in inspector for debugging, will be loaded/updated with value delivered by store backend. Enter some value in case you need to display value on first app start with no internet connection")]
    [SerializeField] string _localizedPriceString;
    [Tooltip("visible in inspector for debugging, will be loaded/updated with value delivered by store backen. Enter some value in case you need to display value on first app start with no internet connection")]
    [SerializeField] string _localizedDescription;
    [Tooltip("visible in inspector for debugging, will be loaded/updated with value delivered by store backend. Enter some value in case you need to display value on first app start with no internet connection")]
    [SerializeField] string _localizedTitle;

    /// <summary>
    /// Each base key is joined with idUnity by GetPrefKey, so products that share an idUnity also
    /// share their stored values.
    /// </summary>
    const string KEY_PURCHASED_STATE = "IAP_Product_KEY_PURCHASED_STATE";
    const string KEY_META_LOCAL_TITLE = "IAP_Product_KEY_META_LOCAL_TITLE";
    const string KEY_META_LOCAL_DESCRIPTION = "IAP_Product_KEY_META_LOCAL_DESCRIPTION";
    const string KEY_META_LOCAL_PRICE = "IAP_Product_KEY_META_LOCAL_PRICE";
    const string KEY_META_LOCAL_PRICE_VALUE = "IAP_Product_KEY_META_LOCAL_PRICE_VALUE";

    bool initLoadDone = false;

    /// <summary>
    /// loads purchase state and store meta data of the product from player prefs once
    /// </summary>
    public void Init()
    {
        // The guard makes the PlayerPrefs load happen once per instance, while the price fix below
        // still runs on every call.
        if (!initLoadDone)
        {
            initLoadDone = true;

            // A missing key counts as not purchased; a stored value is read as 1 for true and
            // anything else for false.
            if (PlayerPrefs.HasKey(GetPrefKey(KEY_PURCHASED_STATE)) == false)
            {
                _purchased = false;
                Debug.Log(GetPrefKey(KEY_PURCHASED_STATE) + " not existend in PlayerPrefs, value: " + _purchased);
            }
            else
            {
                _purchased = PlayerPrefs.GetInt(GetPrefKey(KEY_PURCHASED_STATE)) == 1;
                Debug.Log(GetPrefKey(KEY_PURCHASED_STATE) + " existend in PlayerPrefs, value: " + _purchased);
            }
            Debug.Log("Init item, restore purchase from prefs -> IsPurchased: " + _purchased + " ( u" + idUnity + " _localizedTitle: " + _localizedTitle + ")");

            try
            {
                // PlayerPrefs returns 0 or an empty string for keys that were never written. The
                // price value goes through float, so a decimal like 0.99 comes back as the nearest
                // float value.
                _localizedPriceValue = (decimal)PlayerPrefs.GetFloat(GetPrefKey(KEY_META_LOCAL_PRICE_VALUE));
                _localizedTitle = PlayerPrefs.GetString(GetPrefKey(KEY_META_LOCAL_TITLE));
                _localizedDescription = PlayerPrefs.GetString(GetPrefKey(KEY_META_LOCAL_DESCRIPTION));
                _localizedPriceString = PlayerPrefs.GetString(GetPrefKey(KEY_META_LOCAL_PRICE));
            }
            catch (Exception e)
            {
                Debug.LogWarning(" loading product data from player prefs failed for item with unity id:  " + idUnity + " , Exception:" + e);
            }
        }

        FixDefautPrice();
    }

    string GetPrefKey(string baseKey)
    {
        // Example: with idUnity "coins", KEY_PURCHASED_STATE becomes
        // "IAP_Product_KEY_PURCHASED_STATE_coins".
        return baseKey + "_" + idUnity;
    }

    void FixDefautPrice()
    {
        // A null string becomes "-" and the substring check is skipped.
        if (_localizedPriceString == null)
        {
            _localizedPriceString = "-";
            return;
        }

        // This is a substring match, so "0.01 €" and "10.01" both become "-", while "0.99" is
        // kept.
        if (_localizedPriceString.Contains("0.01") || _localizedPriceString.Contains("0,01"))
        {
            _localizedPriceString = "-";
        }
    }

    public void HandleFirstAppStart()
    {

        // Persists false and the default price, replacing any values saved for this idUnity.
        SetPurchased(false);

        SetLocalizedPriceString(defaultPriceString);
    }

    public void OnStoreInitFailed()
    {
        SetLocalizedPriceString(defaultPriceString);
    }

    public bool IsPurchased()
    {
        if (_forceFreeWithoutPurchase)
        {
            Debug.LogWarning("IsPurchased? -> _forceFreeWithoutPurchase set in inspector -> set product purchased! (idUnity: " + idUnity + ")");
            return true;
        }
        // If loading throws, the product is stored as not purchased and false is returned.
        try
        {
            Init();
        }
        catch (Exception e)
        {
            Debug.Log("Init Failed exepction");
            Debug.Log(e.Data + " " + e.StackTrace);
            SetPurchased(false);
        }
        return _purchased;
    }
    public void SetPurchased(bool purchased)
    {
        _purchased = purchased;

        PlayerPrefs.SetInt(GetPrefKey(KEY_PURCHASED_STATE), (_purchased) ? 1 : 0);
    }

    public void SetLocalizedTitle(string newTitle)
    {
        _localizedTitle = newTitle;
        PlayerPrefs.SetString(GetPrefKey(KEY_META_LOCAL_TITLE), newTitle);
    }
    public void SetLocalizedDescription(string newDescription)
    {
        _localizedDescription = newDescription;
        PlayerPrefs.SetString(GetPrefKey(KEY_META_LOCAL_DESCRIPTION), newDescription);
    }

    public void SetLocalizedPriceString(string newPriceString)
    {
        _localizedPriceString = newPriceString;
        FixDefautPrice();
        // The raw string is saved, not the fixed one, so Init and GetLocalizedPriceString apply
        // the fix again after a reload.
        PlayerPrefs.SetString(GetPrefKey(KEY_META_LOCAL_PRICE), newPriceString);
    }

    public void SetLocalizedPriceValue(decimal newValue)
    {
        _localizedPriceValue = newValue;
        // Saved as a float, which is the type Init reads it back as.
        PlayerPrefs.SetFloat(GetPrefKey(KEY_META_LOCAL_PRICE_VALUE), (float)newValue);
    }

    public string GetLocalizedTitle()
    {
        return _localizedTitle;
    }

    public string GetLocalizedDescription()
    {
        return _localizedDescription;
    }

    public string GetLocalizedPriceString()
    {
        // The fix runs on read as well, which covers values written to the field from the
        // inspector.
        FixDefautPrice();
        return _localizedPriceString;
    }

    public decimal GetLocalizedPriceValue()
    {
        return _localizedPriceValue;
    }

    public string GetLog()
    {
        // Joins identity, stored purchase flag, title and override flag into one line for debug
        // output.
        return "idUnity: " + idUnity + ", _purchased: " + _purchased + " GetLocalizedTitle: " + GetLocalizedTitle() + " _forceFreeWithoutPurchase: " + _forceFreeWithoutPurchase;
    }
}
