/*
 * Stores a seed's type, color index, sprite index and grow factor in the generic SaveData lists
 * and restores them onto the Seed component. The type is written first so the static GetSeedType
 * can read it from a bare record, without a SaveableItemSeed instance.
 */
using UnityEngine;
using System;

public class SaveableItemSeed : SaveableItem
{
     
    [Tooltip("In case of multiple possible variants like 'Nutzpflanzen'. Real type will be restored and this object removed.")]
    [Header("Special Case")]
    public Seed.SeedType isSeedType;


    [HideInInspector]
    public bool correctTypeLoaded;

    public SaveableItemSeed()
    {

    }

    public override SaveData OnSave()
    {
        SaveData itemData = base.OnSave();

        Seed seed = this.GetComponent<Seed>();
        if (seed != null)
        {
            // Integer order matters: [0] is the seed type, [1] the color index and [2] the sprite
            // index, while customFloats[0] holds the grow factor. Nothing is added when the object
            // has no Seed component.
            itemData.customIntegers.Add((int) isSeedType);
            itemData.customFloats.Add(seed.GrowFactor);
            itemData.customIntegers.Add(seed.currentColorIndex);
            itemData.customIntegers.Add(seed.curretnSpriteIndex);
        }

        return itemData;
    }

    /// <summary>
    /// helper funktion to retreive the saved type for 'special types'
    /// a special type is seed-crop 'Nutzpflanze'. It will be removed and seed set to correct type 
    /// based on this funktion
    /// </summary>
    /// <param name="saveData"></param>
    /// <returns></returns>
    public static Seed.SeedType GetSeedType(SaveData saveData)
    {
        // Tomato is returned when the record has no integers or when reading it throws, for
        // example on a null record or a null list.
        Seed.SeedType seedType = Seed.SeedType.Tomato;  //defautl fallback

        try
        {
            if (saveData.customIntegers.Count > 0)
            {
                int saveId = saveData.customIntegers[0];
                seedType = (Seed.SeedType) saveId;
            }
            else
            {
                Debug.LogWarning(SaveManager.TAG + " special seed type could not be restored, no seedType saved in  customIntegers");
            }
        }
        catch (Exception e)
        {
            seedType = Seed.SeedType.Tomato;
            Debug.LogWarning(SaveManager.TAG + " special seed type could not be restored, using default: " + seedType + " error: " + e );
        }
       
        return seedType;
    }



    public override bool OnRestored(SaveData saveData, ItemConfig itemConfig)
    {
        // All three integers are required, but only indices 1 and 2 are applied here; index 0, the
        // type, is read through GetSeedType.
        if (saveData.customFloats.Count > 0 && saveData.customIntegers.Count > 2)
        {
            //seed component
            Seed seed = this.GetComponent<Seed>();
            if (seed != null)
            {
                seed.OnRestore(saveData.customIntegers[1], saveData.customIntegers[2], saveData.customFloats[0]);
            }
        }
        else
        {
            Debug.LogWarning(SaveManager.TAG + "seed data could not be restored , corrupt or incomplet save file");
        }

        return base.OnRestored(saveData, itemConfig);
    }




}
