/*
 * Carries one marble along a machine path. Init moves the marble under this object and removes its
 * SortingComponent, after which Update gives it this object's sorting order plus SortingOffset and
 * feeds DirectionX to its animator. The other public methods play and stop the rolling sounds,
 * adjust the machine's Lock1 and Lock2 counters and set animator flags. AnimationFinish destroys
 * the marble and this object and detaches the path from the machine.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSorting : MonoBehaviour
{
    public int BaseSorting;
    public int SortingOffset;
    public float DirectionX;

    public Animator animator;
    public SpriteRenderer Renderer;

    MarbleMachine machine;

   

    public Marble marble;
    public AudioSource murbleRollAudioSource;
    public AudioSource murbleRollOnTracks;


    public void Init(MarbleMachine machine, Marble marble)
    {
        this.machine = machine;
        marble.transform.SetParent(transform);

        animator = marble.GetComponent<Animator>();
        Renderer = marble.GetComponent<SpriteRenderer>();
        marble.transform.localPosition = Vector3.zero;
        marble.IsInMachine = true;
        marble.ControlledBySortingComponent = true;
        this.marble = marble;

        // With the marble's SortingComponent gone, its sorting order comes from this object's
        // Update.
        Destroy(marble.GetComponent<SortingComponent>());
    }

    // Update is called once per frame
    void Update()
    {

        // GetComponentInParent checks this object first, so its own renderer is used before a
        // parent's.
        SpriteRenderer ownRenderer = GetComponentInParent<SpriteRenderer>();
        if (ownRenderer != null)
        {
            BaseSorting = ownRenderer.sortingOrder;
        }

        if (marble != null)
        {
            marble.SetSortingOrder(BaseSorting + SortingOffset);
        }

        if (animator != null)
        {
            animator.SetFloat("Blend", DirectionX);
        }

        
       
    }

  

    public void AnimationFinish()
    {
        Debug.Log("marble Finish");
        SetMurbleRollSound(false);
        machine.IsRunning = false;
        marble.RemoveItem();
        Destroy(marble.gameObject);
        // Destroy takes effect at the end of the frame, so this object is still usable when it is
        // handed to RemovePath below.
        Destroy(transform.gameObject);

        machine.RemovePath(this);
    }

    public void SetRollngOnTracks(int onValue)
    {
        // Only 1 switches the track sound on; any other value turns it off.
        bool on = onValue == 1 ? true : false;
        // Starting is skipped while sound is disabled, but stopping always goes through.
        if (on && !SoundHelper.SoundEnabled)
        {
            return;
        }
        if (on)
        {
            // The plain roll sound is stopped so the two roll sounds do not play together.
            SetMurbleRollSound(false);
            murbleRollOnTracks.Play();
        }
        else
        {
            murbleRollOnTracks.Stop();
        }
        
    }
    public void StartMurbleRollSound()
    {
        SetMurbleRollSound(true);
    }

    public void StopMurbleRollSound()
    {
        SetMurbleRollSound(false);
    }

    public void SetMurbleRollSound(bool on)
    {
        if (on && !SoundHelper.SoundEnabled)
        {
            return;
        }

        if (on)
        {
            murbleRollAudioSource.Play();
        }
        else
        {
            murbleRollAudioSource.Stop();
        }
    }

    public void CheckStatus()
    {
        // Uses the Animator on this object, not the marble's animator held in the field.
        Animator animator = GetComponent<Animator>();
        animator.SetBool("Point1", machine.w1);
        animator.SetBool("Point2", machine.w2);
    }
    public void OffWinkel2()
    {
        machine.IsRunning = false;
    }
    public void Lock(int point)
    {
        CheckStatus();


        // Points other than 1 and 2 change nothing.
        switch (point)
        {
            case 1:
                machine.Lock1 += 1;
                break;

            case 2:
                machine.Lock2 += 1;
                break;
        }

    }
    public void Unlock(int point)
    {
        switch (point)
        {
            case 1:
                machine.Lock1 -= 1;
                break;

            case 2:
                machine.Lock2 -= 1;
                break;
        }


    }

    public void BugFlying()
    {
        marble.GetComponent<Animator>().SetBool("Fly", true);
    }
}
