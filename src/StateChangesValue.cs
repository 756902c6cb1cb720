/*
 * Animator state behaviour that, on entering a state, can set a layer's weight, a float parameter
 * and a bool parameter. On leaving, it either restores the layer weight and the float or sets
 * given exit values. The weight change can be limited to entries made while a float parameter
 * equals a set value.
 */
using UnityEngine;

public class StateChangesValue : StateMachineBehaviour
{

    [Header("change mask weight")]
    public bool changeMaskValue = true;
    public string maskName = "Hairstyle";
    public bool restoreOriginalValueOnExit = true;
    public float weightOnEnter = 0;
    public float weightOnExit = -1;

    [Tooltip("Use to allow weight changes only if parameter is matching target value")]
    public bool onlyChangeMaskWhenParameterIs = false;
    public string maskParamaterName = "HairStyle"; 
    public float parameterValueShallBe = 0;
    private bool maskWeighChangeAllowed = false;

    float originalMaskWeight = 0;



    [Header("Edit float animator value")]
    public bool editFloat = false;
    public string floatToChange = "HairStyle";
    public float valueForStateEnter = 2;
    float originalValue = -1;
    public bool restoreOriginalValueOnStateExit = true;
    [Tooltip("if not enabled restoreOriginalValueOnStateExit , provide value to use instead")]
    public float valueForStateExit = -1;



    [Header("Edit bool animator value")]
    public bool editBool = false;
    public string boolToChange = "silent";
    public bool boolValueForStateEnter = false;





    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (changeMaskValue)
        {
            // The layer is looked up by name, and its current weight is kept for restoring on
            // exit.
            originalMaskWeight = animator.GetLayerWeight(animator.GetLayerIndex(maskName));
            maskWeighChangeAllowed = true;
            // The comparison is exact, so the parameter must hold precisely parameterValueShallBe.
            if (onlyChangeMaskWhenParameterIs == true)
            {
                float currentValue = animator.GetFloat(maskParamaterName);
                maskWeighChangeAllowed = currentValue == parameterValueShallBe;
            }
            if (maskWeighChangeAllowed)
            {
                animator.SetLayerWeight(animator.GetLayerIndex(maskName), weightOnEnter);
            }
        }


        if (editFloat)
        {
            // The value is saved again on each entry and read back on exit.
            originalValue = animator.GetFloat(floatToChange);
            animator.SetFloat(floatToChange, valueForStateEnter);
        }

        // The bool is set on entry only; exit leaves it unchanged.
        if (editBool)
        {
            
            animator.SetBool(boolToChange, boolValueForStateEnter);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The flag from entry carries over, so a weight change skipped on entry is also skipped on
        // exit.
        if (changeMaskValue && maskWeighChangeAllowed)
        {
            animator.SetLayerWeight(animator.GetLayerIndex(maskName), restoreOriginalValueOnExit ? originalMaskWeight : weightOnExit);

        }
        if (editFloat)
        {
            Debug.Log("StateChangesValue , OnStateExit '" + floatToChange + "' to " + (restoreOriginalValueOnStateExit ? originalValue : valueForStateExit));
            if (restoreOriginalValueOnStateExit)
            {
                animator.SetFloat(floatToChange, originalValue);
            }

            else
            {
                animator.SetFloat(floatToChange, valueForStateExit);
            }

        }
    }
}
