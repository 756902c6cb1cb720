/*
 * Fires the configured animator trigger once, on Start; RequireComponent guarantees the Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayAnimationAtStart : MonoBehaviour
{
    public string TriggerName;
    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
        anim.SetTrigger(TriggerName);
    }
}
