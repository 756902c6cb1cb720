/*
 * Stores a sand hill's grow factor, variant id and sprite index in the generic SaveData lists and
 * passes them back to the SandHill component on restore.
 */
using UnityEngine;



public class SaveableItemSandHill : SaveableItem
{

 
    [HideInInspector]
    public bool correctTypeLoaded;

    public SaveableItemSandHill()
    {

    }

    public override SaveData OnSave()
    {
        SaveData itemData = base.OnSave();

        SandHill sandHill = this.GetComponent<SandHill>();
        if (sandHill != null)
        {
            // Layout: customFloats[0] is the grow factor, customIntegers[0] the variant id and
            // customIntegers[1] the sprite index; OnRestored reads the same indices.
            itemData.customFloats.Add(sandHill.GrowFactor);
            itemData.customIntegers.Add(sandHill.currentVariantId);
            itemData.customIntegers.Add(sandHill.curretnSpriteIndex);
        }

        return itemData;
    }

    public override bool OnRestored(SaveData saveData, ItemConfig itemConfig)
    {
        // A record without these values only logs a warning; the base restore still runs.
        if (saveData.customFloats.Count > 0 && saveData.customIntegers.Count > 1)
        {
            SandHill sandHill = this.GetComponent<SandHill>();
            if (sandHill != null)
            {
                sandHill.OnRestore(saveData.customIntegers[0],  saveData.customIntegers[1], saveData.customFloats[0]);
            }
        }
        else
        {
            Debug.LogWarning(SaveManager.TAG + "sand hill data could not be restored , corrupt or incomplet save file");
        }

        return base.OnRestored(saveData, itemConfig);
    }




}
