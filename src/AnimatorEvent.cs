/*
 * When an animator state using this behaviour is entered or exited, it can call the start or
 * finish hook on the animator object's AnimationEvent component. It then invokes the entries of
 * that component's Events list whose indices are listed for enter or exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AnimatorTrigger : UnityEvent { }

/// <summary>
/// version 0.57
/// </summary>
public class AnimatorEvent : StateMachineBehaviour
{
    // dont touch this setting
    // when liste elements are used, readd listeners

    #region VARIABLES

    public bool CallStartEvent;

    public bool CallEndEvent;

    /// <summary>
    /// Indices into the AnimationEvent's Events list that are invoked on state exit;
    /// CallEnterEventID does the same on enter.
    /// </summary>
    public List<int> CallExitEventID;

    public List<int> CallEnterEventID;

    #endregion VARIABLES



    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Nothing is called when the animator's object has no AnimationEvent.
        if (animator.GetComponent<AnimationEvent>() != null)
            if (CallStartEvent)
            {
                var AE = animator.GetComponent<AnimationEvent>();
                AE.OnAnimationStart();
            }

        if (animator.GetComponent<AnimationEvent>())
        {
            var IE = animator.GetComponent<AnimationEvent>();

            // Out-of-range indices and null entries are skipped: with 3 Events, IDs -1 and 3 are
            // ignored and IDs 0 to 2 are invoked.
            foreach (var ID in CallEnterEventID)
                if (ID < IE.Events.Count && ID >= 0 && IE.Events.Count != 0 && IE.Events[ID] != null)
                    IE.Events[ID].Invoke();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.GetComponent<AnimationEvent>() != null)
            if (CallEndEvent)
            {
                var AE = animator.GetComponent<AnimationEvent>();
                AE.OnAnimationFinish();
            }

        if (animator.GetComponent<AnimationEvent>())
        {
            var IE = animator.GetComponent<AnimationEvent>();

            foreach (var ID in CallExitEventID)
                if (ID < IE.Events.Count && ID >= 0 && IE.Events.Count > 0 && IE.Events[ID] != null)
                    IE.Events[ID].Invoke();
        }
    }
}
