/*
 * Opens and closes a door animator on click and shows a randomly chosen bug animation when the
 * door opens. IsClicked switches between OpenDoor and CloseDoor by isOpen, which only changes in
 * DoorAnimationStart; the closing case there also stops the bug and draws the next animation.
 * ResetBug draws an index different from lastIndex, the one last played.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Kommode : Element
{
    public Bug Bug;
    public Animator Door;

    private bool isOpen = false;
    private bool isAnimating = false;

    public AudioClip AudioOpenDoor;
    public AudioClip AudioCloseDoor;

    public List<string> BugAnimations = new List<string>();

    private int lastIndex = -1;
    private int nextAnim = -1;

    private void Awake()
    {
        ResetBug();
    }

    public void OpenDoor()
    {
        if (!isOpen)
        {
            // isOpen is false here, so "open" is set to true and the door's PlayAudio gets the
            // opening clip.
            Door.SetBool("open", !isOpen);
            Door.GetComponent<PlayAudio>().AudioClip = AudioOpenDoor;
            // Recording the played index lets the next ResetBug exclude it.
            lastIndex = nextAnim;
            // Random.Range with int bounds returns 0 to count-1, which is cast directly to the
            // enum.
            Bug.SetAnimation((Bug.BugAnimationType)nextAnim);
        }
    }

    void FinishAudio(AudioClip clip, bool loop)
    {
       
            Bug.StopAnimation();
    }

    public void CloseDoor()
    {
        if (!isOpen)
            return;
        
        // isOpen is true here, so "open" becomes false.
        Door.SetBool("open", !isOpen);
        Door.GetComponent<PlayAudio>().AudioClip = AudioCloseDoor;
        
    }



    void StopAnim()
    {
        
    }

    public void DoorAnimationFinish()
    {
        
    }
    /// <summary>
    /// isOpen flips here, not in OpenDoor or CloseDoor, so clicks before this runs still see the
    /// old state.
    /// </summary>
    public void DoorAnimationStart()
    {
        if (isOpen)
        {
            isOpen = false;
            ResetBug();
        }
        else
        {
            isOpen = true;
          
        }
    }

    void ResetBug()
    {
         Bug.StopAnimation();
        
        var rdm = -1;
        
        // With three animation types and lastIndex 1, draws repeat until 0 or 2 comes up.
        do
        {
            rdm = UnityEngine.Random.Range(0, Enum.GetValues(typeof(Bug.BugAnimationType)).Length);
        }
        while (rdm == lastIndex);

        nextAnim = rdm;
    }


    public override void OnClick(Vector2 position)
    {
        base.OnClick(position);
    }

    public void IsClicked()
    {
        if (isOpen)
        {
            CloseDoor();
        }
        else
        {
            OpenDoor();
        }
    }
}
