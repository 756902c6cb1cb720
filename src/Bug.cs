/*
 * Plays one of a small set of named bug animations together with a matching sound. Assigning
 * BugAnimation, directly or through SetAnimation, immediately activates the object and plays the
 * animation. StopAnimation rebinds the animator and stops the sound.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Bug : MonoBehaviour
{
    public enum BugAnimationType
    {
        Sleep, Newspaper, Wink
    }

    [System.Serializable]
    public class BugAudio
    {
        public BugAnimationType BugAnimation;
        public AudioClip AudioClip;
        public float Volume;
        public bool loop;
    }
    public bool AnimateAtStart;

    public bool LoopAudio;

    private Animator Animator;

    private AudioSource audioSource;

    public UnityEvent SleepAnimationEnter;
    public UnityEvent SleepAnimationExit;

    [SerializeField]
    private BugAnimationType bugAnimation;

    public bool IsAnimating;

    /// <summary>
    /// The setter always triggers Animate, even when the value is unchanged.
    /// </summary>
    public BugAnimationType BugAnimation { get { return bugAnimation; } set { bugAnimation = value; Animate(); } }
    public System.Collections.Generic.List<BugAudio> AudioEffects = new System.Collections.Generic.List<BugAudio>();

    private void Awake()
    {
        Animator = this.GetComponent<Animator>();
        audioSource = this.GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
        if (AnimateAtStart)
        {
            Animate();
        }
    }

    public void SetAnimation(BugAnimationType animationType)
    {
        BugAnimation = animationType;
    }

    public void StopAnimation()
    {
        if (Animator == null)
        {
            return;
        }
        // Rebind returns the animator to its default state and parameter values.
        Animator.Rebind();
        audioSource.Stop();
    }

    private void Animate()
    {
        this.gameObject.SetActive(true);
        // The state named exactly like the enum value is started on every layer, so each layer
        // needs a state of that name.
        for (int i = 0; i < Animator.layerCount; i++)
        {
            Animator.Play(BugAnimation.ToString(), i);
        }

        Animator.SetBool(BugAnimation.ToString(), true);

        // Only the first entry for this animation is used. Without a matching entry with a clip,
        // the AudioSource keeps whatever clip it had before.
        BugAudio audio = AudioEffects.Where(x => x.BugAnimation == BugAnimation).FirstOrDefault();
        if (audio != null && audio.AudioClip != null)
        {
            audioSource.clip = audio.AudioClip;
            audioSource.loop = audio.loop;
            audioSource.volume = audio.Volume;
        }

        switch (BugAnimation)
        {
            case BugAnimationType.Sleep:
                if (SleepAnimationEnter != null)
                {
                    SleepAnimationEnter.Invoke();
                }
                break;
        }

        // The clip plays only when the global sound flag is on.
        if (SoundHelper.SoundEnabled)
        {
            audioSource.Play();
        }
    }
}
