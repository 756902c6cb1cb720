using UnityEngine;

/// <summary>
/// A bar slot's variant part that makes the icon shown under the finger while its item is dragged
/// out of the bar.
/// </summary>
public interface IDraggable
{
    GameObject CreateDraggable(ItemConfig config);
}
