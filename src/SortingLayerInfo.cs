using System;

/// <summary>
/// A sorting layer name together with the base sorting order used on that layer.
/// </summary>
[Serializable]
public class SortingLayerInfo
{
    public int SortingOrder;
    public string SortingLayerName;

    public SortingLayerInfo(int sortingOrder, string sortingLayerName)
    {
        SortingOrder = sortingOrder;
        SortingLayerName = sortingLayerName;
    }
}
