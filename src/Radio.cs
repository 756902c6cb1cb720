/*
 * Toggle element. Switching on sets the Animator's "on" flag, makes the active character and any
 * visitor dance, lowers the mixer's BackgroundMusic to -10 and plays the switch-on clip; once it
 * ends, AudioMusic and the Nodes particles start and the main sound stops. Switching off, by tap
 * or level cleanup, undoes these steps and restores the saved mixer value. Disabling or destroying
 * the radio resumes the main sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Radio : Element {


    public ParticleSystem Nodes;

    public bool isOn;

    void Start()
    {


        if (Level != null)
        {
            Level.CleanUp += DisableEffect;
            // The level a switch-off restores, also when the radio never ducked it.
            GameManager.Instance.Mixer.GetFloat("BackgroundMusic", out originalMusicVolume);
        }
    }

    public override void OnClick(Vector2 position)
    {
        if (isOn)
        {

            DisableEffect();
            isOn = false;
        }
        else
        {
            EnableEffect();
            isOn = true;
        }
        base.OnClick(position);
    }


    public AudioClip AudioRadioOn;
    public AudioClip AudioMusic;

    float originalMusicVolume;


    void EnableEffect()
    {
        GetComponent<Animator>().SetBool("on", true);
        EnableCharacterEffect(GameManager.Instance.ActiveCharacter);

        if(Level.Visitor != null)
        {
            EnableCharacterEffect(Level.Visitor);
        }

        // The dance flags are already set when this returns, and OnClick still marks the radio on.
        if(AudioRadioOn == null)
        {
            Debug.LogWarning("AudioRadioOn clip is null, cant't start radio");
            return;
        }

        // Re-read at each switch-on, so switch-off restores the value in effect just before this
        // ducking.
        GameManager.Instance.Mixer.GetFloat("BackgroundMusic", out originalMusicVolume);
        GameManager.Instance.Mixer.SetFloat("BackgroundMusic", -10);

        AudioEffectManager.Instance.PlayAudioEffect(AudioRadioOn,false,false);

        StartCoroutine("DelayMusicCoroutine");
    }

    IEnumerator DelayMusicCoroutine()
    {
       


        
        // Music waits for the switch-on clip's length; starting by name lets DisableEffect stop it
        // by name.
        yield return new WaitForSeconds(AudioRadioOn.length);

        var pa = GetComponent<PlayAudio>();
        pa.AudioClip = AudioMusic;
        pa.AudioPlay();     

        Nodes.Play();


        GetComponent<PlayAudio>().AudioPlay();

        GameManager.Instance.PlayMainSound(false);

    }

    void DisableEffect()
    {
        // The handler subscribed in Start stays, so every level cleanup switches the radio off, also
        // after a switch-off by a tap.
        // A switch-off before the switch-on clip has ended also cancels the music still waiting for it.
        StopCoroutine("DelayMusicCoroutine");
        Nodes.Stop();
        GetComponent<Animator>().SetBool("on", false);
        StopCharacterEffect(GameManager.Instance.ActiveCharacter);

        if (Level.Visitor != null)
        {
            StopCharacterEffect(Level.Visitor);
        }

        Nodes.Stop();
        // Without a switch-on this is the level read in Start.
        GameManager.Instance.Mixer.SetFloat("BackgroundMusic", originalMusicVolume);
        GetComponent<PlayAudio>().AudioStop();
        GameManager.Instance.PlayMainSound(true);

        isOn = false;

    }

    /// <summary>
    /// Resets the visitor too, whichever character is passed.
    /// </summary>
    void StopCharacterEffect(Character character)
    {
        character.Animator.SetBool("dance", false);
        character.Smiling();
        if (Level.Visitor != null)
        {
            Level.Visitor.Animator.SetBool("dance", false);
            Level.Visitor.Smiling();
        }


    }

    void EnableCharacterEffect(Character character)
    {
        character.Animator.SetBool("dance", true);
        character.StopSmiling();

        if(Level.Visitor != null)
        {
            Level.Visitor.Animator.SetBool("dance", true);
            Level.Visitor.StopSmiling();
        }

    }

    /// <summary>
    /// Resumes the main sound the music stopped; skipped when no GameManager instance exists.
    /// </summary>
    private void OnDestroy()
    {
        if(GameManager.Instance != null)
        {
        GameManager.Instance.PlayMainSound(true);
        }
    }

    private void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.PlayMainSound(true);
        }

    }
}
