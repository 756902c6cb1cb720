/*
 * Serializable entry linking a food type to its sprite and its taste.
 */
using System;
using UnityEngine;

[Serializable]
public class FoodType
{
    /// <summary>
    /// Unity serializes enum fields by their integer value, so these numbers must stay fixed for
    /// existing assets and saves to keep their meaning.
    /// </summary>
    public enum Type
    {
        Apple = 0,
        Carott = 1,
        Muffin = 2,
        Peperoni = 3,
        Fisch = 4,
        Kaese = 5,
        Sandwich = 6,
        melone = 7,
        Schinken = 8,
        Wurst = 9,
        Donut = 10,
        Croissant = 11,
    }

    public enum FoodTaste
    {
        HOT = 0,
        yukkly = 1,
        delicious = 2
    }

    public Type MyType;
    public Sprite Sprite;
    public FoodTaste Taste;
}
