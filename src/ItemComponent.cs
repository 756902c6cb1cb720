using UnityEngine;

/// <summary>
/// The sorting layers an item of the bar is drawn on: the foreground while it is carried over the
/// bar, its own layer in the scene.
/// </summary>
public class ItemComponent : PlaceableElement
{
    public const string FOREGROUND = "Foreground";
    public const string BACKGROUND = "Background";
    public const string PLACEABLE = "Placeable";

    [Tooltip("sorting layer of the item in the scene")]
    [SerializeField]
    private string sortingLayer = PLACEABLE;

    /// <summary>
    /// The layer to draw the item on now; overlapsUI is true while it is over the bar.
    /// </summary>
    public virtual string GetSortingLayer(bool overlapsUI)
    {
        if (overlapsUI)
        {
            return FOREGROUND;
        }
        return GetBaseLayer().SortingLayerName;
    }

    /// <summary>
    /// The layer of the item in the scene.
    /// </summary>
    protected virtual SortingLayerInfo GetBaseLayer()
    {
        return new SortingLayerInfo(0, sortingLayer);
    }
}
