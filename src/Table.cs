using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table with numbered spots where food is put. Food let go over the table goes to the free spot
/// nearest to it; a restored food goes back to its saved spot (PlaceAtSport). The food keeps the
/// table's name and its spot for saving, and lifting it off frees the spot again. Food that is eaten
/// frees its spot by being destroyed.
/// </summary>
public class Table : StaticElement
{
    [Tooltip("the points the food stands on, by spot index")]
    public List<Transform> Spots = new List<Transform>();

    private Element[] placed;

    /// <summary>
    /// Food takes the nearest free spot instead of falling down; with every spot taken it falls as
    /// usual.
    /// </summary>
    public override void OnDrop(Element element)
    {
        base.OnDrop(element);

        Food food = element as Food;
        if (food == null)
        {
            return;
        }

        int spot = GetNearestFreeSpot(food.PivotPoint);
        if (spot < 0)
        {
            return;
        }

        // Ends the drag, so letting go does not make the food fall off the table.
        food.CancelAction();
        if (PlaceAtSport(food, spot))
        {
            food.PlaceInScene();
        }
    }

    /// <summary>
    /// Puts the food on spot spotIndex. False for an element that is not food, an index without a
    /// spot, or a spot that other food takes.
    /// </summary>
    public bool PlaceAtSport(Element element, int spotIndex)
    {
        Food food = element as Food;
        if (food == null || spotIndex < 0 || spotIndex >= Spots.Count || Spots[spotIndex] == null)
        {
            return false;
        }

        Element[] spots = GetPlaced();
        if (spots[spotIndex] != null && spots[spotIndex] != element)
        {
            return false;
        }

        ReleaseSpot(food);
        spots[spotIndex] = food;

        food.PivotPoint = Spots[spotIndex].position;
        food.SetPlaced(true);
        food.IsOnTable = true;
        food.DropOnTable(this, spotIndex);
        food.RemoveFromTable = ReleaseSpot;
        return true;
    }

    /// <summary>
    /// Called by the food when it is lifted off the table.
    /// </summary>
    private void ReleaseSpot(IDropOnTable item)
    {
        Element[] spots = GetPlaced();
        for (int i = 0; i < spots.Length; i++)
        {
            if (ReferenceEquals(spots[i], item))
            {
                spots[i] = null;
            }
        }

        Food food = item as Food;
        if (food != null)
        {
            food.IsOnTable = false;
            food.RemoveFromTable = null;
        }
    }

    /// <summary>
    /// -1 when every spot is taken.
    /// </summary>
    private int GetNearestFreeSpot(Vector2 position)
    {
        Element[] spots = GetPlaced();
        int nearest = -1;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < Spots.Count; i++)
        {
            // A destroyed (eaten) food counts as null, so its spot is free.
            if (Spots[i] == null || spots[i] != null)
            {
                continue;
            }
            float distance = Vector2.Distance(position, Spots[i].position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }
        return nearest;
    }

    private Element[] GetPlaced()
    {
        if (placed == null)
        {
            placed = new Element[Spots.Count];
        }
        return placed;
    }
}
