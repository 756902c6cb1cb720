using UnityEngine;

public class SetColor : SetS<SpriteRenderer, Color>
{
    public override void Set(int index)
    {
        // An index outside Values, such as -1 from an empty list, is logged and the color is left
        // unchanged.
        try {
            Component.color = Values[index];
        } catch (System.ArgumentOutOfRangeException e) {
            Debug.Log(e.Data + "" + e.StackTrace + "" + e.Message);
        }
    }
}
