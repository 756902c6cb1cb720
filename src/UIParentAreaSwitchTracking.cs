using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// script attached to prefab , which will be instanciated by Parent/Kids area, to configure tracking
/// has listener on started state, to trigger tracking api
/// </summary>
public class UIParentAreaSwitchTracking : MonoBehaviour
{

   
    /// <summary>
    /// Shows the saved tracking state before subscribing, so showing it does not write the state
    /// back.
    /// </summary>
    private void Start()
    {

        switchBtn.Switch(HelperTracking.IsOn());

        switchBtn.OnSwitched -= this.OnSwitched;
        switchBtn.OnSwitched += this.OnSwitched;
        // The switch, label and info text are hidden, but the saved state and the listener stay
        // set.
        if (HelperTracking.TRACKING_REMOVED) {
            this.switchBtn.gameObject.SetActive(false);
            this.label.SetActive(false);
            this.infoTextbelowSwitch.SetActive(false);
            Debug.LogWarning("switch tracking ui disabled, tracking is removed for build, see HelperTracking.TRACKING_REMOVED for details ");
        } 
    }

    private void OnSwitched(bool toOn)
    {
        HelperTracking.SetOn(toOn);
    }

    [SerializeField]
    private UISimpleSwitchBtn switchBtn;
    [SerializeField]
    private GameObject label;

    [SerializeField]
    private GameObject infoTextbelowSwitch;
}
