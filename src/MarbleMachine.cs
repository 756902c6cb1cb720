/*
 * Runs marbles down a track. Each marble handed to SetMarble gets its own copy of the Startpoint
 * path object, which stays in Pathes until RemovePath takes it out. Two angle pieces, Winkel1 and
 * Winkel2, flip on click unless their Lock counter is nonzero, and both locks are cleared once no
 * path remains. On level cleanup every tracked marble and path is removed.
 */
using System.Collections.Generic;
using UnityEngine;


public class MarbleMachine : MonoBehaviour
{
    public Level level;
    public SetSorting Startpoint;

    public Animator Winkel1;
    public Animator Winkel2;

    public bool IsRunning;
    public bool w1;
    public bool w2;
    public int Lock1;
    public int Lock2;

    public HelperCharacterReactOnMachinery helperCharacterReaction; //instance
    Character character;


    private const string AnimName = "MurmelbahnWinkelAnim";
    private const string AnimNameB = "MurmelbahnWinkelAnimB";

    private List<SetSorting> Pathes = new List<SetSorting>();
    private TutorialElement tutorialElement;

    // Start is called before the first frame update
    void Start()
    {
        //added to prevent null errors
        if (helperCharacterReaction == null)
            helperCharacterReaction = gameObject.AddComponent<HelperCharacterReactOnMachinery>();
    }

    public bool HasMarble
    {
        get
        {
            return false;
        }
    }

    private bool listenToLevel;

    /// <summary>
    /// Flips the first angle piece and mirrors the new state into its animator's set bool; a
    /// nonzero Lock1 leaves it unchanged.
    /// </summary>
    public void ClickW1()
    {
        if (Winkel1 != null && Lock1 == 0)
        {
            w1 = !w1;

            Winkel1.SetBool("set", w1);
        }
    }

    /// <summary>
    /// Same as ClickW1, for the second angle piece and Lock2.
    /// </summary>
    public void ClickW2()
    {
        if (Winkel2 != null && Lock2 == 0)
        {
            w2 = !w2;

            Winkel2.SetBool("set", w2);

        }
    }

    private string GetPath()
    {
        string path = "Path_";


        if (!w1)
        {
            if (w2)
            {
                path += "1";
            }
            else
            {
                path += "2";
            }
        }
        else
        {
            path += "3";

        }

        return path;

    }

    public void SetMarble(Marble marble)
    {

        if (tutorialElement == null)
        {
            tutorialElement = gameObject.GetComponent<TutorialElement>();
        }
        if (tutorialElement != null)
        {
            //update tutorial ui for repair parts
            tutorialElement.ElementIsUsed();
        }

        // Subscribes to the level's CleanUp only once; if no level is assigned, the nearest Level
        // among the parents is used.
        if (!listenToLevel)
        {
            if (level == null)
            {
                level = gameObject.GetComponentInParent<Level>();
            }

            //cleanup fix: listen to level clean up to let the machine destroy any marble object , otherwise a warning is issued that audio clip sits in object pool
            listenToLevel = true;
            level.CleanUp += OnLevelExit;
        }

        // The path is created as a child of the machine and added to Pathes before Init receives
        // the marble; its Start trigger then sets it running.
        var path = Instantiate(Startpoint, this.transform);

        Pathes.Add(path);

        path.Init(this, marble);

        path.GetComponent<Animator>().SetTrigger("Start");
    }

    void OnLevelExit()
    {
        Debug.Log("OnLevelExit -> clear all marbles to prevent audios from playing");

        // Iterates backwards because RemovePath takes each entry out of Pathes; each pass removes
        // the marble item, destroys the path object and, through RemovePath, triggers the helper
        // reaction.
        for (int i = Pathes.Count - 1; i >= 0; i--)
        {
            Pathes[i].marble.RemoveItem();
            Destroy(Pathes[i].gameObject);
            RemovePath(Pathes[i]);
        }


    }

    public void OnMarbleStartFlyOutOfWindow()
    {
        Debug.Log("OnMarbleStartFlyOutOfWindow");
        helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
    }

    public void RemovePath(SetSorting marblePath)
    {


        // Only a tracked path is removed and makes the helper character react with a random
        // reaction; an unknown path only reaches the lock check below.
        if (Pathes.Contains(marblePath))
        {
            Pathes.Remove(marblePath);
            OnMarbleStartFlyOutOfWindow();
        }

        // With no marble path left, both angle pieces become clickable again.
        if (Pathes.Count == 0)
        {
            Lock1 = 0;
            Lock2 = 0;
        }
    }

}
