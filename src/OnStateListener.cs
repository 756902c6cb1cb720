/*
 * Forwards animator state enter and exit calls, each carrying a trigger id, to three kinds of
 * listener: plain C# actions, parameterless UnityEvents and OnState, which also reports whether
 * the state was entered. A trigger id filter can restrict it to a single trigger.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// receives the enter and exit calls of OnStateTrigger behaviours
/// and forwards them to code and inspector listeners
/// </summary>
public class OnStateListener : MonoBehaviour
{
    [Serializable]
    public class StateListenEvent : UnityEvent<bool, int>
    {

    }

    [Serializable]
    public class StateEnterUnityEvent : UnityEvent
    {

    }

    [Serializable]
    public class StateExitUnityEvent : UnityEvent
    {

    }

    public Action OnStateEnterEvent;
    public Action OnStateExitEvent;

    public StateEnterUnityEvent stateEnterUnityEvent;
    public StateExitUnityEvent stateExitUnityEvent;

    [Tooltip("optional, provide value !-1 , to only react on triggers with the given id")]
    [SerializeField]
    private int triggerIdToUse = -1;

    [Tooltip("allow listening if state was entered(true) or exited(false) and provides trigger id")]
    public StateListenEvent OnState = new StateListenEvent();

    public virtual void HandelEnter(int triggerId)
    {
        // A value of -1 accepts every id; any other value, such as 2, ignores calls from triggers
        // whose id is not 2.
        if (triggerIdToUse != -1 && triggerIdToUse != triggerId)
            return;

        // Listeners run in a fixed order: the C# action, then the UnityEvent, then OnState with
        // true and the id.
        if (OnStateEnterEvent != null)
            OnStateEnterEvent.Invoke();

        if (stateEnterUnityEvent != null)
            stateEnterUnityEvent.Invoke();

        if (OnState != null)
            OnState.Invoke(true, triggerId);
    }

    public virtual void HandelExit(int triggerId)
    {
        // Exit uses the same filter and order as enter, with OnState receiving false.
        if (triggerIdToUse != -1 && triggerIdToUse != triggerId)
            return;

        if (OnStateExitEvent != null)
            OnStateExitEvent.Invoke();

        if (stateExitUnityEvent != null)
            stateExitUnityEvent.Invoke();

        if (OnState != null)
            OnState.Invoke(false, triggerId);
    }
}
