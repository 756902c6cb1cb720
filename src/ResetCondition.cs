/*
 * Clears the named animator bool each time its state exits, so that condition must be set again
 * before it can trigger anew.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResetCondition : StateMachineBehaviour
{
    public string BoolName;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        animator.SetBool(BoolName, false);

    }
}
