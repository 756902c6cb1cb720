/*
 * Drives a settings page with tabs for sound, links and app rating, plus back and shop buttons.
 * Init wires the two named buttons to their events, binds each toggle to the tab with the same
 * index, initialises the sound tab and reads the link URLs from localization. Every enable resets
 * the page to the sound tab. Each tab switch updates tab visibility, toggle colours and glows,
 * then fires the tab and pop-up animator triggers.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class UIParentAreaSettings : MonoBehaviour
{
    private const int TAB_SOUND = 0;
    private const int TAB_LINKS = 1;
    private const int TAB_RATE_APP = 2;
    private const int LINK_COUNT = 1;

    private const string ANIM_TRIGGER_POP_UP = "PopUp";

    private const string ANIM_TRIGGER_TAB = "Tab_";
    private const string TEXT_RESOURCE_ID_LUNK_URL = "parent_area_settings_link_url_";

    private static readonly Color COLOR_TAB_ACTIVE = "#B88858FF".ToColor();
    private static readonly Color COLOR_TAB_INACTIVE = "#A06228FF".ToColor();

    public UnityEngine.Events.UnityEvent OnBackButtonClickEvent;
    public UnityEngine.Events.UnityEvent OnShopButtonClickEvent;

    [SerializeField] private Button[] m_Toggles;
    [SerializeField] private Image[] m_ToggleSigns;
    [SerializeField] private Image[] m_ToggleGlows;
    [SerializeField] private GameObject[] m_Tabs;

    private Animator m_Animator;

    private string[] m_WebLinkUrl;
    private bool m_Initialized;

    private int m_CurrentTab;

    private string RATE_APP_LINK_ANDROID = "https://play.google.com/store/apps/details?id=de.talralia.homeandfriends";
    private string RATE_APP_LINK_iOS = "https://itunes.apple.com/app/idYOUR_APP_ID";

    public void Init()
    {
        Button[] eButtons = GetComponentsInChildren<Button>(true);

        Button bBack = eButtons.First(b => b.name.Equals("BtnBack"));
        bBack.onClick.RemoveAllListeners();
        bBack.onClick.AddListener(() =>
        {
            if (OnBackButtonClickEvent != null)
                OnBackButtonClickEvent.Invoke();
        });

        Button bShop = eButtons.First(b => b.name.Equals("BtnShop"));
        bShop.onClick.RemoveAllListeners();
        bShop.onClick.AddListener(() =>
        {
            if (OnShopButtonClickEvent != null)
                OnShopButtonClickEvent.Invoke();
        });

        m_Toggles.ForEach((t, i) =>
        {
            t.onClick.RemoveAllListeners();
            t.onClick.AddListener(() => OnToggleClick(i));
        });

        m_Tabs[TAB_SOUND].GetComponent<UIParentAreaSound>().Init();

        m_Animator = GetComponent<Animator>();

        // Localization keys are numbered from 1, so link id 0 in OnWebLinkClick reads the key
        // ending in 1.
        m_WebLinkUrl = Enumerable.Range(0, LINK_COUNT).Select(i => LS_LocalizationManager.instance.GetText(TEXT_RESOURCE_ID_LUNK_URL + (i + 1))).ToArray();

        m_Initialized = true;

        if (gameObject.activeInHierarchy)
        {
            OnEnable();
        }
    }

    public void OnEnable()
    {
        if (!m_Initialized)
        {
            return;
        }

        // forceUpdate is needed because m_CurrentTab may still equal the sound tab from a previous
        // showing, which would otherwise skip the visual refresh and animation.
        SetCurrentTab(TAB_SOUND, true);
    }

    public void OnToggleClick(int id)
    {
        SetCurrentTab(id);
    }

    public void OnWebLinkClick(int id)
    {
        Application.OpenURL(m_WebLinkUrl[id]);
    }

    public void OnRateAppClick()
    {        
        string link = RATE_APP_LINK_ANDROID;       

        Application.OpenURL(link);
    }

    private void SetCurrentTab(int tab, bool forceUpdate = false)
    {
        // Clicking the already selected toggle does nothing, so the pop-up animation does not
        // replay.
        if (!forceUpdate && m_CurrentTab == tab)
        {
            return;
        }

        m_CurrentTab = tab;

        // The tab, sign and glow arrays are matched by index to the toggle ids, so all four arrays
        // must share the same order.
        m_Tabs.ForEach((t, i) => t.gameObject.SetActive(i == m_CurrentTab));
        m_ToggleSigns.ForEach((s, i) => s.color = i == m_CurrentTab ? COLOR_TAB_ACTIVE : COLOR_TAB_INACTIVE);
        m_ToggleGlows.ForEach((g, i) => g.gameObject.SetActive(i == m_CurrentTab));

        // Trigger names are one-based: tab 0 fires Tab_1.
        m_Animator.SetTrigger(ANIM_TRIGGER_TAB + (m_CurrentTab + 1));
        
        PopUp();
    }

    private void PopUp()
    {
        m_Animator.SetTrigger(ANIM_TRIGGER_POP_UP);
    }
}
