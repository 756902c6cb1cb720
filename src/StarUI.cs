using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Bar slot of the stars and planets: a click shows the next one. The tutorial bubble reads
/// ActiveSprite to show the same one.
/// </summary>
public class StarUI : ItemUIChild, IDraggable
{
    [Serializable]
    public class StarContext : IContext
    {
        public List<Sprite> Sprites = new List<Sprite>();
        public int ActiveSprite;
    }

    public StarContext MyContext;

    [HideInInspector]
    public int ActiveSprite;

    public override IContext Get()
    {
        return MyContext;
    }

    /// <summary>
    /// Starts on a random star; Sprites must not be empty.
    /// </summary>
    public override void Init(ItemUI.InitObj<int> initObj)
    {
        SetActiveSprite(UnityEngine.Random.Range(0, MyContext.Sprites.Count));
        base.Init(initObj);
    }

    void SetActiveSprite(int activeSprite)
    {
        ActiveSprite = activeSprite;
        MyContext.ActiveSprite = activeSprite;
        GetComponent<Image>().sprite = MyContext.Sprites[activeSprite];
    }

    /// <summary>
    /// Cycles through the stars and wraps after the last; the base then tells the listeners.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        int next = ActiveSprite + 1;
        if (next > MyContext.Sprites.Count - 1)
        {
            next = 0;
        }
        SetActiveSprite(next);
        base.OnPointerClick(eventData);
    }

    /// <summary>
    /// The drag icon shows the star the slot shows.
    /// </summary>
    public GameObject CreateDraggable(ItemConfig config)
    {
        var draggable = Instantiate(config.PrefabIcon, transform);
        draggable.GetComponentInChildren<Image>().sprite = GetComponent<Image>().sprite;
        return draggable;
    }
}
