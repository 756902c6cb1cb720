/*
 * On entering an animator state, copies that state's SpriteIndex onto the SetSprite component
 * beside the animator.
 */
using UnityEngine;

public class AnimatorDekoration : StateMachineBehaviour
{
    #region VARIABLES

    public int SpriteIndex;

    #endregion VARIABLES

    #region PUBLIC_FUNCTIONS

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<SetSprite>().Index = SpriteIndex;
    }

    #endregion PUBLIC_FUNCTIONS
}
