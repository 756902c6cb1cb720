/*
 * Represents a draggable cake placed from the UI, whose sprite comes from a CakeContext. If it is
 * released outside the placeable area, it goes onto the treadmill, or it is destroyed if it has
 * been eaten or the treadmill is running. While on the machine it ignores input except when it
 * sits in the treadmill's state5 slot. In LateUpdate it follows an optional Anchor, and its
 * sorting layer depends on whether the machine is animating it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cake : PLaceableItem , IamEatable
{
    public SpriteRenderer KuchenGuss;
    public Color GussColor;

    public SpriteRenderer Sahne;
    public SpriteRenderer Streusel;
    public SpriteRenderer Dekoelement;

    public bool isState5;

    private Animator animator;
    public bool isInMachine;

    public Animator Animator
    {
        get
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            return animator;
        }
    }

    private Treadmill treadmill;

    public Transform Anchor;


    public override void AddItemContext(IItemContext context)
    {
        // The context must be a CakeUI.CakeContext, otherwise the cast throws.
        CakeContext = (CakeUI.CakeContext) context.Get();
        Sprite.sprite = CakeContext.ActiveSprite;
        base.AddItemContext(context);
    }

    private bool placedOnce;
    private CakeUI.CakeContext CakeContext;

    public override void OnPointerDown(Vector2 position)
    {
        if (!isInMachine || isState5)
        {
            // The animator is turned off so it can't override the drag. A cake placed once can be
            // picked up again only from state5.
            Animator.enabled = false;

            if (!placedOnce || isState5)
            {
                GetComponent<SortingComponent>().IsNested = false;
                base.OnPointerDown(position);
            }
        }
        
    }

    void OnDestroy()
    {
        Debug.Log("Destroy");
    }

    private bool eat;
    public override void OnPointerUp(Vector2 position)
    {
        // Inside the placeable rect, normal placement is used. Outside it, the cake is removed if
        // eaten, or otherwise handed to the treadmill.
        if (PlacableRect.Contains(position))
        {
            base.OnPointerUp(position);
        }
        else
        {
            if (eat)
            {
                MyUIItem.RemoveItem();
                Destroy(this.gameObject);
                return;
            }
            Animator.enabled = true;
            if (!isInMachine)
            {
                treadmill = FindObjectOfType<Treadmill>();
                

                // A running treadmill doesn't accept cakes, so the dropped cake is discarded along
                // with its UI entry.
                if (treadmill.GetComponent<Animator>().GetBool("on"))
                {
                    MyUIItem.RemoveItem();
                    Destroy(this.gameObject);
                    return;
                }
                
                
                treadmill.AddCake(this);
              
                DisableInput = true;
                Animator.enabled = true;
    

                if (!placedOnce)
                {
                    placedOnce = true;
                }
            }
        }
        
    }

    /// <summary>
    /// Only marks the cake. It is actually removed on the next pointer-up outside the placeable
    /// rect. A state5 cake is first taken out of the treadmill so the treadmill won't move or
    /// destroy it.
    /// </summary>
    public void BeginEat()
    {
        Debug.Log("Eat Cake");
        eat = true;

        if (isState5)
        {
            treadmill.state5 = null;
            treadmill.Cakes.Remove(this);
        }
    }

    protected override void LateUpdate()
    {
        if (Anchor != null)
        {
            // Copies the Anchor's position every frame. The treadmill sets the Anchor to the grab
            // arm.
            transform.position = Anchor.transform.position;
        }


        base.LateUpdate();
    }

    protected override SortingLayerInfo GetBaseLayer()
    {
        return new SortingLayerInfo(0, BACKGROUND);
    }

    public override string GetSortingLayer(bool overlapsUI)
    {
         if (overlapsUI)
         {
             return base.GetSortingLayer(overlapsUI); 
         }
        // A cake still animating in the machine is drawn behind, and otherwise in front.
        if (isInMachine && GetComponent<Animator>().enabled)
        {
            return BACKGROUND;
        }

        return FOREGROUND;
    }

    public FoodType.FoodTaste GetTaste()
    {
        // Always delicious, so a caterpillar fed this cake takes its Hot colour.
        return FoodType.FoodTaste.delicious;
    }

    public void Move()
    {
        Animator.SetTrigger("nextPos");
    }

    /// <summary>
    /// Forwards the animation state to the treadmill.
    /// </summary>
    public void AnimationFinish(int state)
    {
        FindObjectOfType<Treadmill>().CakeAnimaionFinish(state, this);
    }
}
