/*
 * Runs the purchase popup. Init collects the child shop items, wires their clicks and the back
 * button, and subscribes to the purchase manager's init, state-change and purchase events, each of
 * which recomputes every item through Invalidate. Invalidate sets each item's availability,
 * purchased flag and price, plays an unlock pop-up when a product turns purchased, and hides items
 * whose dependency triggers are all bought; each item then re-parents itself around the hidden
 * ones. A click starts a purchase only when the item is unbought and available and the device is
 * online, and a failure of that purchase opens the issue dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// popup holding items ( Doody, Citty, individual) for sale
/// </summary>
[RequireComponent(typeof(Animator))]
public class UIParentAreaShop : MonoBehaviour 
{
    private const string ANIM_TRIGGER_POP_UP = "PopUp";

    /// <summary>
    /// Only these tags count as available. An item with any other tag is shown as coming soon and
    /// never gets a price or starts a purchase.
    /// </summary>
    private static readonly SyteraProductTag[] AVAILABLE_PRODUCT_TAGS = new SyteraProductTag[]
    {
        SyteraProductTag.Doody,SyteraProductTag.Citty,SyteraProductTag.Bundle
    };
    private const float ITEM_POP_UP_DELAY_SECONDS = 0f;
    public UnityEvent OnBackButtonClickEvent;

    private UIParentAreaShopItem[] m_Items;
    /// <summary>
    /// Holds the last purchased state seen for each tag, so UpdateItem can detect a change from
    /// false to true. It is recreated empty by each Init.
    /// </summary>
    private Dictionary<SyteraProductTag, bool> m_PurchaseState;
    private Animator m_Animator;
    private bool m_Initialized;

    [Tooltip("optional, provide setup for special behaviour in case some products must be disabled, if another is purchased. F.ex. bundle must be disabled, if all products of the bundle are already purchased, etc.")]
    [SerializeField]
    private List<ProductDependency> productDependencies;

    [System.Serializable]
    public class ProductDependency {
        [Tooltip("provide products that (if all of them are purchased) , shall disable some other(s) product(s) ")]
        public List<SyteraProductTag> triggerProducts;
        [Tooltip("provide products to be disabled, if 'product' provided above by tag is purchased ")]
        public List<SyteraProductTag> disablesProducts;
             }

    [Tooltip("used to inform user when purchase fails / no internet connection")]
    [SerializeField]
    private UIParentIssueDialog issueDialog;

    [SerializeField]
    private Button btnBack;

    /// <summary>
    /// Armed by a click that starts a purchase and disarmed whenever the issue dialog is shown or
    /// hidden, so only a failure of a purchase started from this shop opens the dialog.
    /// </summary>
    private bool triggerIssueDialogWhenPurchaseFails;

    [Tooltip("allow to automatically disable products in case some others are purchased")]
    [SerializeField]
    [Header("Extended Setup")]
    private bool enabledProductDependenciesFeature=true;

    /// <summary>
    /// Holds the tags hidden by a dependency; items read it to choose their layout.
    /// </summary>
    List<SyteraProductTag> disabledItems = new List<SyteraProductTag>();
    #region public_interface
    /// <summary>
    /// used to access item by index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public UIParentAreaShopItem this[int index]
    {
        get
        {
            return m_Items[index];
        }
    }

    /// <summary>
    /// the item count 
    /// </summary>
    public int Count
    {
        get
        {
            return m_Items.Length;
        }
    }

    /// <summary>
    /// Listeners are removed before being added, for the back button, each item's buttons and the
    /// purchase manager events, so calling Init again does not stack handlers.
    /// </summary>
    public void Init()
    {
        issueDialog.SetDialogVisible(false);

        m_PurchaseState = new Dictionary<SyteraProductTag, bool>();
        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(() =>
        {
            if (OnBackButtonClickEvent!=null)
                OnBackButtonClickEvent.Invoke();
        });

        // Includes inactive children, so items hidden by a dependency are still found and can be
        // shown again later.
        m_Items = GetComponentsInChildren<UIParentAreaShopItem>(true);

        m_Items.ForEach(i => i.Init(s => OnItemClick(i)));
        m_Animator = GetComponent<Animator>();

        IAP_Singleton<IAP_PurchaseManager>.Instance().OnInitDone -= OnIAPInitialized;
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnInitDone += OnIAPInitialized;

        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange -= OnIAPStateChanged;
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange += OnIAPStateChanged;

        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductPurchased -= OnIAPPurchase;
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductPurchased += OnIAPPurchase;

        // Runs before m_Initialized is set, so prices and states are in place before the first
        // pop-up animation.
        Invalidate();

        m_Initialized = true;

        // If Unity called OnEnable before Init, that call returned early, so the pop-up is started
        // here for a shop that is already visible.
        if (gameObject.activeInHierarchy)
            OnEnable();
    }

    /// <summary>
    /// The purchase manager outlives scene loads, so a destroyed shop must leave its events.
    /// </summary>
    void OnDestroy()
    {
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnInitDone -= OnIAPInitialized;
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductStatesChange -= OnIAPStateChanged;
        IAP_Singleton<IAP_PurchaseManager>.Instance().OnProductPurchased -= OnIAPPurchase;
    }

    public void OnEnable()
    {
        if (!m_Initialized)
            return;

        m_Animator.SetTrigger(ANIM_TRIGGER_POP_UP);
        // Scheduled by method name through Invoke, so renaming PopUpItems breaks this call.
        Invoke ("PopUpItems",ITEM_POP_UP_DELAY_SECONDS);
    }

    public void OnIAPInitialized(bool success)
    {
        Invalidate();
    }
    
    public void OnIAPStateChanged()
    {
        Invalidate();
    }

    public void OnIAPPurchase(IAP_Product product, bool success, string message)
    {
        // Refreshes first, so the item shows its current state whether or not the purchase
        // succeeded.
        Invalidate();
        Debug.Log("shop, OnIAPPurchase product: "+product+" success: "+success+" message: "+message);
        if (!success && triggerIssueDialogWhenPurchaseFails)
            ShowIssueDialog(true);

    }

    public void ShowIssueDialog(bool on)
    {
        issueDialog.SetDialogVisible(on);
        // Disarms the failure trigger whether the dialog opens or closes, so one failed purchase
        // shows the dialog at most once per click.
        SetListenForPurchaseIssue(false);
    }

    public void OnUnlocked (UIParentAreaShopItem item)
    {
        item.PopUp();
    }
    
    public void OnItemClick (UIParentAreaShopItem item)
    {
        // Purchased or coming-soon items ignore clicks. An offline device gets the issue dialog
        // without a purchase being started.
        if (item.IsPurchased || !item.IsAvailable)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowIssueDialog(true);
            return;
        }

        SetListenForPurchaseIssue(true);
        // The result arrives later through OnIAPPurchase, which checks the flag armed just above.
        item.ProcutTag.Purchase();
    }

    public void SetListenForPurchaseIssue(bool on)
    {
        Debug.LogWarning("SetListenForPurchaseIssue to: "+on);
        triggerIssueDialogWhenPurchaseFails = on;
    }
    #endregion

    /// <summary>
    /// initial check which item is purchased and which not
    /// </summary>
    public void Invalidate()
    {
        // A bought bundle forces every available item to show as purchased. For example, with the
        // bundle bought and Doody not, Doody shows the purchased hint and no price.
        m_Items.ForEach(i => UpdateItem(i, SyteraProductTag.Bundle.IsPurchased()));

        /*  check for disabled items
       was introduced later as bundle must 
       be made invisible & position of otteritem changed , if bundle is purchased 
        */
        if (m_Items.Length > 0)
            for (int i = 0; i < m_Items.Length; i++)
        {
            m_Items[i].HandelDisabledItem(this.disabledItems);

        }
    


    }

    /// <summary>
    /// check availabe & purchased state of passed item & update view stuff accordingly
    /// also check for isues 
    /// </summary>
    /// <param name="item"></param>
    /// <param name="forcePurchased"></param>
    public void UpdateItem(UIParentAreaShopItem item, bool forcePurchased = false)
    {
        // The store's own state. Unlike item.IsPurchased it ignores forcePurchased, and only this
        // value feeds the unlock tracking.
        bool purchased = item.ProcutTag.IsPurchased();

        item.IsAvailable = IsAvailable(item);
        if (item.IsAvailable)
        {
            item.IsPurchased = purchased || forcePurchased;
            if (!item.IsPurchased)
            {
                var product = item.ProcutTag.GetProduct();
                // A null product leaves the price text as it was.
                if (product==null)
                {
                    Debug.LogWarning("UpdateItem, product is null , can't fetch 'product.GetLocalizedPriceString()'");
                } 
                else
                {
                    item.SetPrice(product.GetLocalizedPriceString());
                }
            }
        }

        bool wasPurchased;
        // The first pass for a tag only records its state. The unlock pop-up plays when a later
        // pass sees false become true, such as after a purchase completes.
        if (m_PurchaseState.TryGetValue(item.ProcutTag, out wasPurchased))
        {
            if (!wasPurchased && purchased)
                OnUnlocked(item);

            m_PurchaseState[item.ProcutTag] = purchased;
        }
        else
        {
            m_PurchaseState.Add(item.ProcutTag, purchased);
        }

        // A hidden tag is added to disabledItems once, and removed again when its triggers no
        // longer all hold.
        if (IsDisabledByDependency(item.ProcutTag)) {
            item.gameObject.SetActive(false);
            if (!disabledItems.Contains(item.ProcutTag))
                this.disabledItems.Add(item.ProcutTag);
            return;
        }
        else
        {
            item.gameObject.SetActive(true);
            if (disabledItems.Contains(item.ProcutTag))
                disabledItems.Remove(item.ProcutTag);
        }
    }
    /// <summary>
    /// can be used to decline single item of parent area shop
    /// e.g. donate is item that is not list yet
    /// can remove  productTag if it is not ready but already tagged for this popup
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private bool IsAvailable(UIParentAreaShopItem item)
    {
        return AVAILABLE_PRODUCT_TAGS.Contains(item.ProcutTag);
    }
    /// <summary>
    /// return true if  product shall be disabled by dependency
    /// for exampe if bundle is purchased, Doody & Citty can (optionally) also be hidden, as they are now obsolete
    /// </summary>
    /// <param name="productToCheck"></param>
    /// <returns></returns>
    private bool IsDisabledByDependency(SyteraProductTag productToCheck)
    {
        // With the feature switched off in the inspector or no dependency list, no product is
        // hidden.
        if (!enabledProductDependenciesFeature || this.productDependencies==null || productDependencies.Count<0)
            return false;
      
        for (int i = 0; i < this.productDependencies.Count; i++)
        {
            var productDependency = this.productDependencies[i];
            // A dependency hides the product only when the dependency lists it and every trigger
            // product is purchased. All on an empty trigger list is true, so such an entry hides
            // its products outright.
            if (productDependency.disablesProducts.Contains(productToCheck))
            {
                if (productDependency.triggerProducts.All(t => t.IsPurchased()))
                    return true;
 
            }
                 
        }
        return false;
    }

    private void PopUpItems()
    {
        // A coroutine cannot start on an inactive object, so a shop deactivated before the
        // scheduled call skips the animation.
        if (gameObject.activeInHierarchy)
            StartCoroutine(PopUpItemsRoutine());    
    }

    IEnumerator PopUpItemsRoutine()
    {
        // Items pop up in turn, 0.1 seconds apart after a first 0.1 second wait. For example,
        // three items pop at 0.1, 0.2 and 0.3 seconds.
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < Count; i++)
        {
            this[i].PopUp();
            yield return new WaitForSeconds(0.1f);
        }

    }
}
