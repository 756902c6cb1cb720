using UnityEngine;
using System;


/**
 * Saveable Comopnent for plants. 
 * 
 * **/
public class SaveableItemPlant : SaveableItem
{
    public SaveableItemPlant()
    {
         
    }



    /// <summary>
    /// Writes isCut into isObjectRemoved and the lawn sprite index into customIntegers[0], which is
    /// the slot OnRestored reads back.
    /// </summary>
    public override SaveData OnSave()
    {
        SaveData itemData = base.OnSave();

        Plant plant = this.GetComponent<Plant>();
        if (plant != null)
        {
            itemData.isObjectRemoved = plant.isCut;
            itemData.customIntegers.Add(plant.spriteIdFromLawn);
        }
        return itemData;
    }

    /// <summary>
    /// Preset items are only handed to the base class; just dynamically built plants get their
    /// sprite restored here.
    /// </summary>
    public override bool OnRestored(SaveData saveData, ItemConfig itemConfig)
    {
        if (saveData.isPresetInScene)
        {
            //item already exists in the scene, we just did require helpful properties of it
            //like id, that was lost in the 'serialization' process of the scene
        }
        else
        {
            //this is the original file. This item is not part of the scene serialization.
            //so this item is build dynamically on SaveManager.RestoreObject() call
            //This will restore the plant sprite variant
            if (saveData.customIntegers != null && saveData.customIntegers.Count > 0)
            {
                Plant plant = this.GetComponent<Plant>();
                if (plant != null)
                {
                    // Growth is marked done before the sprite is set, so a restored plant does not
                    // start growing again from the beginning.
                    plant.SetGowDoneByRestore();


                    //----Start of mobile work around----
                    //seems that fetching the plant prefab by the reference manager fails occassionally 
                    //       on device for plants, using a work around that will dynamically handle any possible plant type 
                    int spriteId = saveData.customIntegers[0];
                    try
                    {
                        Lawn lawn = FindObjectOfType<Lawn>();
                        if ((lawn != null )  &&  (lawn.PlantSprites != null)  &&  (lawn.PlantSprites.Count > 0 )   )
                        {
                            // A stored index that no longer fits the lawn's sprite list is logged
                            // and skipped, and the prefab's own sprite stays.
                            if (spriteId >= 0 && spriteId < lawn.PlantSprites.Count)
                            {
                                plant.spriteIdFromLawn = spriteId;
                                // Both MySprite and the renderer sprite are set so the particles
                                // and the visible sprite show the same variant.
                                plant.MySprite = lawn.PlantSprites[spriteId];    //will update plant sprites and sprite based particles to the given plant sptie (from lawn)
                                plant.Sprite.sprite = lawn.PlantSprites[spriteId];
                            }
                            else
                            {
                                Debug.LogWarning(SaveManager.TAG + "spriteID for plant sprite is out of bounds spriteID: " + spriteId);
                            }
                        }
                        else
                        {
                            Debug.LogWarning(SaveManager.TAG + " " + "no lawn found to fetch correct sprite for plant");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("plant type could not be restored " + e);
                    }

                    //----End of mobile work around----
                }
            }
        }
        // The base class runs last in every branch, so the level parenting and the content bar
        // hook happen for presets too.
        return base.OnRestored(saveData, itemConfig);
    }
}
