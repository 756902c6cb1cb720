/*
 * UI slot cycling through the food types in FoodContext. SetActiveFood writes the chosen index and
 * type into the context, and Food.AddItemContext reads ActiveType from there when a dragged food
 * is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FoodUI : ItemUIChild, IDraggable
{
    [Serializable]
    public class FoodContext : IContext
    {
        public List<FoodType> FoodTypes = new List<FoodType>();
        public FoodType.Type ActiveType;
        public int ActiveFood;
        public Action Next;
    }
    public FoodContext ItemContext;
    public int ActiveFood;
    public GameObject CreateDraggable(ItemConfig config)
    {
        var draggable = Instantiate(config.PrefabIcon, transform);
        draggable.GetComponentInChildren<Image>().sprite = GetComponent<Image>().sprite;
        return draggable;
    }

    public override IContext Get()
    {
        return ItemContext;
    }

    void SetActiveFood(int activeFood)
    {
        ItemContext.ActiveFood = activeFood;
        ItemContext.ActiveType = ItemContext.FoodTypes[activeFood].MyType;
        GetComponent<Image>().sprite = ItemContext.FoodTypes[activeFood].Sprite;
    }

    void NextFood()
    {
        ActiveFood = ActiveFood + 1;

        // Wraps to the start: with four types, index 3 goes back to 0.
        if (ActiveFood > ItemContext.FoodTypes.Count - 1)
        {
            ActiveFood = 0;
        }

        SetActiveFood(ActiveFood);
        if (OnPostClickOrItemSpriteChanged != null)
        {
            OnPostClickOrItemSpriteChanged.Invoke();
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // NextFood invokes OnPostClickOrItemSpriteChanged and the base handler invokes it again,
        // so listeners run twice per tap.
        NextFood();
        base.OnPointerClick(eventData);
    }

    public override void Init(ItemUI.InitObj<int> initObj)
    {
        // Starts on a random food, so FoodTypes must not be empty.
        ActiveFood = UnityEngine.Random.Range(0, ItemContext.FoodTypes.Count);
        ItemContext.Next += GoNext;
        SetActiveFood(ActiveFood);
    }

    void GoNext()
    {
        NextFood();
    }
}
