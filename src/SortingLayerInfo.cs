using System;

/// <summary>
/// A sorting layer name; the base sorting order given with it is not kept.
/// </summary>
[Serializable]
public class SortingLayerInfo
{
    public string SortingLayerName;

    public SortingLayerInfo(int sortingOrder, string sortingLayerName)
    {
        SortingLayerName = sortingLayerName;
    }
}
