/*
 * Animator state behaviour that plays clips through the shared manager when its state is entered
 * or exited. Without the id feature, it plays a fixed or random start clip and an optional end
 * clip. With the id feature, the moment chosen by triggerIdEffectAtStart either starts an
 * id-tagged effect or stops the manager's effect with that id, so one state can start a sound that
 * another state stops. A looping start sound is remembered and stopped on exit.
 */
using UnityEngine;

public class PlayOnState : StateMachineBehaviour
{
    [Header("State ENTER")]
    public AudioClip clipPlayOnStateStart;
    public bool loopStartSound;

    bool useRndStartSound;

    [Tooltip("leave clipPlayOnStateStart null and provide mutliple clips instead to use feature. On state enter, one of the sounds will be played (radnomly)")]
    public AudioClip[] useRandomStartClips;

    [Header("State EXIT")]
    public AudioClip clipPlayOnStateEnd;

    MonoBehaviour monoForDelay;

    [Header("ID Sounds - allow start and stop audios between different states")]
    [SerializeField] bool useIdFeature;
    AudioEffectManager.AudioEffect loopEffect;

    [Tooltip("if false, effect will be triggered on state exit")]
    [SerializeField] bool triggerIdEffectAtStart = true;

    [SerializeField] string id = "ProvideId";

    [Tooltip("use true to start audio with given id, else existing audio effect with given id will be stopped")]
    [SerializeField] bool startIdAudio = true;

    [Tooltip("provide some info for debugging/readability")]
    [SerializeField] string description = string.Empty;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Random clips are used only when no fixed start clip is set and the array has entries;
        // the id branch does not consult this flag.
        useRndStartSound = clipPlayOnStateStart == null && (useRandomStartClips != null && useRandomStartClips.Length > 0);

        if (useIdFeature)
        {
            if (triggerIdEffectAtStart)
            {
                if (startIdAudio)
                {
                    PlaySound(clipPlayOnStateStart, loopStartSound);
                }
                else
                {
                    AudioEffectManager.Instance.StopIdAudioEffect(id);
                }
            }
        }
        else
        {
            if (clipPlayOnStateStart != null)
            {
                PlaySound(clipPlayOnStateStart, loopStartSound);
            }
            else if (useRndStartSound)
            {

                PlaySound(AudioEffectManager.Instance.GetRndClip(useRandomStartClips), loopStartSound);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (loopEffect != null)
        {
            loopEffect.Stop();
        }

        if (clipPlayOnStateEnd != null)
        {
            PlaySound(clipPlayOnStateEnd, false);
        }

        if (useIdFeature)
        {
            if (!triggerIdEffectAtStart)
            {
                if (startIdAudio)
                {
                    PlaySound(clipPlayOnStateEnd, false);
                }
                else
                {
                    AudioEffectManager.Instance.StopIdAudioEffect(id);
                }
            }
        }
    }

    void PlaySound(AudioClip clip, bool loop)
    {
        AudioEffectManager.AudioEffect audioEffect = null;

        if (useIdFeature)
        {
            audioEffect = AudioEffectManager.Instance.PlayIdAudioEffect(id, clip, loop);
        }
        else
        {
            // Looping sounds become tracked effects that can be stopped later; non-looping ones go
            // through the shared one-shot source and return null.
            audioEffect = AudioEffectManager.Instance.PlayAudioEffect(clip, loop, loop ? false : true);
        }

        // Only one loop is remembered: starting another stops the previous one first.
        if (loop)
        {
            if (loopEffect != null)
            {
                loopEffect.Stop();
            }

            loopEffect = audioEffect;
        }
    }
}
