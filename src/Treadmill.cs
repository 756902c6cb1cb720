/*
 * Runs a cake conveyor with five slots, from state1 (newest) to state5 (the end). A new cake
 * always enters state1, and any cake already there is destroyed. Each OnUse method tops only the
 * cake in its own slot. Clicking while IDLE advances the belt. If both state4 and state5 are
 * filled, the grab arm first removes state5, and UseGreifarmFinish then shifts the cakes.
 * Advancing is blocked while isLocked is non-zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class Treadmill : Element
{
    public Animator Greifarm;
    public Transform GreifarmParent;

    public Cake state1;
    public Cake state2;
    public Cake state3;
    public Cake state4;
    public Cake state5;

    public Cake inPipeline;

    /// <summary>
    /// These cakes receive Move on each shift. A cake leaves the list when it is grabbed, eaten
    /// from state5, or replaced in state1.
    /// </summary>
    public List<Cake> Cakes = new List<Cake>();
    public Color Kanne;

    public SpriteRenderer Guss;
    public SpriteRenderer Sahne;
    public SpriteRenderer DekoElem;
    public SpriteRenderer Streusel;

    /// <summary>
    /// A lock counter. Lock(true) and Lock(false) calls must be paired, and the belt advances only
    /// at 0.
    /// </summary>
    public int isLocked;

    public HelperCharacterReactOnMachinery helperCharacterReaction;

    private void Awake()
    {
        Level.StartLevel += Level_StartLevel;

        if (helperCharacterReaction == null)
        {
            helperCharacterReaction = gameObject.AddComponent<HelperCharacterReactOnMachinery>();
        }
    }

    private void Level_StartLevel()
    {
        Animator an = GetComponent<Animator>();
        if (an.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
        {
            MoveCakes();
        }
    }

    public void AddCake(Cake cake)
    {
        helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        
        cake.isInMachine = true;
        if (state1 == null)
        {
            state1 = cake;
            Cakes.Add(cake);

           
        }

        else
        {
            
            Cakes.Remove(state1);
            Destroy(state1.gameObject);
            state1 = cake;
            Cakes.Add(cake);
        }

        // The cake is moved under the treadmill's parent at sibling index 2.
        state1.transform.SetParent(transform.parent);
        state1.transform.SetSiblingIndex(2);
    }

    public void SetCakeParent()
    {
        if (state5 != null)
        {
            // The grabbed cake follows the arm through Cake.LateUpdate and no longer receives
            // Move.
            state5.Anchor = GreifarmParent;
            Cakes.Remove(state5);
        }
    }


    private bool firstGrab;
    private void MoveCakes()
    {
        // When both end slots are full, the grab runs first and the shift waits for
        // UseGreifarmFinish. Otherwise the shift happens at once.
        if (state5 != null && state4 != null)
        {
            state5.Animator.enabled = false;
            Greifarm.SetTrigger("grab");

            Debug.Log("First grab cake");
            firstGrab = true;
            helperCharacterReaction.ShowCharacterReaction(true,
                HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }
        else
        {
            FinishLastCake();
        }
    }

    public void UseGreifarmFinish()
    {
        if (state5 != null)
        {
            Destroy(state5.gameObject);
            state5 = null;
            helperCharacterReaction.ShowCharacterReaction(true,
                HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }

        if (firstGrab)
        {
            FinishLastCake();
        }
        
        
    }

    public void Lock(bool locked)
    {
        if (locked)
        {
            this.isLocked++;
        }
        else
        {
            this.isLocked--;
        }

    }

    public bool IsAnimating;

    public void FinishTreatmillAnimation()
    {
        IsAnimating = false;
    }

    /// <summary>
    /// Setting the "on" flag makes further calls do nothing, and makes Cake discard new drops,
    /// until the animator clears it.
    /// </summary>
    public void FinishLastCake()
    {
        {
            if (isLocked == 0)
            {
                Animator an = GetComponent<Animator>();
                if (!an.GetBool("on"))
                {
                    an.SetBool("on", true);
                    // If state4 holds a cake, it becomes state5. If state4 is empty, an existing
                    // state5 cake stays. For example, with only state5 filled it stays put while
                    // the other slots shift down.
                    if (state5 == null)
                    {
                        state5 = state4;
                    }
                    else if (state4 != null)
                    {
                        state5 = state4;
                    }

                    if (state5 != null)
                    {
                        // The new end cake accepts input again, since Cake.OnPointerDown allows
                        // state5.
                        state5.isState5 = true;
                        state5.DisableInput = false;
                    }

                    state4 = state3;
                    state3 = state2;
                    state2 = state1;
                    state2 = state1;

                    state1 = null;

                    foreach (var cake in Cakes)
                    {
                        cake.Move();
                    }
                }
            }
        }
    }


    public void AnimationTab()
    {
    }

    public override void OnClick(Vector2 position)
    {
        Animator an = GetComponent<Animator>();
        if (an.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
        {
            MoveCakes();
        }

        base.OnClick(position);
    }

    public void CakeAnimaionFinish(int state, Cake cake)
    {
       
    }

    /// <summary>
    /// Glaze goes on state1, cream on state2, decoration on state3 and sprinkles on state4. Each
    /// does nothing while its slot is empty.
    /// </summary>
    public void OnUseCan()
    {
        if (state1 != null)
        {
            state1.KuchenGuss.enabled = true;
            state1.KuchenGuss.color = this.Guss.color;
            helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }
    }

    public void OnUseSahne()
    {
        if (state2 != null)
        {
            // The cream sprite is chosen by copying the treadmill's SetSprite index.
            state2.Sahne.GetComponent<SetSprite>().Index = this.Sahne.GetComponent<SetSprite>().Index;
            state2.Sahne.enabled = true;
            helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }
    }

    public void OnUseDekoelem()
    {
        if (state3 != null)
        {
            state3.Dekoelement.sprite = DekoElem.sprite;
            state3.Dekoelement.enabled = true;
            helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }
    }

    public void OnUseStreusel()
    {
        if (state4 != null)
        {
            state4.Streusel.sprite = Streusel.sprite;
            state4.Streusel.enabled = true;
            helperCharacterReaction.ShowCharacterReaction(true, HelperCharacterReactOnMachinery.CharacterReaction.RANDOM);
        }
    }
}
