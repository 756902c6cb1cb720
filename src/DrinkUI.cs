/*
 * UI slot cycling through cup sprites that stores the chosen index in DrinkContext, where
 * GetPrefab and Drink share it; CupSprites and Prefabs are parallel lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class DrinkUI : ItemUIChild {
    [Serializable]
    public class DrinkContext : IContext
    {
        public List<Sprite> CupSprites = new List<Sprite>();
        public List<GameObject> Prefabs = new List<GameObject>();
        public int ActiveDrink;
        public Action Next;
    }

    public DrinkContext MyContext;

    [HideInInspector]
    public int activeDrink = 0;

    public void SetSprites(int active)
    {
        MyContext.ActiveDrink = active;
        GetComponent<Image>().sprite = MyContext.CupSprites[active];
    }

    public override GameObject GetPrefab()
    {
        return MyContext.Prefabs[MyContext.ActiveDrink];
    }

    public override IContext Get()
    {
        return MyContext;
    }

    void Next()
    {
        // Wraps to 0 after the last cup. Init calls this once, so with three cups the first one
        // shown is index 1.
        activeDrink = activeDrink+1;
        if (activeDrink > MyContext.CupSprites.Count - 1)
        {
            activeDrink = 0;
        }
        SetSprites(activeDrink);
        if (OnPostClickOrItemSpriteChanged != null)
        {
            OnPostClickOrItemSpriteChanged.Invoke();
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        Next();
        // Next already invokes OnPostClickOrItemSpriteChanged and the base handler invokes it
        // again, so listeners run twice per tap.
        base.OnPointerClick(eventData);
    }


    public override void Init(ItemUI.InitObj<int> initObj)
    {
        // Subscribing here lets a finished Drink advance the cup through the context.
        MyContext.Next += Next;
        Next();
        base.Init(initObj);
    }

}
