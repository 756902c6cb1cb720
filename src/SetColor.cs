using UnityEngine;

public class SetColor : SetS<SpriteRenderer, Color>
{
    public override void Set(int index)
    {
        // The index must lie within Values; nothing here catches an out-of-range index.
        Component.color = Values[index];
    }
}
