/*
 * Placeable drink that a character consumes when the drink is dropped on them. Effect records the
 * use, moves the drink to an offset chosen from the character's facing and starts both drink
 * animations. OnAnimationFinish then frees the UI slot, calls the DrinkUI context's Next to
 * advance the cup and destroys the drink.
 */
using System;
using UnityEngine;

public class Drink : PLaceableItem, IDropEffect
{
    public Vector2 Offset;

    bool effectIsUsed;

    private ParticleSystem myParticle;

    public override void OnPointerUp(Vector2 position)
    {
        base.OnPointerUp(position);
    }

    DrinkUI.DrinkContext MyContext;
    public override void AddItemContext(IItemContext context)
    {
        MyContext = ((DrinkUI.DrinkContext)(context.Get()));
        base.AddItemContext(context);
    }

    public override void RemoveItem()
    {
        MyUIItem.RemoveItem();
        base.RemoveItem();
    }

    protected override void PlaceCharacter(Vector2 position)
    {
        // Dropped inside the placeable area, the drink stays and only releases its UI slot.
        // Dropped outside before any character drank it, it is removed; after Effect it is left
        // alone.
        if (PlacableRect.Contains(position))
        {
            MyUIItem.RemoveItem();
        }
        else if (!effectIsUsed)
        {
            MyUIItem.RemoveItem();
            Destroy(gameObject);
        }
    }

    protected override SortingLayerInfo GetBaseLayer()
    {
        return new SortingLayerInfo(0, FOREGROUND);
    }

    public override string GetSortingLayer(bool overlapsUI)
    {
        return FOREGROUND;
    }

    void UseEffect()
    {
    }

    public void Effect(Character character)
    {
        effectIsUsed = true;
        character.GetComponent<SortingComponent>().SetDirty();
        character.Animator.SetTrigger("Drink");
        Debug.Log(character.CharacterModel.transform.rotation.y);
        // The model's yaw picks the offset: 270 gives DrinkL, exactly 180 gives DrinkCenter and 90
        // gives DrinkR.
        if (character.CharacterModel.transform.eulerAngles.y > 180)
        {
            Offset = character.GetOffset("DrinkL");
        }
        else if (character.CharacterModel.transform.eulerAngles.y == 180)
        {
            Offset = character.GetOffset("DrinkCenter");
        }
        else if (character.CharacterModel.transform.eulerAngles.y < 180)
        {
            Offset = character.GetOffset("DrinkR");
        }

        transform.position = Offset.XYZ();
        GetComponent<Animator>().SetTrigger("drink");
    }

    public void OnAnimationFinish()
    {
        MyUIItem.RemoveItem();
        if (MyContext.Next != null)
        {
            MyContext.Next.Invoke();
        }
        Destroy(gameObject);
    }
}
