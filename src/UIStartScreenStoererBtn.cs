/*
 * Shows a button on the start screen that slides up into view after a delay, then slides back down
 * and deactivates itself. Init runs once, from Start or the first click; it caches the start
 * screen and animator, hides the content and schedules ShowContent and DisableStoerer by name
 * through Invoke, waiting for the intro when GameManager says one plays. Skipping the intro
 * reschedules both timers, and the start screen's active event toggles the whole object.
 */
using UnityEngine;

/// <summary>
/// Stoerer button that "pops out" on the StartScreen
/// </summary>
public class UIStartScreenStoererBtn : MonoBehaviour
{
    #region member variables

    #region Serialized

    [SerializeField]
    OpenLinkByPlattform openLinkByPlattform;

    [SerializeField]
    GameObject content;

    #endregion

    Animator contentAnimator;

    UIParentArea parentArea;

    UIStartScreen uiStartScreen;
    bool initDone = false;

    Vector3 origPosition;
    /// <summary>
    /// A value of -1 turns off the automatic hide; Init and OnIntroSkipped both check for it.
    /// </summary>
    int autoDisabpearAfterSeconds = 8;

    #endregion

    #region MonoBehaviour

    public void Start()
    {
        Init();
    }

    #endregion

    #region Public


    

    public void OnClick()
    {
        // A click can arrive before Start has run, so Init is called here too; initDone makes any
        // repeat call do nothing.
        Init();
        uiStartScreen.OnShopBtnClicked();

    }

    #endregion


    #region Other



    /// <summary>
    /// A failed gate only reactivates the start screen; a successful gate with no link component
    /// returns early and skips that reactivation.
    /// </summary>
    void OnParentGateSolved(bool success)
        {
            if (success)
            {
                if (openLinkByPlattform == null)
                {
                    Debug.LogWarning("OnParentGateSolved, open link failed, openLinkByPlattform is null , please fix inspector setup");

                    return;
                }

                openLinkByPlattform.OpenLink();
            }

            uiStartScreen.gameObject.SetActive(true);

        }
    

    void Init()
    {
        if (!initDone)
        {
            origPosition = transform.position;

            parentArea = FindObjectOfType<UIManager>().ParentArea;
            uiStartScreen = FindObjectOfType<UIStartScreen>();

            contentAnimator = content.GetComponent<Animator>();
            uiStartScreen.OnStartScreenActive += OnStartScreenActive;

            SetContentVisible( false, true );
            // Invoke looks methods up by their string names, so renaming ShowContent or
            // DisableStoerer silently stops these calls.
            Invoke("ShowContent", ( GameManager.Instance.ShowIntroScene ) ? GetIntroDuration() : 1f );

            if (autoDisabpearAfterSeconds != -1)
            {
                // With a 10 s intro, the content shows at 8 s and hides at 16 s, so it stays
                // visible for 8 s either way.
                Invoke( "DisableStoerer", (GameManager.Instance.ShowIntroScene) ? GetIntroDuration()+autoDisabpearAfterSeconds : autoDisabpearAfterSeconds );

                if (GameManager.Instance.ShowIntroScene)
                {
                    uiStartScreen.OnIntroSkipped += OnIntroSkipped;
                }
            }
            


            initDone = true;
        }
    }

    float GetIntroDuration()
    {
        return (float) uiStartScreen.GetIntroTime()-2f; // we need some time to move the bear into frame,thus -2s
    }

    void OnStartScreenActive( bool active )
    {
        SetGameObjectActive( active );
    }

    void SetContentVisible(bool visible, bool animateIn = true)
    {
        content.SetActive( visible);

        if (visible && animateIn )
        {
            AnimatePopIn();
        }
    }

    void ShowContent()
    {
        SetContentVisible(true, true);
    }

    void OnIntroSkipped()
    {
        // Cancelling the pending show keeps the pop-in from running a second time.
        CancelInvoke("ShowContent");
        SetContentVisible( true, true );

        if (autoDisabpearAfterSeconds != -1)
        {
            CancelInvoke("DisableStoerer");
            // The hide timer restarts from the moment of the skip.
            Invoke("DisableStoerer", autoDisabpearAfterSeconds);

        }

    }

    void AnimatePopIn()
    {
        float duration = 2f;

        // MoveFrom starts the object below origPosition and moves it back up to origPosition over
        // 2 s.
        iTween.MoveFrom(gameObject, (origPosition) + Vector3.down * GetMoveDistanceForScreen(), duration);

        if (contentAnimator != null)
        {
            contentAnimator.SetTrigger("effect");
        }
    }

    void DisableStoerer()
    {
        float duration = 2f;

        iTween.MoveTo(gameObject, ( origPosition)  + Vector3.down * GetMoveDistanceForScreen(), duration);
        // SetInactive waits for the same 2 s so the object vanishes only after the slide ends.
        Invoke( "SetInactive", duration );

    }

    private const float MoveDistanceBase = 200f;
    private const float BaseScreenHeight = 768f;

    float GetMoveDistanceForScreen()
    {
        float currentScreenHeight = Screen.height; 

        // The distance scales with screen height: 200 units at 768 px, and 400 at 1536 px.
        float offsetForCompensatingScreenHeight =  MoveDistanceBase * ( currentScreenHeight / BaseScreenHeight );
        return offsetForCompensatingScreenHeight; 
    }

    void SetInactive()
    {
        gameObject.SetActive(false);
    }

    void SetGameObjectActive(bool on)
    {
        gameObject.SetActive(on);
    }

    #endregion


}
