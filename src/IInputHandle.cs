using UnityEngine;

/// <summary>
/// An object in the scene that the InputHandler can hand a touch to. All positions are world
/// points.
/// </summary>
public interface IInputHandle
{
    void OnPointerDown(Vector2 position);

    void OnPointerUp(Vector2 position);

    void OnClick(Vector2 position);

    void OnDrag(Vector2 position);

    void OnDragEnd(Vector2 position);
}
