/*
 * Sets a configured Animator bool when Check is called, for example from a UnityEvent. An optional
 * integer parameter can act as a gate, and an optional delay postpones the change. The animator
 * falls back to the one on this object in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeAnimatorBool : MonoBehaviour
{
    [SerializeField]
    Animator animatorToCheck;
    [SerializeField]
    string boolToChange = string.Empty;
    [SerializeField]
    bool newBoolValue;
    [Header("Extra delay")]
    [SerializeField]
    bool useDelay;
    [SerializeField]
    float delay = 4;

    [Header("Extra condition integer")]
    [SerializeField]
    bool checkAdditionalIntegerValue;
    [SerializeField]
    string additionalIntegerName = string.Empty;
    [SerializeField]
    int additionalIntegerValue;


    // Use this for initialization
    void Start()
    {
        if (animatorToCheck == null)
        {
            animatorToCheck = GetComponent<Animator>();
        }
    }

    public void Check()
    {
        Debug.Log("Check");
        if (animatorToCheck != null)
        {
            if (checkAdditionalIntegerValue)
            {
                // The gate is read at Check time only. A value that changes during the delay does
                // not cancel the pending Apply.
                int a = animatorToCheck.GetInteger(additionalIntegerName);
                if (a != additionalIntegerValue)
                {
                    return;
                }
            }

            // Any pending delay is dropped first, so repeated checks restart the timer. With delay
            // 4, checks at 0 s and 3 s set the bool once, at 7 s.
            StopCoroutine("DelayCoroutine");
            if(useDelay)
            {
                StartCoroutine("DelayCoroutine");
            }
            else
            {
                Apply();

            }
        }
    }

    IEnumerator DelayCoroutine()
    {
        yield return new WaitForSeconds(delay);
        Apply();
    }

    void Apply()
    {
        Debug.Log("<color=magenta>Check hit, set</color> " + boolToChange + " to " + newBoolValue);
        animatorToCheck.SetBool(boolToChange, newBoolValue);
    }
}
