/*
 * Holds an on/off state and raises inspector events for it: On or Off to match the new state, plus
 * OnToggle with the state for the Toggle methods and for EventAtStart.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class OnEvent : UnityEvent
{

}

[System.Serializable]
public class OffEvent : UnityEvent
{

}

[System.Serializable]
public class ToggleEvent : UnityEvent<bool>
{

}

public class OnOff : MonoBehaviour
{

    public OnEvent On;
    public OffEvent Off;
    public ToggleEvent OnToggle;

    public bool IsOn;

    public bool EventAtStart=false;
    // Use this for initialization
    void Start()
    {
        if(EventAtStart)
        {
            RaiseEvents();
        }


    }


    public void Toggle()
    {
        IsOn = !IsOn;

        RaiseEvents();
    }

    public void Toggle(bool toggle)
    {
        IsOn = toggle;

        RaiseEvents();
    }

    /// <summary>
    /// SetOn and SetOff raise only On or Off, never OnToggle.
    /// </summary>
    public void SetOn()
    {
        IsOn = true;

        RaiseEvents(false);
    }

    public void SetOff()
    {
        IsOn = false;

        RaiseEvents(false);
    }

    /// <summary>
    /// Example: Toggle() with IsOn false sets it to true, invokes On, then invokes OnToggle(true).
    /// </summary>
    void RaiseEvents(bool toggle = true)
    {
        if (IsOn)
        {

            if (On != null)
                On.Invoke();
        }
        else
        {
            if (Off != null)
                Off.Invoke();
        }

        if (toggle)
            if (OnToggle != null)
                OnToggle.Invoke(IsOn);
    }
}
