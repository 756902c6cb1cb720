/*
 * On entering a state, steps an animator integer up or down by one or sets it to a fixed value. On
 * leaving, it can set an animator bool.
 */
using UnityEngine;

public class StateCounter : StateMachineBehaviour
{
    [Header("Count down/up int animator value")]

    public bool useCountDownUp = true;

    [Tooltip("to identify integer value in animator")]
    public string intToChange = string.Empty;
    [Tooltip("count upward if true, else will count down")]
    public bool countUpward = true;

    [Header("set fixed value for int animator value")]

    public bool useFixedValue = false;
    public int valueToSet = 0;

    [Header("set fixed bool on state exit")]
    public string boolValueName;
    public bool useSetBool;
    public bool boolValueToSet;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // With no integer name given, entry changes nothing.
        if (!string.IsNullOrEmpty(intToChange))
        {
            if (useCountDownUp == true)
            {
                int currentValue = animator.GetInteger(intToChange);
                if (countUpward == true)
                {
                    currentValue += 1;
                }

                else
                {
                    currentValue -= 1;

                }
                animator.SetInteger(intToChange, currentValue);
            }
            // This runs after counting, so with both options on the integer ends at valueToSet.
            // For example, 4 counted up to 5 is then overwritten with the default 0.
            if (useFixedValue == true)
            {
                animator.SetInteger(intToChange, valueToSet);
            }
        }
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (useSetBool && !string.IsNullOrEmpty(boolValueName))
        {
            animator.SetBool(boolValueName, boolValueToSet);
        }
    }
   
}
