using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on an object with an Animator and holds the events that the AnimatorEvent behaviours on
/// its states raise: a start hook on state enter, a finish hook on state exit, and a list of
/// events that the behaviours pick by index.
/// </summary>
public class AnimationEvent : MonoBehaviour
{
    [Tooltip("raised when a state whose AnimatorEvent has CallStartEvent set is entered")]
    public AnimatorTrigger AnimationStart = new AnimatorTrigger();

    [Tooltip("raised when a state whose AnimatorEvent has CallEndEvent set is left")]
    public AnimatorTrigger AnimationFinish = new AnimatorTrigger();

    /// <summary>
    /// The events that AnimatorEvent.CallEnterEventID and CallExitEventID point at by index.
    /// </summary>
    public List<AnimatorTrigger> Events = new List<AnimatorTrigger>();

    public void OnAnimationStart()
    {
        if (AnimationStart != null)
        {
            AnimationStart.Invoke();
        }
    }

    public void OnAnimationFinish()
    {
        if (AnimationFinish != null)
        {
            AnimationFinish.Invoke();
        }
    }
}
