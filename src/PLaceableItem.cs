using UnityEngine;

/// <summary>
/// An item of the content bar in the scene: created by its bar slot (MyUIItem) when the finger
/// drags it out, carried with the finger, and let go it falls to a free spot of its level. Let go
/// over the bar, or where nothing below is free, it snaps back into its slot.
/// </summary>
public class PLaceableItem : ItemComponent
{
    private string appliedSortingLayer;

    /// <summary>
    /// The bar item the object was created from.
    /// </summary>
    public ItemConfig ItemConfig { get; set; }

    /// <summary>
    /// The bar slot the item came from; null for an item that was placed in the scene beforehand.
    /// </summary>
    public ItemUI MyUIItem { get; set; }

    /// <summary>
    /// True once something else (the marble run) sets the item's sorting, so it keeps its layer.
    /// </summary>
    public bool ControlledBySortingComponent { get; set; }

    /// <summary>
    /// Whether the item's sprite is mirrored.
    /// </summary>
    public bool FlipX
    {
        get
        {
            return Sprite != null && Sprite.flipX;
        }
        set
        {
            if (Sprite != null)
            {
                Sprite.flipX = value;
            }
        }
    }

    /// <summary>
    /// The area of the content bar in world space where a released item snaps back into its slot.
    /// Empty when there is no content bar.
    /// </summary>
    public Rect PlacableRect
    {
        get
        {
            UIManager uiManager = Singleton<UIManager>.Instance;
            if (uiManager == null || uiManager.InGameUI == null || uiManager.InGameUI.ContentBar == null || uiManager.InGameUI.ContentBar.ItemSnapBackBorder == null)
            {
                return new Rect();
            }
            return uiManager.InGameUI.ContentBar.ItemSnapBackBorder.GetWorldRect();
        }
    }

    /// <summary>
    /// Called by the bar slot right after it created the item under the finger.
    /// </summary>
    public virtual void CreateItem(ItemUI item)
    {
        MyUIItem = item;
    }

    /// <summary>
    /// The item leaves the scene; its slot plays the disappear sound. The caller destroys it.
    /// </summary>
    public virtual void RemoveItem()
    {
        if (MyUIItem != null)
        {
            MyUIItem.OnItemRemoved();
        }
    }

    /// <summary>
    /// The item has landed in the scene; its slot plays the drop sound.
    /// </summary>
    public virtual void PlaceInScene()
    {
        if (MyUIItem != null)
        {
            MyUIItem.PlacedInScene(true);
        }
    }

    /// <summary>
    /// The item goes back into its bar slot, which can be used again, and leaves the scene.
    /// </summary>
    public virtual void SnapBack()
    {
        CancelAction();

        if (MyUIItem != null)
        {
            MyUIItem.SnapBack();
            MyUIItem = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Let go over the bar the item snaps back; elsewhere it is placed.
    /// </summary>
    public override void OnPointerUp(Vector2 position)
    {
        if (IsDragging && PlacableRect.Contains(position))
        {
            IsDragging = false;
            SnapBack();
            return;
        }

        base.OnPointerUp(position);
    }

    /// <summary>
    /// With no free spot below it in its level the item snaps back.
    /// </summary>
    protected override void PlaceCharacter(Vector2 position)
    {
        Vector2 spot;
        if (Level == null || !Level.FindFreeSpot(PivotPoint, out spot))
        {
            SnapBack();
            return;
        }

        base.PlaceCharacter(position);
    }

    protected override void FinishFallDown()
    {
        base.FinishFallDown();
        PlaceInScene();
    }

    /// <summary>
    /// An item of a bar slot, placed or restored, or once picked up, is drawn on the layer
    /// GetSortingLayer asks for, unless its sorting is controlled from outside. Items placed
    /// beforehand that were never carried keep their layer.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (ControlledBySortingComponent || (appliedSortingLayer == null && !IsDragging && MyUIItem == null))
        {
            return;
        }

        string sortingLayerName = GetSortingLayer(PlacableRect.Contains(transform.position));
        if (sortingLayerName == appliedSortingLayer)
        {
            return;
        }
        appliedSortingLayer = sortingLayerName;

        SortingComponent sortingComponent = GetComponent<SortingComponent>();
        if (sortingComponent != null)
        {
            sortingComponent.SortingLayerName = sortingLayerName;
        }
        if (Sprite != null)
        {
            Sprite.sortingLayerName = sortingLayerName;
        }
    }
}
