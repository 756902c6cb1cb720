/*
 * Animator state behaviour that fires a "RandomIdle" trigger every IdleTime seconds while its idle
 * state runs, with an integer parameter selecting the idle variant. On entry it opens the
 * character's eyes and starts the timer, but only when the configured probabilities add up to 100;
 * exit stops the timer. The variant comes from the weighted list when the character's Level has a
 * moveable path, and otherwise is drawn uniformly from 0..2 without repeating the previous pick.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomIdle : StateMachineBehaviour
{
    public float IdleTime;
    private float time;
    private bool useTimer;
    private int lastRandom = -1;
    [SerializeField] public List<AnimProbability> Animations = new List<AnimProbability>();

    public enum AnimationNames
    {
        Grimaces,
        Beetle,
        Wink,
        Move
    }

    [System.Serializable]
    public class AnimProbability
    {
        public AnimationNames Animation;
        public float Propability;
    }

    /// <summary>
    /// Cumulative weights over a roll of 0..99. With weights 50, 30 and 20, a roll of 65 is not
    /// below 50 but is below 80, so the second entry is picked. Weights are truncated to int, and a
    /// roll at or beyond the total falls back to Grimaces.
    /// </summary>
    public AnimationNames RandomAnimation()
    {
        int random = UnityEngine.Random.Range(0, 100);
        int range = 0;

        for (int i = 0; i < Animations.Count; i++)
        {
            range += (int)Animations[i].Propability;
            if (random < range)
            {
                return Animations[i].Animation;
            }
        }

        return AnimationNames.Grimaces;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int sum = 0;
        foreach (var item in Animations)
        {
            sum += (int)item.Propability;
        }

        // Returning here skips starting the timer, so no random idle fires during this visit to
        // the state.
        if (sum != 100)
        {
            Debug.LogWarning("Probapility not matches 100");
            return;
        }

        if (animator.gameObject.GetComponent<CharacterModel>().Eyes != null)
        {
            animator.gameObject.GetComponent<CharacterModel>().Eyes.SetBool("closed", false);
        }

        time = Time.time;
        useTimer = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time.time > (time + IdleTime) && useTimer)
        {
            int value = 0;

            if (animator.GetComponent<CharacterModel>() != null)
            {
                Character character = animator.GetComponent<CharacterModel>().GetCharacter();

                if (character != null && character.Level != null && character.Level.MoveablePath != null)
                {
                    value = (int)RandomAnimation();
                }
                else
                {
                    if (character == null)
                    {
                        Debug.LogWarning("RandomIdle, OnStateUpdate, character is null");
                    }
                    else if (character.Level == null)
                    {
                        Debug.LogWarning("RandomIdle, OnStateUpdate, character.Level is null");
                    }

                    // Redraws until the value differs from the last pick; after a 1, for example,
                    // the result is 0 or 2.
                    do
                    {
                        value = UnityEngine.Random.Range(0, 3);
                    }
                    while (value == lastRandom);

                    lastRandom = value;
                }
            }

            // The value stays 0 when the animator's object has no CharacterModel.
            animator.SetInteger("RandomIdleAnimation", value);
            animator.SetTrigger("RandomIdle");
            time = Time.time;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        useTimer = false;
    }
}
