/*
 * An animator state behaviour that, on entering and leaving its state, calls HandelEnter or
 * HandelExit with its configured id on every OnStateListener attached to the animator's game
 * object.
 */
using UnityEngine;

/// <summary>
/// gives access to biding listener to unity animations/animator behaviours
/// and allows the animation to trigger the listener event methods
/// </summary>
public class OnStateTrigger : StateMachineBehaviour
{
    [Tooltip("optional id , in case mutliple state trigger are needed")]
    [SerializeField]
    private int triggerId;

    [Tooltip("allow to provide some explanation for debugging")]
    [SerializeField]
    private string description = string.Empty;

    OnStateListener[] listeners;

    OnStateListener[] GetListeners(Animator animator)
    {
        // The components are looked up once, on the first call with a non-null animator, and the
        // array is reused after that, so listeners added later are not reached.
        if (animator != null && listeners == null)
        {
            listeners = animator.GetComponents<OnStateListener>();
        }

        return listeners;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (GetListeners(animator) != null)
        {


            // An empty array simply forwards nothing.
            if (listeners.Length > 0)
            {
                for (int i = 0; i < listeners.Length; i++)
                {
                    listeners[i].HandelEnter(triggerId);
                }
            }
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (GetListeners(animator) != null)
        {
            if (listeners.Length > 0)
            {
                for (int i = 0; i < listeners.Length; i++)
                {
                    listeners[i].HandelExit(triggerId);
                }
            }
        }
    }
}
