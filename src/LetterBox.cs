using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;


public class LetterBox : MonoBehaviour
{
    //the current letter = more like a placeholder, will be reused to avoid re-init
    public Letter le;

    //on fly audio
    public AudioClip audioClipFlyLetter;

    public Letter LetterPrefab;

    // Syncs the animation with the graph
    public AnimationCurve Curve;

    public float Duration;

    // The maximum amount the Height equation can add on top if needed
    public float AdditionalMaxHeight;
    public Transform StartPos;


    [HideInInspector]
    public bool isBusy = false;
    private Interaction interaction;

    public void StartLetterBox()
    {

    }
    ParticleSystem particle;

    void Start()
    {
        interaction = GetComponent<Interaction>();
        if (interaction != null)
        {
            interaction.Click.RemoveListener(OnClick);
            interaction.Click.AddListener(OnClick);
        }
    }

    void OnClick()
    {
        // StopCoroutine by name before restarting means a new click restarts the busy window
        // instead of stacking a second timer that would re-enable input early.
        StopCoroutine("ClickAllowCoroutine");
        StartCoroutine("ClickAllowCoroutine", 1.5f);
    }

    // two special situations 
    // 1. fresh letter input, disable basket , let character go into beach chair then enable basket -> character can drop letter
    // 2. letter clicked -> disable basket, wait for confirmation animation on beach chair (2 sec) then enable basket again
    IEnumerator ClickAllowCoroutine(float keepBusyDuration)
    {
        // Input, the busy flag and the collider are all switched off together and restored
        // together after keepBusyDuration seconds.
        interaction.DisableInput = true;
        isBusy = true;
        GetComponent<Collider2D>().enabled = false;
        yield return new WaitForSeconds(keepBusyDuration);
        isBusy = false;
        interaction.DisableInput = false;
        GetComponent<Collider2D>().enabled = true;
    }

    // like a button
    public void SetLetter(Letter letter)
    {
        le = letter;
        // Resetting first drops a trigger still pending from an earlier letter, so the animation
        // fires once per SetLetter.
        GetComponent<Animator>().ResetTrigger("letter");
        GetComponent<Animator>().SetTrigger("letter");
        StopCoroutine("ClickAllowCoroutine");
        // A fresh letter keeps the box busy for 8 seconds, long enough for the letter animation; a
        // click only blocks for 1.5 seconds.
        StartCoroutine("ClickAllowCoroutine", 8f);
    }

    // called from animation
    public void ConfirmationEffect()
    {
        Singleton<GameManager>.Instance.ActiveCharacter.TriggerConfirmation();
    }



    public void SetParticle()
    {
        particle = Instantiate(le.HeartParticle, Singleton<GameManager>.Instance.ActiveCharacter.transform.position, Quaternion.identity, this.transform.parent);
        ParticleSystemRenderer particleRenderer = particle.GetComponent<ParticleSystemRenderer>();

        particleRenderer.sortingLayerName = "Foreground";

        particle.Play();
        // Each particle is destroyed 2 seconds after it starts playing, also when SetParticle runs
        // again before then.
        Destroy(particle.gameObject, 2);
    }

    private void DestroyParticle()
    {
        Destroy(particle.gameObject);
    }

    // called from animation
    public void InitLetter()
    {

        // Animation events can arrive before SetLetter has stored a letter, so nothing is launched
        // while le is null.
        if (le == null)
            return;    //added to null errors      

        Letter letter = le;
        // The letter is moved to the box's parent so it flies independently of the box's
        // transform.
        le.transform.SetParent(this.transform.parent);
        letter.transform.position = this.transform.position;
        letter.gameObject.SetActive(true);



        le.DisableInput = true;
        letter.StartLetter(Duration, AdditionalMaxHeight, StartPos.position, Curve);
    }



    // called from animation
    public void AnimationSayPlayFlySound()
    {
        if (this.le != null && audioClipFlyLetter != null)
        {

            Singleton<AudioEffectManager>.Instance.PlayAudioEffect(audioClipFlyLetter);
        }
       
    }
}
