/*
 * An animator state behaviour that drives character sounds. On state entry it plays either a
 * random clip from its own list or the character's sound for stateType. On state exit it can stop
 * the character's looping audio. The character is found through the CharacterModel on the
 * animator's object.
 */
using UnityEngine;
public class CharacterStateSound : StateMachineBehaviour
{ 
    [Tooltip("which sound shall be triggered?")]
    public StateAudioType stateType;

    /// <summary>
    /// Cached on the first lookup and reused for every later state event of this behaviour.
    /// </summary>
    CharacterModel characterModel;
    [Tooltip("shall sound be looped?")]
    public bool loop;
    [Header("Extended/Alternative")]
    [Tooltip("allow using audio clip instead of state")]
    public bool useAlternativeSetup;
    [Tooltip("which sound shall be triggered? Clips will be choosed randomly")]
    public AudioClip[] alternativeAudioClip;
    [Tooltip("will stop running loop sound when exit ani state")]
    public bool stopLoopOnExit = true;

    public enum StateAudioType
    {
        none,
        sip,
        eat,
        react_delicous,
        react_hot ,
        react_yukkly,
        clap,
        welcome_wink,
        happy,
        sleep,
        call,
        in_love,
        wakeup,
        trampoline_jumping,
        shake_water_off,
        poo_hit
    }



    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Character character = GetCharacter(animator);
        if(character == null)
        {
            Debug.LogWarning(" CharacterStateSound, OnStateEnter ignored, no character script on game object " + (animator == null ? string.Empty : animator.gameObject.name));
            return;
        }

        if (useAlternativeSetup)
        {
            // The alternative branch does not look at stateType at all.
            if(alternativeAudioClip != null)
            {
                character.PlayRndCharacterSound(alternativeAudioClip, loop);
            }
            else
            {
                Debug.LogWarning("no alternativeAudioClip prepared for state sound");
            }

        }
        else
        {

            // none is treated as a setup error, and no sound plays.
            if (stateType == StateAudioType.none)
            {
                Debug.LogWarning(" CharacterStateSound can't handel OnStateEnter, state type not set, please fix inspector setup for animation of character, game object " + (animator == null ? string.Empty : animator.gameObject.name));
                return;
            }

            character.HandelAudioFor(stateType, loop);
        }
    }

    Character GetCharacter(Animator animator)
    {
        // A lookup that finds no CharacterModel is retried on the next call, because the field
        // stays null.
        if (characterModel == null)
        {
            characterModel = animator.GetComponent<CharacterModel>();
        }

        if (characterModel == null)
        {
            Debug.LogWarning(" CharacterStateSound, no character model script on game object " + (animator == null ? string.Empty : animator.gameObject.name));
            return null;
        }

        return characterModel.GetCharacter();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Stops looping audio on exit whether or not this state started a loop.
        if(stopLoopOnExit)
        {
            Character character = GetCharacter(animator);
            if (character == null)
            {
                Debug.LogWarning(" CharacterStateSound, OnStateExit ignored, no character script on game object " + (animator == null ? string.Empty : animator.gameObject.name));
                return;
            }

            character.StopLoopingAudio();
        }
      
    
    }

}
