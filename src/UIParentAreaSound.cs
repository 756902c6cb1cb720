/*
 * Links two on/off panels to the stored sound-effect and music settings. Init seeds each panel
 * from SoundHelper and gives it a callback with its fixed index. When a panel flips, the matching
 * SoundHelper flag is saved and the same value goes to the GameManager. Each panel shows its state
 * with two buttons whose sprites swap and two toggle buttons, only one of them visible, and flips
 * only on clicks that ask for the other state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// two switches - on / off for music & sound effects
/// </summary>
public class UIParentAreaSound : MonoBehaviour 
{
    /// <summary>
    /// Indices into m_Panels, so the inspector array needs the sound panel first and the music
    /// panel second.
    /// </summary>
    private const int PANEL_SOUND = 0;
    private const int PANEL_MUSIC = 1;

    [SerializeField]
    private UIParentAreaSoundPanel[] m_Panels;

    #region public_interface
    /// <summary>
    /// access switch by id by index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private UIParentAreaSoundPanel this[int index]
    {
        get
        {
            return m_Panels[index];
        }
    }

    public void Init()
    {
        // Seeding sets Enabled, which only redraws; the callback fires only from a user click.
        this[PANEL_SOUND].Init(SoundHelper.SoundEnabled, () => OnToggleStateChanged(PANEL_SOUND));
        this[PANEL_MUSIC].Init(SoundHelper.MusicEnabled, () => OnToggleStateChanged(PANEL_MUSIC));
    }

    public void OnToggleStateChanged(int id)
    {
        switch (id)
        {
            case PANEL_SOUND:
                // The panel has already flipped Enabled before calling back, so its value is the
                // new choice.
                SoundHelper.SoundEnabled = this[PANEL_SOUND].Enabled;
                Singleton<GameManager>.Instance.PlaySoundEffects = this[PANEL_SOUND].Enabled;
                break;
            case PANEL_MUSIC:
                SoundHelper.MusicEnabled = this[PANEL_MUSIC].Enabled;
                Singleton<GameManager>.Instance.PlayMusic = this[PANEL_MUSIC].Enabled;
                break;
        }
    }
    #endregion
}

/// <summary>
/// each part on/off incl. preview for each
/// has two ui switches on / off 
/// </summary>
[System.Serializable]
public class UIParentAreaSoundPanel
{
    private const int BUTTON_TOGGLE_ON = 0;
    private const int BUTTON_TOGGLE_OFF = 1;
    private const int BUTTON_ON = 2;
    private const int BUTTON_OFF = 3;

    [SerializeField]
    private Button m_ButtonOn;
    [SerializeField]
    private Button m_ButtonOff;
    [SerializeField]
    private Button m_ButtonToggleOn;
    [SerializeField]
    private Button m_ButtonToggleOff;

    [Header("Background")]

    [SerializeField]
    private Sprite m_SpriteOnActive;
    [SerializeField]
    private Sprite m_SpriteOnInActive;
    [SerializeField]
    private Sprite m_SpriteOffActive;
    [SerializeField]
    private Sprite m_SpriteOffInActive;

    private Action OnToggleStateChangedEvent;

    private bool m_Enabled;

    public bool Enabled
    {
        get
        {
            return m_Enabled;
        }

        set
        {
            m_Enabled = value; Invalidate();
        }
    }

    public void Init(bool enabled, Action onToggleStateChangedListener)
    {
        Enabled = enabled;

        OnToggleStateChangedEvent = onToggleStateChangedListener;

        m_ButtonOn.onClick.RemoveAllListeners();
        m_ButtonOn.onClick.AddListener(() => OnButtonClick(BUTTON_ON));

        m_ButtonOff.onClick.RemoveAllListeners();
        m_ButtonOff.onClick.AddListener(() => OnButtonClick(BUTTON_OFF));

        m_ButtonToggleOn.onClick.RemoveAllListeners();
        m_ButtonToggleOn.onClick.AddListener(() => OnButtonClick(BUTTON_TOGGLE_ON));

        m_ButtonToggleOff.onClick.RemoveAllListeners();
        m_ButtonToggleOff.onClick.AddListener(() => OnButtonClick(BUTTON_TOGGLE_OFF));
    }

    public void OnButtonClick(int id)
    {
        // Only clicks that ask for the other state flip it. While on, that is the Off button or
        // the visible on-toggle; while off, the On button or the visible off-toggle. For example,
        // BUTTON_ON while enabled does nothing.
        if ((Enabled && (id == BUTTON_OFF || id == BUTTON_TOGGLE_ON)) || (!Enabled && (id == BUTTON_ON || id == BUTTON_TOGGLE_OFF)))
        {
            Enabled = !Enabled;
            OnToggleStateChangedEvent();
        }
    }

    public void Invalidate()
    {
        // The On and Off buttons always show opposite sprite states.
        m_ButtonOn.image.sprite = Enabled ? m_SpriteOnActive : m_SpriteOnInActive;
        m_ButtonOff.image.sprite = Enabled ? m_SpriteOffInActive : m_SpriteOffActive;

        m_ButtonToggleOn.gameObject.SetActive(Enabled);
        m_ButtonToggleOff.gameObject.SetActive(!Enabled);
    }
}
