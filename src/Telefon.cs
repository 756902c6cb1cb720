using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Phone that rings for a chosen character. With a visitor already present it plays that
/// character's not-home sequence; otherwise it plays the call sequence and spawns the character as
/// visitor once the ring ends.
/// </summary>
public class Telefon : Element {
    #region member

    private string animName = "tab";
    [Space ]
    public List<TelefonButton> AllButtons = new List<TelefonButton>();
    public List<TelefonSequenz> AllSequenzs = new List<TelefonSequenz>();
    /// <summary>
    /// Both flags must be true before a tap can open or close the phone. SetSequenzFinish and
    /// CloudAnimationIsFinish set them back.
    /// </summary>
    private bool SequenzisFinish = true;
    private bool cloudAnimationIsFinish = true;
    [Space]
    public AudioClip AudioRing;
    public AudioClip AUdioRingRing;
    [Space]
    public bool CittyIsHome;
    public bool FreddyIsHome;
    public bool BonnyIsHome;
    public bool DoddyIsHome;
    [Space]
    public Animator animator;
    // Dispatch called/wanted character
    private Character.CharacterNames visitorName;
    //pause all action when phone is ringing
    private bool isCalling;
    private GameObject activeSequenz;

    #endregion

    [System.Serializable]
    public class TelefonSequenz {
        public Character.CharacterNames Character;
        public GameObject SequenzCall;
        public GameObject SequenzNotHome;
        public bool isEnable;
    }

    public override void OnClick(Vector2 position) {
        ClickOnTelefon();
        base.OnClick(position);
    }

    #region caller

    public bool IsCalling {
        get { return isCalling; }
    }

    // called by buttons inside telefon:
    public void StartCalling(Character.CharacterNames calledCharacter) {
        //starte Audio 
        PlayAudio audio = this.GetComponent<PlayAudio>();
        audio.AudioClip = this.AudioRing;
        audio.AudioPlay();
        SequenzisFinish = false;
        
        //alle Buttons sperren
        foreach(var but in AllButtons)
        {
            // Hiding every button keeps a second call from starting mid-call. StopCalling shows
            // them again from each button's EnableButton.
            but.gameObject.SetActive(false);
        }
        visitorName = calledCharacter;
        // Someone is already visiting, so the called character is not home and no visitor is set.
        if (Level.Visitor != null) {
            isCalling = true;
            
            // find phone sequenz
            this.activeSequenz = this.AllSequenzs.FirstOrDefault(x => x.Character == calledCharacter).SequenzNotHome;
            // With no not-home object only the sequence is left out; the ring and the close still run.
            if (this.activeSequenz != null) { this.activeSequenz.gameObject.SetActive(true); }
            //Ruf der nicht abgenommen wird und dann das telefon ausklappt
            audio = this.GetComponent<PlayAudio>();
            audio.AudioClip = this.AUdioRingRing;
            audio.AudioPlay();

            // Invoke finds the method by its name string, so renaming DisableCallWithou breaks
            // this without a compile error.
            Invoke("DisableCallWithou", this.AUdioRingRing.length);
                       
        }
        else {
            isCalling = true;
            PlayCallBlaBla(calledCharacter);
            // find phone sequenz
            this.activeSequenz = this.AllSequenzs.FirstOrDefault(x => x.Character == calledCharacter).SequenzCall;
            this.activeSequenz.gameObject.SetActive(true);
            
            // The delay uses the AUdioRingRing length even though AudioRing was the clip played in
            // this branch.
            Invoke("DisableCall", this.AUdioRingRing.length);
        }
    }

    private void PlayCallBlaBla(Character.CharacterNames calledCharacter) {
        AudioReference callAudioReference = Character.GetCharacterAudioReference(calledCharacter);
        if (callAudioReference == null) {
            Debug.LogWarning("'" + CharacterStateSound.StateAudioType.call.ToString() + "' sound could not be played, no reference for character '" + calledCharacter + "' sounds found ");
            return;
        }
        Singleton<AudioEffectManager>.Instance.PlayAudioEffect(callAudioReference.GetAudioClip(CharacterStateSound.StateAudioType.call.ToString()), false, true);
    }

    public void DisableCall() {
        isCalling = false;

        // Animation Telefon schließt sich:
        animator.SetBool(animName, !animator.GetBool(animName));
        // The visitor spawns only after a call that was answered; DisableCallWithou never sets
        // one.
        SetVisitor();
    }

    public void DisableCallWithou() {
        //wenn der Ruf nich abgenommen wird
        isCalling = false;

        // Animation Telefon schließt sich:
        animator.SetBool(animName, !animator.GetBool(animName));
    }

    // seta visitor by request of team (my be difere between doddy and call system, doddy is missed and then wait until avaliable, here character is called and only if here it spawns)
    private void SetVisitor() {
        Level.SetVisitor(Singleton<GameManager>.Instance.GetCharacterFromPool(visitorName));
    }

    public void StopCalling() {
        foreach(var but in AllButtons) {
            but.gameObject.SetActive(but.EnableButton);
        }
        if(this.activeSequenz != null) {
            this.activeSequenz.gameObject.SetActive(false);
        }
        PlayAudio audio = this.GetComponent<PlayAudio>();
        audio.AudioStop();
    }

    public void AnimationStop() {
        StopCalling();
    }

    public void CloudAnimationIsFinish() {
        this.cloudAnimationIsFinish = true;

    }
    public void SetSequenzFinish() {
        this.SequenzisFinish = true;
    }

    /// <summary>
    /// A tap is ignored while a call sequence or the cloud animation is still running.
    /// </summary>
    public void ClickOnTelefon() {
        if(cloudAnimationIsFinish && SequenzisFinish) {
            // Animation Telefon schließt sich:
            animator.SetBool(animName, !animator.GetBool(animName));
            this.cloudAnimationIsFinish = false;
        }
    }
    #endregion
}
