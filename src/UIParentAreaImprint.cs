/*
 * Shows a pop-up page with a back button and scrollable text areas, and resets their scroll
 * positions each time it appears. Init wires the back button to OnBackButtonClickEvent and caches
 * the Animator, and OnEnable does nothing until Init has run.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class UIParentAreaImprint : MonoBehaviour
{
    private const int SCROLL_BAR_IMPRINT = 0;
    private const int SCROLL_BAR_PRIVACY_POLICY = 1;

    private const string ANIM_TRIGGER_POP_UP = "PopUp";

    public UnityEngine.Events.UnityEvent OnBackButtonClickEvent;

    [SerializeField] private UnityEngine.UI.ScrollRect[] m_ScrollBars;

    private Animator m_Animator;

    private bool m_Initialized;

    public void Init()
    {
        Button bBack = GetComponentInChildren<Button>(true);
        bBack.onClick.RemoveAllListeners();
        bBack.onClick.AddListener(() =>
        {
            if (OnBackButtonClickEvent != null)
                OnBackButtonClickEvent.Invoke();
        });

        m_Animator = GetComponent<Animator>();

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

        m_Animator.SetTrigger(ANIM_TRIGGER_POP_UP);

        UpdateScrollBarsDelayed();
    }

    private void UpdateScrollBarsDelayed(float delay = 0.1f)
    {
        // Runs through Invoke by method name, so renaming UpdateScrollBars would silently stop the
        // reset.
        Invoke("UpdateScrollBars", delay);
    }

    private void UpdateScrollBars()
    {
        m_ScrollBars.ForEach((s) =>
        {
            // A value of 1 is the top of the content; the sibling Scrollbar found through the
            // parent is also moved back to its anchor.
            s.verticalNormalizedPosition = 1f;

            RectTransform eRectScrollBar = s.transform.parent.GetComponentInChildren<Scrollbar>(true).GetComponent<RectTransform>();
            eRectScrollBar.anchoredPosition = Vector2.zero;
        });
    }
}
