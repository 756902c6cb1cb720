/*
 * A marble item that takes its sprite and colour from a MarbleUI context. When released outside
 * its placement rect, it is handed to the scene's MarbleMachine instead of being placed. Once
 * handed over, or once its Effect runs on a character, the useEffect flag makes it ignore further
 * pointer input.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Marble : PLaceableItem, IDropEffect
{
    private MarbleUI.MarbleContext MyContext;
    public bool IsInMachine = false;

    public SpriteRenderer LeftSprite;
    public SpriteRenderer RightSprite;
    public List<Sprite> MarmblesSprites = new List<Sprite>();
    public List<Color> MarbleColor = new List<Color>();
    public override void AddItemContext(IItemContext context)
    {
        // The context object must be a MarbleUI.MarbleContext; its ActiveIndex selects the sprite
        // from MarmblesSprites, so that list must hold the index.
        MyContext = (MarbleUI.MarbleContext)context.Get();
        Set();

        base.AddItemContext(context);
    }

    private void Set()
    {
        LeftSprite.sprite = MarmblesSprites[MyContext.ActiveIndex];
        RightSprite.sprite = MarmblesSprites[MyContext.ActiveIndex];

        LeftSprite.color = MyContext.ActiveColor;
        RightSprite.color = MyContext.ActiveColor;
    }
    /// <summary>
    /// Both sprite halves always share the same sorting order and layer, so the marble draws as one
    /// piece.
    /// </summary>
    public void SetSortingOrder(int order)
    {
        LeftSprite.sortingOrder = order;
        RightSprite.sortingOrder= order;
    }
     public void SetLayername(string layerName)
    {
        LeftSprite.sortingLayerName = layerName;
        RightSprite.sortingLayerName= layerName;
    }
    protected override SortingLayerInfo GetBaseLayer()
    {
        return new SortingLayerInfo(0, PLACEABLE);
    }

    

    public override void RemoveItem()
    {
        MyUIItem.RemoveItem();
        base.RemoveItem();
    }

    private bool useEffect = false;

    public override void OnPointerDown(Vector2 position)
    {
        if (useEffect)
            return;

        base.OnPointerDown(position);
    }

    public override void OnDrag(Vector2 position)
    {
        if (useEffect)
            return;

        base.OnDrag(position);
    }

    /// <summary>
    /// Inside the machine the marble sorts on PLACEABLE, everywhere else on FOREGROUND.
    /// </summary>
    public override string GetSortingLayer(bool overlapsUI)
    {
        if(IsInMachine)
        return PLACEABLE;
        else
        return FOREGROUND;
    }
    public override void OnPointerUp(Vector2 position)
    {
        if (useEffect)
            return;

        // Released inside the placement rect, the base class handles a normal placement; released
        // anywhere else, the marble goes to the machine.
        if (PlacableRect.Contains(position))
        {
            base.OnPointerUp(position);
        }
        else
        {
            //Swap

            var MarbleMachine = FindObjectOfType<MarbleMachine>();

            

            if (MarbleMachine.HasMarble)
            {
                //Destroy
                Destroy(this.gameObject);
                RemoveItem();
            }

            else
            {
                // Both sprite halves and the base Sprite move to PLACEABLE before the machine
                // takes the marble, and useEffect then locks out further dragging.
                SetLayername(PLACEABLE);
                Sprite.sortingLayerName = PLACEABLE;
                MarbleMachine.SetMarble(this);
                useEffect = true;

            }
            // This runs on both machine branches, so the UI context advances to its next sprite
            // whenever a marble leaves the placement rect.
            MyContext.NextSprite.Invoke();
        }

    }

    private void Level_CleanUp()
    {
    }



    public void Effect(Character character)
    {
        // Setting useEffect first blocks pointer input while the character's Marble trigger fires
        // and the item is removed and destroyed.
        useEffect = true;
        Singleton<GameManager>.Instance.ActiveCharacter.Animator.SetTrigger("Marble");
        RemoveItem();
        Destroy(this.gameObject);
    }



}
