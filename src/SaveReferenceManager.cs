/*
 * Maps each saveable item type to the prefab used to recreate it, using references set in the
 * inspector. A type resolves to its ItemConfig's prefab, or to the fallback prefab when the
 * reference has no ItemConfig. The seed crop type instead picks a prefab from the CropSeedUI on
 * the config's icon, and that needs the item's SaveData. StartSelfCheck reports setup gaps as
 * warnings and changes nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveReferenceManager : MonoBehaviour
{
    private const string TAG = "<color=magenta>SaveReferenceManager</color> ";

    [Header("Setup:")]

    [Tooltip("Add all prefab references for placeable items that need to be saved/restored")]
    [SerializeField]
    private List<Reference> references = new List<Reference>();

    /// <summary>
    /// Returns the first reference with this type, or null; when types repeat, later entries are
    /// never used.
    /// </summary>
    public Reference GetReferenceFor(SaveData.DataType type)
    {
        return references.Where(r => r.type == type).FirstOrDefault();
    }

    /// <summary>
    /// Passing no SaveData makes the seed crop type log a warning and return null.
    /// </summary>
    public GameObject GetPrefabFor(SaveData.DataType type)
    {
        // within case no SaveData given try to load prefab - might not be the one you would expect
        return GetPrefabFor(type, null);
    }

    /// <summary>
    /// The special case is tested first because its prefab does not come from config.Prefab. The
    /// fallback is used only when the reference has no ItemConfig, so a config with a null Prefab
    /// yields null, as does a type with no reference.
    /// </summary>
    public GameObject GetPrefabFor(SaveData.DataType type, SaveData data)
    {
        GameObject result = null;

        ItemConfig config = GetItemConfigurationFor(type);

        if (IsSpecialCase(type))
        {
            result = GetPrefabForSpecialCaseSeedCropPlant(type, config, data);
        }

        else if (config == null)
        {
            result = GetReferenceFor(type) != null ? GetReferenceFor(type).fallbackPrefab : null;
        }

        else 
        {
            result = config.Prefab;
        }

        return result;
    }

    private bool IsSpecialCase(SaveData.DataType type)
    {
        if(type == SaveData.DataType.SeedCrop_Nutzpflanze)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each failed check logs a warning and returns null rather than throwing.
    /// </summary>
    private GameObject GetPrefabForSpecialCaseSeedCropPlant(SaveData.DataType type, ItemConfig config, SaveData saveData)
    {
        GameObject result = null;

        if(saveData == null)
        {
            Debug.LogWarning(TAG + " special case " + type + " , not usable, given saveData is null");

            return null;
        }

        // Tests the type stored in saveData, not the type argument, so data of any other type
        // lands in the not-implemented branch.
        if (saveData.GetEnumType() == SaveData.DataType.SeedCrop_Nutzpflanze)
        {
            if(config == null || config.PrefabIcon == null)
            {
                Debug.LogWarning(TAG + " special case " + saveData.GetEnumType() + " , config corrupt, prefabIcon is null");

                return null;
            }

            CropSeedUI cropSeedUI = config.PrefabIcon.GetComponent<CropSeedUI>();

            if(cropSeedUI == null || cropSeedUI.cropSeedContext == null)
            {
                Debug.LogWarning(TAG + " special case " + saveData.GetEnumType() + " , config corrupt, cropSeedUI not available");

                return null;
            }

            Seed.SeedType seedType = SaveableItemSeed.GetSeedType(saveData);

            // A seed type of value 0 gives -1, which the bounds check below rejects.
            int prefabId = (int)seedType - 1;           // prefab enum start with 'Default' , SeedType.Rasberry returns 1 so prefab id is 0

            // cant use 'CropSeedUIContext' because it uses own enum 'Seed.SeedType'
            // cropSeedContext.Prefabs needs defined enums for each 'Crops' elements - you may want to check that setup

            if(cropSeedUI.cropSeedContext.Prefabs == null || cropSeedUI.cropSeedContext.Prefabs.Count <= 0)
            {
                Debug.LogWarning(TAG + " special case " + saveData.GetEnumType() + " , config corrupt, cropSeedUI has no prefabs, prefab list is empty");

                return null;
            }

            if (prefabId < 0 || prefabId >= cropSeedUI.cropSeedContext.Prefabs.Count)
            {
                Debug.LogWarning(TAG + " special case " + saveData.GetEnumType() + " , config corrupt, prefabId " + prefabId + 
                    " is out of bounds , seed type may not be configurated in cropSeedUI, seedType: " + seedType);

                return null;
            }

            result = cropSeedUI.cropSeedContext.Prefabs[prefabId];
        }

        else
        {
            Debug.LogWarning(TAG + " special case " + saveData.GetEnumType() + " not implemented");

            return null;
        }


        return result;
    }

    /// <summary>
    /// Null both when the type has no reference and when its reference has no ItemConfig.
    /// </summary>
    public ItemConfig GetItemConfigurationFor(SaveData.DataType type)
    {
        Reference reference = GetReferenceFor(type);

        if(reference == null)
        {
            return null;
        }

        return reference.itemConfiguration;
    }

    /// <summary>
    /// An empty or null list stops the check at once, so nothing else is checked and no OK message
    /// is logged. Otherwise each entry is checked for null, for having neither config nor fallback,
    /// and for a repeated type, and then every enum value is checked for an entry.
    /// </summary>
    public void StartSelfCheck(bool logIfOk = false)
    {
        bool ok = true;

        // check if there are references at all
        if(references == null || references.Count <= 0)
        {
            Debug.LogWarning(TAG + " no references, please fix inspector setup");

            ok = false;

            return;
        }

        // check references
        List<SaveData.DataType> alreadyUsedTypes = new List<SaveData.DataType>();

        for (int i = 0; i < references.Count; i++)
        {
            // check if reference is null
            if (references[i] == null)
            {
                Debug.LogWarning(TAG + " reference " + i + " is null, please fix inspector setup");

                ok = false;
            }
            else
            {
                // check if itemconfig or fallback prefab are not null
                if (references[i].itemConfiguration == null)
                {
                    if (references[i].fallbackPrefab == null)
                    {
                        Debug.LogWarning(TAG + " reference " + i + " itemConfiguration and fallback prefab is null, please fix inspector setup");

                        ok = false;
                    }
                }

                // check if item has config or fallback
                else if (references[i].type != SaveData.DataType.SeedCrop_Nutzpflanze && references[i].itemConfiguration.Prefab == null && references[i].fallbackPrefab == null)
                {
                    Debug.LogWarning(TAG + " reference " + i + " itemConfiguration.Prefab is null and fallbackPrefab is null, please fix inspector setup of item configuration " + references[i].itemConfiguration + " , " + references[i].itemConfiguration);

                    ok = false;
                }

                // add type if not yet
                if (alreadyUsedTypes.Contains(references[i].type))
                {
                    Debug.LogWarning(TAG + " reference " + i + " corrupt, type " + references[i].type + " already set in other reference, please fix inspector setup");

                    ok = false;
                }

                // A duplicate is still added, which only repeats it in the list; the Contains
                // checks still work.
                alreadyUsedTypes.Add(references[i].type);
            }
        }

        // check if each saveable item has config
        string missingItems = string.Empty;

        // Casts each index 0..n-1 to DataType, so the check lines up with the enum when its values
        // run from zero without gaps; index 0 is never reported as missing.
        for (int i = 0; i < System.Enum.GetNames(typeof(SaveData.DataType)).Length; i++)
        {
            if(!alreadyUsedTypes.Contains((SaveData.DataType)i) && i != 0)
            {
                missingItems += "'" + (SaveData.DataType)i + "' ";
            }
        }

        if(!string.IsNullOrEmpty(missingItems))
        {
            Debug.LogWarning(TAG + "<color=red>Unconfigurated</color> types found:\n" + missingItems +"\nYou may want to reference entry in inspector (" + this.GetType().Name + ") for this type/s. Else saving/loading items of that type will fail.");

            ok = false;
        }

        // logIfOk only controls the success message; warnings are logged either way.
        if(logIfOk && ok)
        {
            Debug.Log(TAG + "(OK) no issues found");
        }
    }

    /// <summary>
    /// One inspector entry per item type; the fallback prefab is used only when itemConfiguration
    /// is empty.
    /// </summary>
    [System.Serializable]
    public class Reference
    {
        public SaveData.DataType type;
        public ItemConfig itemConfiguration;
        [Tooltip("in case there is no ItemConfig for this element")]
        public GameObject fallbackPrefab;
    }
}
