/*
 * Wraps the in-app purchase manager for SyteraProductTag values. Each call passes the tag's name
 * to IAP_PurchaseManager.Instance(), and the extension methods let a tag be queried, fetched or
 * bought directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;


public static class SyteraProductTagExtensions
{
    public static bool IsPurchased(this SyteraProductTag tag)
    {
        return SyteraProducts.IsPurchased(tag);
    }
    public static void Purchase(this SyteraProductTag tag)
    {
        SyteraProducts.Purchase(tag);
    }
    public static IAP_Product GetProduct(this SyteraProductTag tag)
    {
        return SyteraProducts.GetProduct(tag);
    }
}
public class SyteraProducts
{
    /// <summary>
    /// Products are looked up by the enum member name, so renaming a SyteraProductTag member
    /// changes the product id.
    /// </summary>
    public static IAP_Product GetProduct(SyteraProductTag tag)
    {
        return IAP_PurchaseManager.Instance().GetProduct(tag.ToString());
    }
    public static IAP_Product[] GetProducts()
    {
        // Returns the manager's products as a new array.
        return IAP_PurchaseManager.Instance().GetAllProducts().ToArray();
    }
    public static bool IsPurchased(SyteraProductTag tag)
    {
        return IAP_PurchaseManager.Instance().IsProductPurchased(tag.ToString());
    }
    public static void Purchase(SyteraProductTag tag)
    {
        IAP_PurchaseManager.Instance().Purchase(tag.ToString());
    }

    public static bool IsKittyUnlocked()
    {
        // A purchased Citty or Bundle unlocks it, and Doody below uses the same Bundle check.
        return IsPurchased(SyteraProductTag.Citty) || IsPurchased(SyteraProductTag.Bundle);
    }
    public static bool IsDoodyUnlocked()
    {
        return IsPurchased(SyteraProductTag.Doody) || IsPurchased(SyteraProductTag.Bundle);
    }
}
