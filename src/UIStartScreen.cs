/*
 * Runs the start menu. Start wires its child buttons to OnButtonClick by position, sets up the
 * shared parent area for settings, imprint and shop, and hides that area. Opening a panel hides
 * the start screen, and closing the parent area brings it back; each change is reported through
 * OnStartScreenActive. Play and skip keep the screen up and fire its zoom animation or the
 * OnIntroSkipped callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Playables;
using System;


[RequireComponent(typeof(Animator))]
public class UIStartScreen : MonoBehaviour
{
    /// <summary>
    /// Button ids are positions in m_Buttons, so they follow the order of the child buttons in the
    /// hierarchy after excluded ones are removed.
    /// </summary>
    const int BUTTON_SETTINGS = 0;
    const int BUTTON_IMPRINT = 1;
    const int BUTTON_SHOP = 2;
    const int BUTTON_PLAY = 3;
    const int BUTTON_SKIP = 4;

    const string ANIM_TRIGGER_POP_IN = "PopIn";
    const string ANIM_TRIGGER_POP_OUT = "PopOut";
    const string ANIM_TRIGGER_ZOOM_IN = "ZoomIn";
    

    PlayAudio playAudio;
    [SerializeField] AudioClip playBtnSound;
    List<Button> m_Buttons;
    public System.Action OnIntroSkipped;

    Animator m_Animator;
    UIParentArea m_ParentArea;


    bool m_Initialized;

    #region unity messages
    [SerializeField]
    PlayableDirector playableDirectorIntro;

    Button this[int index] { get { return m_Buttons[index]; } }

    public void Start()
    {
        // Passing true includes inactive buttons, so hidden ones still get ids.
        Button[] buttons = GetComponentsInChildren<Button>(true);
        m_Buttons = new List<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons carrying UIStartScreenStoererBtn get no id and keep their own listeners.
            if (buttons[i].GetComponent<UIStartScreenStoererBtn>())
                continue;

            m_Buttons.Add(buttons[i]);
        }
        m_Buttons.ForEach((b, i) => {
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => OnButtonClick(i));
        });
        m_Animator = GetComponent<Animator>();
        m_ParentArea = FindObjectOfType<UIManager>().ParentArea;
        m_ParentArea.Init();
        m_ParentArea.OnCloseEvent.RemoveAllListeners();
        // Closing the parent area shows the start screen again, which runs OnEnable and the
        // pop-in, and tells OnStartScreenActive (the promotion button).
        m_ParentArea.OnCloseEvent.AddListener(() => {
            SetStartScreenActive(true);
        });
        m_ParentArea.gameObject.SetActive(false);
        m_Initialized = true;
        // Unity calls OnEnable before Start, while m_Initialized is still false, so the first
        // pop-in is triggered here.
        OnEnable();
    }
    #endregion

    #region lifecycle
    public void OnEnable()
    {
        if (!m_Initialized)
        {
            return;
        }
        PopIn();
    }
    public void OnStart()
    {
        // Always starts house 1 at level 1 from the outside position.
        UIManager.Instance.EnableLoadingScreen(true);
        GameManager.Instance.HouseID = 1;
        GameManager.Instance.LevelManger.LoadLevel(1, LevelPosition.OUTSIDE);
    }

    public void OnShopBtnClicked()
    {
        PlayDefaultBtnSound();
        m_ParentArea.ShowShop();
        SetStartScreenActive(false);
    }
    #endregion

    #region events

    public void OnButtonClick(int id)
    {
        switch (id)
        {
            case BUTTON_SETTINGS:
                PlayDefaultBtnSound();
                m_ParentArea.ShowSettings();
                break;
            case BUTTON_IMPRINT:
                PlayDefaultBtnSound();
                m_ParentArea.ShowImprint();
                break;
            case BUTTON_SHOP:
                OnShopBtnClicked();
               
                break;
            case BUTTON_PLAY:
                m_Animator.SetTrigger(ANIM_TRIGGER_POP_OUT);
                m_Animator.SetTrigger(ANIM_TRIGGER_ZOOM_IN);
                AudioEffectManager.Instance.PlayAudioEffect(playBtnSound, false, true);
                break;
            case BUTTON_SKIP:
                PlayDefaultBtnSound();
                this[BUTTON_SKIP].gameObject.SetActive(false);
                if(OnIntroSkipped!=null)OnIntroSkipped();
                break;
        }

        // Settings, imprint, shop and any unknown id hide the start screen. For shop this is the
        // second hide, after the one in OnShopBtnClicked.
        if (id != BUTTON_PLAY && id != BUTTON_SKIP)
        {
            SetStartScreenActive(false);
        }
    }
    #endregion

    #region internal
    public System.Action <bool> OnStartScreenActive;
    void SetStartScreenActive(bool active)
    {
        // Reactivating the object runs OnEnable, which replays the pop-in animation.
        gameObject.SetActive(active);
        if (OnStartScreenActive != null)
        {
            OnStartScreenActive(active);
        }
    }
    void PopIn()
    {
        m_Animator.SetTrigger(ANIM_TRIGGER_POP_IN);
    }

    void PlayDefaultBtnSound()
    {
        AudioEffectManager.Instance.PlayAudioEffect(AudioEffectManager.Instance.DefaultIconBtnTab, false, false);
    }

    public double GetIntroTime()
    {
        // Length of the intro timeline in seconds.
        return playableDirectorIntro.duration;
    }
    #endregion
}
