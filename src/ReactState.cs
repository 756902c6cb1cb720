/*
 * Animator state behaviour for reactions. On entering its state, it maps the reaction string given
 * to Set onto one of three configured animation indices, writes that index to the "ReactAnim"
 * integer and mutes the "Mouth" layer. On exit it restores the layer's weight to 1.
 */
using System;
using UnityEngine;

public class ReactState : StateMachineBehaviour
{

    const string Reaction = "Reaction";

    public string Yukkly;
    public string hot;
    public string deelicious;

    public int YukklyAnim;
    public int hotAnim;
    public int deeliciousAnim;

    string activeString = string.Empty;
    int activeInt = -1;

    public void Set(string active)
    {
        activeString = active;
    }

    /// <summary>
    /// Leaves activeInt unchanged when the value matches none of the three names, so the previous
    /// index (initially -1) is used again; for "hot" the returned name is "Reaction_hot".
    /// </summary>
    string getAnimName(string value)
    {
        if (value == Yukkly)
        {
            activeInt = YukklyAnim;
        }
        else if (value == hot)
        {
            activeInt = hotAnim;
        }
        else if (value == deelicious)
        {
            activeInt = deeliciousAnim;
        }

        return String.Format(Reaction + "_{0}", value);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (activeString != string.Empty)
        {
            var activeAnimation = (getAnimName(activeString));
            animator.SetInteger("ReactAnim", activeInt);

            int mouthIndex = animator.GetLayerIndex("Mouth");
            animator.SetLayerWeight(mouthIndex, 0);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int mouthIndex = animator.GetLayerIndex("Mouth");
        animator.SetLayerWeight(mouthIndex, 1);
    }

}
