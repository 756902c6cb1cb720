using UnityEngine;

/// <summary>
/// The world point an object stands on, used for the depth sorting; setting it moves the object so
/// that its pivot lies on the given point.
/// </summary>
public interface IPivotPoint
{
    Vector2 PivotPoint { get; set; }
}
