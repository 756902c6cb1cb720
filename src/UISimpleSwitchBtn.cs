/*
 * Shows a two-state switch as two toggle buttons, only one of them visible at a time, plus
 * optional indicator icons and extra buttons that force a state. Clicking the visible toggle flips
 * to the other state. Switch redraws and then reports the new state through OnSwitched unless
 * called with isInit. Listeners are wired in Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// simple on/off switch
/// </summary>
public class UISimpleSwitchBtn : MonoBehaviour
{

    [SerializeField]
    private Button toggleOn;
    [SerializeField]
    private Button toggleOff;

    [SerializeField]
    private Image indicatorOnIcon;
    [SerializeField]
    private Image indicatorOffIcon;

    public Button[] btnsToSwitchOn;
    public Button[] btnsToSwitchOff;

    /// <summary>
    /// A public delegate field; every Switch call without isInit invokes all attached handlers.
    /// </summary>
    public Action<bool> OnSwitched;

    private bool initDone;

    private void Start()
    {
        Init();
    }

    void Init()
    {
        toggleOn.onClick.RemoveAllListeners();
        // The on-toggle is visible while on, so clicking it switches off; the off-toggle likewise
        // switches on.
        toggleOn.onClick.AddListener(()=>this.Switch(false));

        for (int i = 0; i < btnsToSwitchOn.Length; i++)
        {
            btnsToSwitchOn[i].onClick.RemoveAllListeners();
            btnsToSwitchOn[i].onClick.AddListener(() => this.Switch(true));
        }

        toggleOff.onClick.RemoveAllListeners();
        toggleOff.onClick.AddListener(()=>this.Switch(true));

        for (int i = 0; i < btnsToSwitchOff.Length; i++)
        {
            btnsToSwitchOff[i].onClick.RemoveAllListeners();
            btnsToSwitchOff[i].onClick.AddListener(() => this.Switch(false));
        }

        initDone = true;

    }

    /// <summary>
    /// set switch to on or off after click
    /// </summary>
    /// <param name="toOn"></param>
    public void Switch(bool toOn,bool isInit=false)
    {
        this.toggleOn.gameObject.SetActive(toOn);
        this.toggleOff.gameObject.SetActive(!toOn);

        if (this.indicatorOnIcon != null)
        {
            // The icon for the state not in effect is drawn at half alpha with its RGB kept. For
            // example, when on, indicatorOnIcon is opaque and indicatorOffIcon has alpha 0.5.
            this.indicatorOnIcon.color = GetStateColor(this.indicatorOnIcon, !toOn);
        }
        if (this.indicatorOffIcon != null)
        {
            this.indicatorOffIcon.color = GetStateColor(this.indicatorOffIcon , toOn);
        }

        // isInit lets a caller set the state without raising OnSwitched.
        if (!isInit && OnSwitched!=null) {
            OnSwitched(toOn);
        }

    }

    private Color GetStateColor(Image image, bool transparentState) {
        return new Color(image.color.r, image.color.g, image.color.b, transparentState ?
            0.5f:1f);
    }
}
