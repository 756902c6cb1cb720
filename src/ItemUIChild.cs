/*
 * Base for the clickable variants inside an ItemUI slot, exposing a shared context and a prefab to
 * spawn.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ItemUIChild : MonoBehaviour, IPointerClickHandler, IItemContext
{
    protected ItemUI myItem;
    public Action OnPostClickOrItemSpriteChanged;

    public abstract IContext Get();

    public virtual void Init(ItemUI.InitObj<int> initObj)
    {
    }

    public virtual void OnCreate(ItemUI myUIItem)
    {
        // OnCreate must run before any click, since OnPointerClick calls UseAsset on this stored
        // item.
        myItem = myUIItem;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        myItem.UseAsset();
        if (OnPostClickOrItemSpriteChanged != null)
        {
            OnPostClickOrItemSpriteChanged.Invoke();
        }
    }

    public virtual GameObject GetPrefab()
    {
        // Returns null by default; subclasses with variants return the prefab for their current
        // selection.
        return null;
    }
}
