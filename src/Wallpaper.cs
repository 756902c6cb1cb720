using UnityEngine;

/// <summary>
/// The wall of a room that the brush repaints. Its colour is kept in the renderer; a SaveableWall
/// on the same object saves and restores that renderer's colour.
/// </summary>
public class Wallpaper : MonoBehaviour
{
    [Tooltip("the renderer that shows the wall colour, leave empty to take the one on this object")]
    [SerializeField]
    private SpriteRenderer wall;

    /// <summary>
    /// The renderer whose colour is the wall colour.
    /// </summary>
    public SpriteRenderer Wall
    {
        get
        {
            if (wall == null)
            {
                wall = GetComponent<SpriteRenderer>();
            }
            return wall;
        }
        set
        {
            wall = value;
        }
    }
}
