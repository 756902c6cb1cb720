/*
 * Extends the base save data with a Food component's state: food type, enum type, table spot id,
 * on-table flag and table object name. Restoring reads these values back. If the item was on a
 * table, it finds the Table by GameObject name and places the item at the saved spot.
 * base.OnRestored runs whether or not this restore succeeds.
 */
using System;
using TMPro;
using UnityEngine;

public class SaveableItemFood : SaveableItem
{
    public override SaveData OnSave()
    {
        SaveData data = base.OnSave();

        Food food = GetComponent<Food>();
        if (food != null)
        {
            // Appended in the order food type, enum type, spot id; OnRestored reads them back from
            // indices 0, 1 and 2.
            data.customIntegers.Add((int)food.MyFoodType);
            data.customIntegers.Add((int)GetEnumType());

            data.customIntegers.Add(food.GetSpotOntableId());
            data.customBools.Add(food.IsOnTable);

            data.customStrings.Add(food.GetTableObjectName());
        }

        return data;
    }

    public override bool OnRestored(SaveData saveData, ItemConfig itemConfig)
    {
        // Needs at least three integers, one bool and one string; with fewer, only the base
        // restore runs.
        if (saveData.customIntegers.Count > 2 && saveData.customBools.Count > 0 && saveData.customStrings.Count > 0)
        {
            Food targetFood = GetComponent<Food>();
            if (targetFood != null)
            {
                try
                {
                    FoodType.Type foodType = (FoodType.Type)saveData.customIntegers[0];
                    targetFood.MyFoodType = foodType;

                    SaveData.DataType dataType = (SaveData.DataType)saveData.customIntegers[1];
                    SetEnumType(dataType); //ok not really nessesary

                    int foodSpotIndex = saveData.customIntegers[2];

                    string placeObjectName = saveData.customStrings[0];

                    bool itemIsOnTable = saveData.customBools[0];
                    targetFood.IsOnTable = itemIsOnTable;

                    // Only items saved as being on a table are repositioned; otherwise only the
                    // saved flag is applied.
                    if (targetFood.IsOnTable == true)
                    {
                        Table[] allTablesInScene = UnityEngine.Object.FindObjectsOfType<Table>();
                        if (allTablesInScene == null || allTablesInScene.Length <= 0)
                        {
                            Debug.LogWarning("<color=magenta>SaveStuff</color> food " + targetFood.gameObject.name + ", Type: " + foodType + " IsOnTable: " + targetFood.IsOnTable + " but no table in scene, cannot restore to table position");
                        }

                        Table targetTable = null;
                        // Tables are matched by GameObject name, and the first match wins. With no
                        // table in the scene this loop does nothing, so the not-found warning is
                        // logged as well.
                        foreach (var item in allTablesInScene)
                        {
                            if (item.gameObject.name == placeObjectName)
                            {
                                targetTable = item;
                                break;
                            }
                        }

                        if (targetTable == null)
                        {
                            Debug.LogWarning("<color=magenta>SaveStuff</color> food " + targetFood.gameObject.name + ", Type: " + foodType + " IsOnTable: " + targetFood.IsOnTable + " but no table with name " + placeObjectName + " found in scene");
                        }
                        else
                        {
                            // Placement goes through the Element component, at the saved spot
                            // index.
                            var placed = targetTable.PlaceAtSport(targetFood.gameObject.GetComponent<Element>(), foodSpotIndex);
                            if (!placed)
                            {
                                Debug.LogWarning("<color=magenta>SaveStuff</color> food " + targetFood.gameObject.name + ", Type: " + foodType + " IsOnTable: " + targetFood.IsOnTable + " but table with name " + placeObjectName + " failed to place item at sport " + foodSpotIndex);
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception during the restore is logged, and base.OnRestored still runs
                    // afterwards.
                    Debug.LogWarning("<color=magenta>SaveStuff</color> food type could not be restored, e: " + e);
                }
            }
        }

        return base.OnRestored(saveData, itemConfig);
    }
}
