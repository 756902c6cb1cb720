/*
 * Holds two public flags for deferred and promotional purchase handling, with no behaviour.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UIStartScreenPromotionalPurchaseHandler : MonoBehaviour
{
    public bool handleDeferredPurchaseEvent = true;
    public bool handlePromotionPurchase = true;
}
