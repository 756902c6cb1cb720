using UnityEngine;

/// <summary>
/// Handles the tracking setting stored in prefs; if TRACKING_REMOVED is set, tracking stays off
/// </summary>
public static class HelperTracking
{
    /// <summary>
    /// Changing this key loses every stored choice and falls back to the default.
    /// </summary>
    const string PREF_TRACKING_ON = "woodyHKpTRACK";
    const bool DEFAULT_VALUE_TRACKING_ON = true;
    public static System.Action<bool> SetTracking;

    /// <summary>
    /// returns true if it is activated in prefs
    /// </summary>
    public static bool IsOn()
    {
        if (TRACKING_REMOVED){
            Debug.LogWarning("TRACKING_REMOVED");
            return false;}

        // A missing key counts as on, as the default is true.
        return PlayerPrefs.GetInt(PREF_TRACKING_ON, DEFAULT_VALUE_TRACKING_ON ? 1 : 0) == 1;
    }

    /// <summary>
    /// activate tracking
    /// </summary>
    public static void SetOn(bool toOn)
    {
        if (TRACKING_REMOVED){
            Debug.LogWarning("SetOn ignored, TRACKING_REMOVED");
            return;
        }
        PlayerPrefs.SetInt(PREF_TRACKING_ON, toOn ? 1 : 0);
        if (SetTracking != null)
        {
            SetTracking(toOn);
        }
    }
    /// <summary>
    /// When true, IsOn always reports false and SetOn neither stores nor notifies.
    /// </summary>
    public static  bool TRACKING_REMOVED = false;
}
