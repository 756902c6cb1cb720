/*
 * Placeable food item whose type selects its sprite and taste from the FoodUI context it was
 * dragged from. AddItemContext adopts the context's active type unless OnRestore has marked the
 * item restored, and the first release calls the context's Next so the UI moves on to another
 * food. Placement into the scene is delayed by a coroutine. Table drops record the table name and
 * spot for later lookup, and pressing on food that sits on a table calls RemoveFromTable first.
 */
using System;
using System.Linq;
using UnityEngine;

public class Food : PLaceableItem, IamEatable, IDropOnBucket, IDropOnTable,IOnRestore
{
    [SerializeField]
    private FoodType.Type myFoodType;
    private Action<IDropOnTable> removeFromTable;
    private bool restored = false;
    private int spotOnTableid;
    private bool isOnTable;
    private FoodUI.FoodContext FoodContext;
    private bool placedOnce;
    private string tableObjectName = string.Empty;

    public FoodType.Type MyFoodType
    {
        get
        {
            return myFoodType;
        }

        set
        {
            myFoodType = value;
            UpdateSprite();
        }
    }

    public Action<IDropOnTable> RemoveFromTable
    {
        get
        {
            return removeFromTable;
        }

        set
        {
            removeFromTable = value;
        }
    }

    public void OnRestore(bool isRestoredFromSaveGame, ItemConfig itemConfig = null)
    {
        // Only items with a SaveableItemFood take part. A fresh item created from an ItemConfig
        // gets its save type from whichever reference config matches and stays unrestored, so
        // AddItemContext still assigns the active type; in every other case restored is set and
        // the saved type is kept.
        var saveableItemFood = GetComponent<SaveableItemFood>();

        if (saveableItemFood != null)
        {
            if (!isRestoredFromSaveGame && itemConfig != null)
            {
                if (itemConfig == Singleton<SaveManager>.Instance.GetReferenceManager().GetItemConfigurationFor(SaveData.DataType.Food))
                {
                    saveableItemFood.SetEnumType(SaveData.DataType.Food);
                }
                else if (itemConfig == Singleton<SaveManager>.Instance.GetReferenceManager().GetItemConfigurationFor(SaveData.DataType.FoodCitty))
                {
                    saveableItemFood.SetEnumType(SaveData.DataType.FoodCitty);
                }
                else if (itemConfig == Singleton<SaveManager>.Instance.GetReferenceManager().GetItemConfigurationFor(SaveData.DataType.FoodDoody))
                {
                    saveableItemFood.SetEnumType(SaveData.DataType.FoodDoody);
                }
                else
                {
                    Debug.LogWarning("unknown food type tp restore, please implement new food variant for character");
                }
                return;
            }

            restored = true;
        }
    }

    public bool IsOnTable
    {
        get
        {
            return isOnTable;
        }

        set
        {
            isOnTable = value;
        }
    }

    private void UpdateSprite()
    {
        if (FoodContext != null && FoodContext.FoodTypes.Count > 0)
        {
            // Takes the first FoodTypes entry whose MyType matches.
            Sprite.sprite = FoodContext.FoodTypes.FirstOrDefault(x => x.MyType == myFoodType).Sprite;
        }
    }

    public override void AddItemContext(IItemContext context)
    {
        var preventObsolete = this.MyFoodType;

        FoodContext = ((FoodUI.FoodContext)(context.Get()));
        // A restored item keeps its saved type instead of taking the UI's current selection.
        if (!restored)
        {
            this.MyFoodType = FoodContext.ActiveType;
        }
        base.AddItemContext(context);
    }

    public override void OnPointerDown(Vector2 position)
    {
        // Frees the table spot before the drag starts, so the table no longer counts this food.
        if (IsOnTable && RemoveFromTable != null)
        {
            RemoveFromTable.Invoke(this);
        }
        base.OnPointerDown(position);
    }

    public override void OnPointerUp(Vector2 position)
    {
        // Until the food has been placed once, each release advances the UI selection, so the slot
        // shows a different food for the next drag.
        if (!placedOnce)
        {
            if (FoodContext == null)
            {
                Debug.LogWarning("Food ,OnPointerUp,  FoodContext.Next() failed ,  FoodContext is null ");
            }
            else
            {
                FoodContext.Next(); 
            }
            
        }
        base.OnPointerUp(position);
        // Checked after the base handler, which decides whether the drop placed the item.
        if (IsPlaced)
        {
            placedOnce = true;
        }
    }
    public override void RemoveItem()
    {
        base.RemoveItem();
    }

    public override void PlaceInScene()
    {
        // The string-based start and stop pair up, so repeated calls within 0.1 seconds leave only
        // one pending placement.
        StopCoroutine("DelayPlaceCallbackCoroutine");
        StartCoroutine("DelayPlaceCallbackCoroutine");
    }

    System.Collections.IEnumerator DelayPlaceCallbackCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        base.PlaceInScene();
    }

    public void BeginEat()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Releases the UI slot on any destruction, including being eaten; a snapped-back food has
    /// released it already.
    /// </summary>
    private void OnDestroy()
    {
        if (MyUIItem != null) MyUIItem.RemoveItem();
    }

    /// <summary>
    /// Reads the taste of this item's own type, and throws if that type is missing from FoodTypes.
    /// </summary>
    public FoodType.FoodTaste GetTaste()
    {
        return (
           from x in FoodContext.FoodTypes
           where x.MyType == myFoodType
           select x
          ).First().Taste;
    }

    public Element GetDropElement()
    {
        return this;
    }

    public void DropOnTable(Table table, int spotId)
    {
        Debug.Log("Drop On Table");
        spotOnTableid = spotId;
        tableObjectName = table.gameObject.name;
    }

    public string GetTableObjectName()
    {
        return tableObjectName;
    }

    public int GetSpotOntableId()
    {
        return spotOnTableid;
    }

    public void DestroyFromTable()
    {
    }
    public override string GetSortingLayer(bool overlapsUI)
    {
        // Food that has not been placed is drawn in the foreground.
        if (!IsPlaced)
        {
            return FOREGROUND;
        } 
        return base.GetSortingLayer(overlapsUI);
    }
}
