/*
 * Controls a parent-only area made of four child pages: a lock puzzle, settings, an imprint and a
 * shop. Init finds and initialises each page, routes its buttons to OnButtonClick and routes the
 * lock's solved event to OnLockSolvedEvent. Init must run before any Show call, because those
 * calls read the page dictionary it fills. ShowSettings and ShowShop show the lock first and
 * remember the requested page, while ShowLockForCustomEvent reuses the lock to gate a caller's
 * callback instead.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIParentArea : MonoBehaviour
{
    private const int PAGE_ID_LOCK = 0;
    private const int PAGE_ID_SETTINGS = 1;
    private const int PAGE_ID_IMPRINT = 2;
    private const int PAGE_ID_SHOP = 3;

    private const int BUTTON_LOCK_CLOSE = 0;
    private const int BUTTON_SETTINGS_BACK = 1;
    private const int BUTTON_SETTINGS_SHOP = 2;
    private const int BUTTON_IMPRINT_BACK = 3;
    private const int BUTTON_SHOP_BACK = 4;

    /// <summary>
    /// Raised with true on enable and false on disable; Init's direct OnEnable call also raises it
    /// with true.
    /// </summary>
    public System.Action<bool> OnActiveStateChanged;

    public UnityEvent OnCloseEvent;

    private Dictionary<int, GameObject> m_Pages;
    /// <summary>
    /// The page to open once the lock is solved; ShowPage stores every requested id here, whether
    /// or not it forces the lock.
    /// </summary>
    private int m_PendingPageId;
    private int m_CurrentPageId;
    private bool m_Initialized;

    /// <summary>
    /// When set, the lock is gating customActionAfterLockSolved rather than a page, which changes
    /// what solving or closing the lock does.
    /// </summary>
    private bool lockUsedForCustomEvent = false;
    private System.Action<bool> customActionAfterLockSolved;

    public void Init()
    {
        if (m_Initialized)
        {
            return;
        }

        m_Pages = new Dictionary<int, GameObject>();

        UIParentAreaLock eLock = GetComponentInChildren<UIParentAreaLock>(true);
        eLock.Init();
        eLock.OnBackButtonClickEvent.AddListener(() => { OnButtonClick(BUTTON_LOCK_CLOSE); });
        eLock.OnSolvedEvent.AddListener(OnLockSolvedEvent);
        m_Pages.Add(PAGE_ID_LOCK, eLock.gameObject);

        UIParentAreaSettings eSettings = GetComponentInChildren<UIParentAreaSettings>(true);
        eSettings.Init();
        eSettings.OnBackButtonClickEvent.AddListener(() => { OnButtonClick(BUTTON_SETTINGS_BACK); });
        eSettings.OnShopButtonClickEvent.AddListener(() => { OnButtonClick(BUTTON_SETTINGS_SHOP); });
        m_Pages.Add(PAGE_ID_SETTINGS, eSettings.gameObject);

        UIParentAreaImprint eImprint = GetComponentInChildren<UIParentAreaImprint>(true);
        eImprint.Init();
        eImprint.OnBackButtonClickEvent.AddListener(() => { OnButtonClick(BUTTON_IMPRINT_BACK); });
        m_Pages.Add(PAGE_ID_IMPRINT, eImprint.gameObject);

        UIParentAreaShop eShop = GetComponentInChildren<UIParentAreaShop>(true);
        eShop.Init();
        eShop.OnBackButtonClickEvent.AddListener(() => { OnButtonClick(BUTTON_SHOP_BACK); });
        m_Pages.Add(PAGE_ID_SHOP, eShop.gameObject);

        m_PendingPageId = PAGE_ID_SHOP;

        m_Initialized = true;

        OnEnable();
    }

    public void OnEnable()
    {
        if (OnActiveStateChanged != null)
            OnActiveStateChanged(true);

        if (!m_Initialized)
        {
            return;
        }
    }

    public void OnDisable()
    {
        if (OnActiveStateChanged != null)
            OnActiveStateChanged(false);
    }

    public void OnButtonClick(int id)
    {
        // Closing the lock during a custom gate reports false to the caller and clears the gate
        // before the area closes below.
        if (id == BUTTON_LOCK_CLOSE && lockUsedForCustomEvent)
        {
            lockUsedForCustomEvent = false;
            customActionAfterLockSolved?.Invoke(false);
            customActionAfterLockSolved = null;
        }

        AudioEffectManager.Instance.PlayAudioEffect(AudioEffectManager.Instance.DefaultIconBtnTab);

        // Only the settings shop button moves to another page, and it opens the shop directly
        // without the lock; every other id, including each back button, hides the whole area and
        // raises OnCloseEvent.
        if (id == BUTTON_SETTINGS_SHOP)
        {
            ShowPage(PAGE_ID_SHOP, false);
        }
        else
        {
            gameObject.SetActive(false);
            if (OnCloseEvent != null)
                OnCloseEvent.Invoke();
        }
    }

    public void OnLockSolvedEvent()
    {
        // In the normal flow this opens the page that ShowPage stored as pending, now without the
        // lock. In a custom gate the callback gets true and is dropped so it cannot fire twice,
        // and the area hides.
        if (!lockUsedForCustomEvent)
        {
            ShowPage(m_PendingPageId, false);
        }
        else
        {
            customActionAfterLockSolved?.Invoke(true);
            customActionAfterLockSolved = null;
            lockUsedForCustomEvent = false;
            gameObject.SetActive(false);
        }
    }

    public void ShowSettings()
    {
        ShowPage(PAGE_ID_SETTINGS);
    }

    public void ShowImprint()
    {
        ShowPage(PAGE_ID_IMPRINT, false);
    }

    public void ShowShop()
    {
        ShowPage(PAGE_ID_SHOP);
    }

    /// <summary>
    /// With forceLock, the lock page is made visible while id waits in m_PendingPageId. For
    /// example, ShowSettings sets pending to 1 and current to 0, and solving the lock later calls
    /// ShowPage(1, false).
    /// </summary>
    private void ShowPage(int id, bool forceLock = true)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        m_PendingPageId = id;
        m_CurrentPageId = forceLock ? PAGE_ID_LOCK : id;

        m_Pages.Keys.ForEach((k) => m_Pages[k].gameObject.SetActive(k == m_CurrentPageId));

        if (openPage != null)
        {
            openPage(m_CurrentPageId);
        }
    }

    public void ShowLockForCustomEvent(System.Action<bool> actionAfterLockSolved)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        this.customActionAfterLockSolved = actionAfterLockSolved;
        lockUsedForCustomEvent = true;

        m_Pages.Keys.ForEach((k) => m_Pages[k].gameObject.SetActive(k == PAGE_ID_LOCK));
    }

    private System.Action<int> openPage;
}
