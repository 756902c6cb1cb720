/*
 * Saves and restores the items of a scene slot through SaveableItem components. Save and Load
 * store the slot number and callback in fields, stop any running save or restore, and start a
 * coroutine by name that reads those fields. Saving raises OnSaveStarts, collects one SaveData per
 * SaveableItem and hands the list to SaveManagerHelper. Restoring waits for a ContentBar, loads
 * the list and rebuilds each non-preset item from the prefab and config the reference manager
 * gives for its DataType, then parents it under its level. Events mark the start of a restore,
 * each restored item and completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;

public class SaveManager : Singleton<SaveManager>
{



    /// <summary>
    /// Supplies the prefab and ItemConfig for each DataType; every restore lookup goes through it,
    /// so it has to be assigned in the inspector.
    /// </summary>
    [Tooltip("Used to to reference item config, so items can be restored/correct prefab be found")]
    [SerializeField]
    private SaveReferenceManager referenceManger;

    /// <summary>
    /// Found once in Awake; while it is null, restored objects are not parented under any level.
    /// </summary>
    private LevelManger levelManager;

    /// <summary>
    /// Raised after one frame and before the wait for the ContentBar, so listeners such as
    /// SaveableWall apply their own stored values before any item is rebuilt.
    /// </summary>
    public System.Action OnRestoreStarts;
    public System.Action OnRestoreCompleted;
    /// <summary>
    /// Raised before items are collected, so listeners can write their own stored values first.
    /// </summary>
    public System.Action OnSaveStarts;
    /// <summary>
    /// Raised for each rebuilt item, after IOnRestore and before SaveableItem.OnRestored.
    /// </summary>
    public System.Action<SaveData, ItemConfig, GameObject> OnItemRestored;

    /// <summary>
    /// Rich-text prefix for the save code's log lines, shown in magenta in the Unity console.
    /// </summary>
    [HideInInspector]
    public const string TAG = "<color=magenta>SaveStuff</color> ";



    /// <summary>
    /// These fields carry the arguments of Save and Load into the coroutines, which take no
    /// parameters because they are started by name.
    /// </summary>
    private int _lastRestoreSceneNr;

    private int _lastSaveSceneNr;
    private System.Action _lastRestoreAction;
    private System.Action _lastSaveAction;

    /// <summary>
    /// Runs the reference manager's self-check and caches the LevelManger; a missing reference only
    /// logs a warning here.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (referenceManger == null)
        {
            Debug.LogWarning(SaveManager.TAG + "save manager is missing reference-manager reference (not cool), please fix inspector setup");
        }
        else
        {
            referenceManger.StartSelfCheck(false);
        }

        levelManager = FindObjectOfType<LevelManger>();
        if (levelManager == null)
        {
            Debug.LogWarning(SaveManager.TAG + "level manager could not be found in scene");
        }
    }


    /// <summary>
    /// SaveCoroutine never yields before it finishes, so the whole save and its callback run inside
    /// this call.
    /// </summary>
    public void Save(int sceneNr, Action action)
    {
        // This also stops a running restore, whose callback then never fires.
        Cancel();


        _lastSaveSceneNr = sceneNr;
        _lastSaveAction = action;
        StartCoroutine("SaveCoroutine"); 
    }
    
    public void Load(int sceneNr, Action action)
    {
        // A second Load before the first finishes restarts the restore with the newer scene number
        // and callback; the first callback is dropped.
        Cancel();

        _lastRestoreSceneNr = sceneNr;
        _lastRestoreAction = action;
        StartCoroutine("RestoreCoroutine");
    }
     

    /// <summary>
    /// StopCoroutine with a string stops only coroutines started with that same string, which is
    /// why Save and Load start theirs by name.
    /// </summary>
    public void Cancel()
    {
        StopCoroutine("RestoreCoroutine");
        StopCoroutine("SaveCoroutine");
    }




    IEnumerator SaveCoroutine()
    {
        if (OnSaveStarts != null)
        {
            OnSaveStarts.Invoke();
        }

        // Preset items are collected as well; their records keep the preset and removed flags, and
        // RestoreObject skips them later.
        SaveableItem[] savables = FindObjectsOfType<SaveableItem>();

        SaveDataList saveData = SaveManagerHelper.GetEmptySaveDataList(_lastSaveSceneNr);
        if (savables != null && savables.Length > 0)
        {
            for (int i = 0; i < savables.Length; i++)
            {
                if (savables[i] != null)
                {
                    saveData.elements.Add(savables[i].OnSave());
                     
                }
            }
        }

        SaveManagerHelper.Save(_lastSaveSceneNr, saveData);

        if (_lastSaveAction != null)
        {
            _lastSaveAction.Invoke();
        }
        yield break;
    }


   
    IEnumerator RestoreCoroutine()
    {
        yield return new WaitForEndOfFrame();

        if (OnRestoreStarts != null)
        {
            OnRestoreStarts.Invoke();
        }

        // Polls every 0.1 seconds with no time limit; if no ContentBar ever appears, neither the
        // completion event nor the callback fires.
        while (FindObjectOfType<ContentBar>() == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        SaveDataList dataList = SaveManagerHelper.Load(_lastRestoreSceneNr);
        // A missing or empty list restores nothing but still raises OnRestoreCompleted and invokes
        // the callback.
        if (dataList != null && dataList.elements != null && dataList.elements.Count > 0)
        {
            for (int i = 0; i < dataList.elements.Count; i++)
            {
                // The index is used only in the warnings about corrupt elements.
                RestoreObject(dataList.elements[i], i);
            }
        }


        yield return new WaitForEndOfFrame();

        if (OnRestoreCompleted != null)
        {
            OnRestoreCompleted.Invoke();
        }


        if (_lastRestoreAction != null)
        {
            _lastRestoreAction.Invoke();
        }
    }



    /// <summary>
    /// Order matters: validation, then the preset skip, then instantiation, parenting, config
    /// assignment, IOnRestore, the OnItemRestored event and finally SaveableItem.OnRestored.
    /// </summary>
    void RestoreObject(SaveData saveData, int elementNr)
    {

        if (!IsRestorePossible(saveData, elementNr))
        {
            return;
        }


        // Preset items already exist in the loaded scene, so nothing is instantiated for them,
        // whether or not they were removed.
        if (saveData.isPresetInScene)
        {
            if (saveData.isObjectRemoved)
            {
                //do nothing, plant will be removed by unity scene loader but item would be respawned by plant spawner later, if cut
                //this only breaks restore for e.g. plants with custom colors
            }

            return;
        }


        SaveData.DataType dataType = saveData.GetEnumType();
        // Looked up a second time; IsRestorePossible has already confirmed that it is not null.
        GameObject restorePrefab = referenceManger.GetPrefabFor(dataType, saveData);
        // May be null; it is passed on unchecked to PLaceableItem, IOnRestore, the event and
        // SaveableItem.
        ItemConfig itemConfig = referenceManger.GetItemConfigurationFor(dataType);
        
        GameObject restoreObj = Instantiate(restorePrefab);
        // Resets the name that Instantiate suffixes with "(Clone)".
        restoreObj.name = restorePrefab.name;
        restoreObj.transform.position = saveData.GetPosition();


        Transform levelTransform = null;
        if (levelManager == null)
        {
            Debug.LogWarning(SaveManager.TAG + "level manager not available, cannot place restored obj correctly in hierarchy, sprite order will be corrupt.");
        }
        else
        {
            // Matches by GameObject name, because SaveableItem.OnSave stores the level object's
            // name as levelId.
            levelTransform = GetLevelObjectFor(saveData.levelId, restoreObj);
            if (levelTransform == null)
            {
                 Debug.LogWarning(SaveManager.TAG + "level with id '" + saveData.levelId + "' not found, can't parent item '" + restoreObj.name + "' correctly, try using active level as fallback, sprite order may be corrupt if mutliple levels are in scene " + ((string.IsNullOrEmpty(saveData.levelId)) ?  " " + "<color=green>Maybe you missed to set the [x] isPresetFlag for the SaveableItem component on an object that is given in the scene? Like some plant already present and not created by the user (but using same prefab as the plant draggable to the scene ) ?</color> "   :  string.Empty) );
                // Without a match the active level is used; for example, an item saved with an
                // empty levelId lands in whichever level is active at restore time.
                if (levelManager.ActiveLevel == null)
                {
                    Debug.LogWarning(SaveManager.TAG + " active level of level manager is null, cannot place restored obj correctly in hierarchy, sprite order will be corrupt.");
                }
                else
                {
                    levelTransform = levelManager.ActiveLevel.gameObject.transform; 
                }
            }


            // If both lookups fail, levelTransform is null and the object stays at the scene root.
            restoreObj.transform.parent = levelTransform;

        }


        PLaceableItem placeableItem = restoreObj.gameObject.GetComponent<PLaceableItem>();
        if (placeableItem != null)
        {
            placeableItem.ItemConfig = referenceManger.GetItemConfigurationFor(dataType);
            // A baseParent already set on the prefab is kept.
            if (placeableItem.baseParent == null)
            {
                placeableItem.baseParent = levelTransform;
            }
        }


        // we could also use custom data in the saved  saveData.customInts, saveData.customStrings etc. could be accessed by the 
        // below funktion to restore additional itemproeprties for saveable items 

        IOnRestore onRestore = restoreObj.GetComponent<IOnRestore>();
        if (onRestore != null)
        {                                          
            onRestore.OnRestore(true, itemConfig);                   //isConstructing == true, so itemConfig is used instead of loading it by the restored object itself.
        }


        if (OnItemRestored != null)
        {
            OnItemRestored.Invoke(saveData, itemConfig, restoreObj);
        }


        // Runs after OnItemRestored, so the MyUIItem check in SaveableItem.OnRestored sees any bar
        // registration the listeners made; the plant, seed and sand hill subclasses also apply
        // their custom values here.
        SaveableItem saveableItem = restoreObj.GetComponent<SaveableItem>();
        if (saveableItem == null)
        {
            Debug.LogWarning(SaveManager.TAG + " restored object is missing  SaveableItem component, can not call OnRestore for this element, dataType: " + dataType + " prefab: " + restorePrefab + " itemConfig: " + itemConfig);
        }
        else
        {
            saveableItem.OnRestored(saveData, itemConfig);
        }
    }

 

    /// <summary>
    /// House floors take precedence: while a House exists, World levels are never searched. Returns
    /// the first object whose name equals levelId, or null when nothing matches or neither
    /// singleton exists.
    /// </summary>
    public Transform GetLevelObjectFor( string levelId, GameObject restoreObj)
    {
        Transform levelTransform = null;

        if (House.Instance != null)
        {
            for (int i = 0; i < House.Instance.Floors.Count; i++)
            {
                if (House.Instance.Floors[i].gameObject.name == levelId)
                {
                    levelTransform = House.Instance.Floors[i].gameObject.transform;
                    break;
                }
            }
        }
        else if (World.Instance != null)
        {
            for (int i = 0; i < World.Instance.Worlds.Count; i++)
            {
                if (World.Instance.Worlds[i].gameObject.name == levelId)
                {
                    levelTransform = World.Instance.Worlds[i].gameObject.transform;
                    break;
                }
            }
        }
        return levelTransform;
    }


    /// <summary>
    /// Checks many error casse for loaded data. 
    /// 
    /// Return true if it is possible (to save time, we assume the element to be correct in the restore). 
    /// We do not need to get the 'prefab' for perfomance reasons, it could be okay but not found either, 
    /// so the primary purpose is to make sure we did not load faults datatypes in some misuse
    /// </summary>
    /// <param name="saveData"></param>
    /// <returns></returns>
    private bool IsRestorePossible(SaveData saveData, int elementNr)
    {
        if (saveData == null)
        {
            Debug.LogWarning(SaveManager.TAG + "loaded data corrupt, element " + elementNr + "" + " is null");
        }
        else
        {
            // NONE_FAILURE is enum value 0, which is also the value enumId keeps in a record that
            // Apply never typed, so untyped records are rejected here along with types that have
            // no prefab.
            SaveData.DataType dataType = saveData.GetEnumType();
            if (dataType == SaveData.DataType.NONE_FAILURE)
            {
                Debug.LogWarning(SaveManager.TAG + "loaded data corrupt, element " + elementNr + "" + " has invalid data type ");
            }
            else
            {
                GameObject restorePrefab = referenceManger.GetPrefabFor(dataType, saveData);  //only tries to get values
                if (restorePrefab == null)
                {
                    Debug.LogWarning(SaveManager.TAG + "restoring element " + "" + elementNr + " , type: " + dataType + " not possible, no prefab found for that type, please fix inspector setup on 'SaveReferenceManager'");
                }
                else
                {
                    return true;
                }
            }
        }



        return false;
    }



    public SaveReferenceManager GetReferenceManager()
    { 
        return referenceManger;
    }

    /// <summary>
    /// Only slots 0 to 99 are deleted; saves under scene numbers outside that range remain.
    /// </summary>
    public void DeleteSaves()
    {
        for (int i =0; i < 100; i++)
        {
            SaveManagerHelper.Delete(i);
        }

        Debug.Log("<color=magenta>DeleteSaves completed</color>");
    }

    
}
