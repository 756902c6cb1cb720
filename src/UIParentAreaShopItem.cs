/*
 * Drives one shop entry. Init finds its price text, hint text, lock icon and two buttons among its
 * children by fixed object names, and routes both buttons to the shop's click callback. Setting
 * IsPurchased or IsAvailable redraws the entry at once: it switches between price and hint and
 * between the locked and unlocked sprites, and hides the listed extras once bought.
 * HandelDisabledItem moves the entry to another parent while any watched product is hidden and
 * moves it back otherwise. Init must run before either setter, since the redraw uses the
 * references Init fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// single item for sale in parent area shop e.g. bundle, Doody, Citty
/// </summary>
[RequireComponent(typeof(Animator))]
public class UIParentAreaShopItem : MonoBehaviour 
{
    private const string ANIM_TRIGGER_POP_UP = "PopUp";

    private const string TXT_KEY_COMING_SOON = "parent_area_shop_coming_soon";
    private const string TXT_KEY_PURCHASED = "parent_area_shop_purchased";

    /// <summary>
    /// Replaced, not added to, on each Init, so the item reports to one listener at a time.
    /// </summary>
    private Action<UIParentAreaShopItem> OnShopItemClickEvent;

    [SerializeField]
    private SyteraProductTag m_ProcutTag;
    private Text m_TxtPrice;
    private Text m_TxtHint;
    private Image m_ImageLock;
    private Animator m_Animator;
    private bool m_IsPurchased;

    [Tooltip("since 20180706 layout shall be different depending on enabled item, f.ex. if bundle is invisible, doody and citty shall be placed in a horizontal line not vertically ")]
    [SerializeField]
    private ReactToDisabledProduct reactToDisabledProducts;

    [System.Serializable]
    public class ReactToDisabledProduct {
        public bool enableFeature;
        public SyteraProductTag[] productsToReactTo=new SyteraProductTag[] { SyteraProductTag.Bundle };
        public Transform newParentToUse;
        [HideInInspector]
        public  Transform originalParent;
        public GameObject disableGameObject;
    }

    [Tooltip("Allow to disable stuff like 'best-price' info when product is purchased")]
    [SerializeField]
    private GameObject[] disableWhenPurchased;

    private Image btnSignImage;
    private bool m_IsAvailable;

    #region public_interface
    /// <summary>
    /// IAP tag to identify item
    /// </summary>
    public SyteraProductTag ProcutTag
    {
        get
        {
            return m_ProcutTag;
        }
    }

    /// <summary>
    /// set and get purchased state
    /// </summary>
    public bool IsPurchased
    {
        get
        {
            return m_IsPurchased;
        }

        set
        {
            m_IsPurchased = value;
            // Redraws immediately. The shop sets IsAvailable before IsPurchased, so both values
            // are current on the second redraw.
            Invalidate();
        }
    }

    public bool IsAvailable
    {
        get
        {
            return m_IsAvailable;
        }

        set
        {
            m_IsAvailable = value;
            Invalidate();
        }
    }

    public void Init(Action<UIParentAreaShopItem> onClickListener)
    {
        var texts = GetComponentsInChildren<Text>(true);
        // First throws when no child has the name, so every item needs children named TxtPrice,
        // TxtHint, BtnBG, BtnSign and Icon.
        m_TxtPrice = texts.First(t => t.name.Equals("TxtPrice"));
        m_TxtHint = texts.First(t => t.name.Equals("TxtHint"));

        var buttons = GetComponentsInChildren<Button>(true);
        var btn = buttons.First(t => t.name.Equals("BtnBG"));
        btn.onClick.RemoveAllListeners();
        // The background button also plays the pop-up animation; the sign button only reports the
        // click.
        btn.onClick.AddListener(PopUp);
        btn.onClick.AddListener(OnButtonClick);

        var signBtn = buttons.First(t => t.name.Equals("BtnSign"));
        signBtn.onClick.RemoveAllListeners();
        signBtn.onClick.AddListener(OnButtonClick);
        btnSignImage = signBtn.GetComponent<Image>();

        var images = GetComponentsInChildren<Image>(true);
        m_ImageLock = images.First(t => t.name.Equals("Icon"));

        m_Animator = GetComponent<Animator>();

        OnShopItemClickEvent = null;
        OnShopItemClickEvent += onClickListener;
    }

    public void OnButtonClick()
    {
        if (OnShopItemClickEvent!=null)
            OnShopItemClickEvent(this);
    }

    /// <summary>
    /// set visual stuff according to purchased state & availablitiy
    /// </summary>
    public void Invalidate()
    {
        // Exactly one of price and hint is shown, and the price only while the item is available
        // and unbought.
        m_TxtPrice.gameObject.SetActive(IsAvailable && !IsPurchased);
        m_TxtHint.gameObject.SetActive(!IsAvailable || IsPurchased);
        m_ImageLock.sprite = !IsPurchased && IsAvailable ? SpriteReference.GetMiscReferences().GetSprite("IconLocked") : SpriteReference.GetMiscReferences().GetSprite("IconUnLocked");

        // Availability is checked first, so an unavailable item reads coming soon even when marked
        // purchased.
        if (!IsAvailable)
            m_TxtHint.GetComponent<LS_LocalizeText>().SetKey(TXT_KEY_COMING_SOON);
        else if (IsPurchased)
            m_TxtHint.GetComponent<LS_LocalizeText>().SetKey(TXT_KEY_PURCHASED);

        // The sign image is optional and stays null when BtnSign has no Image.
        if (btnSignImage!=null)
        {
            btnSignImage.sprite = !IsPurchased && IsAvailable ? 
                SpriteReference.GetMiscReferences().GetSprite("IconSignNotPurchased") : SpriteReference.GetMiscReferences().GetSprite("IconSignPurchased");
        }
        if (disableWhenPurchased != null && disableWhenPurchased.Length > 0)
        {
            for (int i = 0; i < disableWhenPurchased.Length; i++)
            {
                if (disableWhenPurchased[i]!=null)
                    disableWhenPurchased[i].SetActive(!IsPurchased);
            }
        }
    }


    /// <summary>
    /// since bundle can be diabled , parent area shop item position shall change in some cases
    /// 
    /// </summary>
    public void HandelDisabledItem(List<SyteraProductTag> disabledItems)
    {
        if (reactToDisabledProducts != null && reactToDisabledProducts.enableFeature)
        {
            if (reactToDisabledProducts.originalParent == null)
                reactToDisabledProducts.originalParent = transform.parent;

            // One watched tag in the shop's hidden list is enough to move the item.
            bool anyDisabled = false;
            for (int i = 0; i < reactToDisabledProducts.productsToReactTo.Length; i++)
            {
                if(disabledItems.Contains(reactToDisabledProducts.productsToReactTo[i])) {
                       anyDisabled = true;
                       break;
                }

            }
            if (anyDisabled) {
                // Skipped when the item already sits under the new parent, so repeated passes do
                // not re-parent it.
                if (reactToDisabledProducts.newParentToUse != null && this.transform.parent != reactToDisabledProducts.newParentToUse)
                {
                    this.transform.SetParent(reactToDisabledProducts.newParentToUse);

                }
                if (reactToDisabledProducts.disableGameObject != null)
                {
                    reactToDisabledProducts.disableGameObject.SetActive(false);
                }
            }
            else {
                // Restores the parent remembered on the first call. With no watched product
                // hidden, this runs on every pass.
                this.transform.SetParent(reactToDisabledProducts.originalParent);
                if (reactToDisabledProducts.disableGameObject != null)
                    reactToDisabledProducts.disableGameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// play popup animation
    /// </summary>
    public void PopUp()
    {
        m_Animator.SetTrigger(ANIM_TRIGGER_POP_UP);
    }

    /// <summary>
    /// set local price of item
    /// </summary>
    /// <param name="price"></param>
    public void SetPrice(string price)
    {
        m_TxtPrice.text = price;
    }
    #endregion
}
