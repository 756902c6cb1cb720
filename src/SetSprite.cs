/*
 * Shows the sprite at the chosen index on a SpriteRenderer, and logs an out-of-range index instead
 * of throwing.
 */
using UnityEngine;

public class SetSprite : SetS<SpriteRenderer, Sprite>
{
    public override void Set(int index)
    {
        try {
            Component.sprite = Values[index];
        } catch (System.ArgumentOutOfRangeException e) {
            Debug.Log(e.Data + "" + e.StackTrace + "" + e.Message);
        }
    }
}
