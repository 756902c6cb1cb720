using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Bar slot of the stamp: a click puts the next wallpaper pattern on the room's wall and tells the
/// SaveableWall its id, so the pattern is saved with the wall and restored from WallPaper.
/// </summary>
public class StampUI : ItemUIChild
{
    [Serializable]
    public class StampContext : IContext
    {
        [Tooltip("the wallpaper patterns, by pattern id")]
        public List<Sprite> WallPaper = new List<Sprite>();
    }

    public StampContext MyContext = new StampContext();

    public override StampContext Get()
    {
        return MyContext;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        ApplyNextWallPaper();
        base.OnPointerClick(eventData);
    }

    /// <summary>
    /// The pattern after the wall's current one, wrapping after the last; the first one on a wall
    /// without a pattern. Every wall in the scene gets it. The pattern is drawn by the wall's own
    /// SpriteRenderer, the renderer SaveableWall restores it to when none is set in its inspector.
    /// </summary>
    private void ApplyNextWallPaper()
    {
        if (MyContext.WallPaper == null || MyContext.WallPaper.Count <= 0)
        {
            Debug.LogWarning("no wallpaper prepared for stamp ui " + gameObject.name + " , please fix inspector setup");
            return;
        }

        SaveableWall[] walls = FindObjectsOfType<SaveableWall>();
        if (walls.Length <= 0)
        {
            Debug.LogWarning("no wall in scene to put the wallpaper on");
            return;
        }

        int patternId = walls[0].GetPatternId() + 1;
        if (patternId < 0 || patternId >= MyContext.WallPaper.Count)
        {
            patternId = 0;
        }

        foreach (SaveableWall wall in walls)
        {
            SpriteRenderer pattern = wall.GetComponent<SpriteRenderer>();
            if (pattern != null)
            {
                pattern.sprite = MyContext.WallPaper[patternId];
            }
            wall.SetPatternId(patternId);
        }
    }
}
