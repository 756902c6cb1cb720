/*
 * On entering an animator state, it passes EatEffect and a side name derived from the model's yaw
 * to the owning character.
 */
using UnityEngine;

public class EatEffectController : StateMachineBehaviour
{
    public string EatEffect;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CharacterModel cm = animator.GetComponent<CharacterModel>();
        if (cm != null)
        {
            string offsetName = string.Empty;
            // eulerAngles.y lies in 0..360. For example, 270 gives EatR and 90 gives EatL. EatC
            // needs exactly 180 in a float comparison.
            if (cm.transform.eulerAngles.y > 180)
            {
                offsetName = "EatR";
            }
            else if (cm.transform.eulerAngles.y == 180)
            {
                offsetName = "EatC";
            }
            else if (cm.transform.eulerAngles.y < 180)
            {
                offsetName = "EatL";
            }

            cm.GetCharacter().SetEatEffect(EatEffect, offsetName);
        }

    }
}
