/*
 * A configuration asset holding the product list, the store package identifiers and the
 * promotional-purchase flag. GetSetupData loads it by name from a Resources folder. When no
 * matching asset is found it logs a warning and returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAP_Setup : ScriptableObject
{
    const string DataObjectPathWithName = "IAP_Setup"; //no subfolders in resources, no file ending 

    [Tooltip("configure products , provides id`s matching store products to allow purchases")]
    [SerializeField]
    public List<IAP_Product> products;
    [Tooltip("package name for app, as it is present in google play store")]
    [SerializeField]
    public string packageNameAndroid = string.Empty;
    [Tooltip("bundle identifier for app, as it is present in itunes connect")]
    [SerializeField]
    public string packageNameIOS = string.Empty;

    [Tooltip("Apple only, use true and listen to PurchaseManager.PromotionalPurchaseEvent to show parental gate etc. before calling ContinuePromotionalPurchases. Use false to just let purchase call happen.")]
    [SerializeField]
    public bool blockPromotionalPurchasedIOS = true;

    public static IAP_Setup GetSetupData()
    {
        // Resources.Load returns null when no asset of type IAP_Setup exists at this path, which
        // the check below reports.
        IAP_Setup data = Resources.Load<IAP_Setup>(DataObjectPathWithName);
        if (data == null)
        {
            Debug.LogWarning("IAP_Setup could not be loaded, data object 'IAP_Setup' could not be found in resources");
        }
        return data;
    }
}
