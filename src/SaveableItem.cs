using UnityEngine;

public class SaveableItem : MonoBehaviour, ISaveableItem
{
    [Tooltip("provide correct type so item can be restored later, see 'SaveReferenceManager' inspector setup for possible type and add new type-reference if needed")]
    [SerializeField]
    private SaveData.DataType type;

    [Tooltip("Set true for items like plant, that are part of the given world and not created by the user. They must not be saved/restored as items the user dragged in by himself.")]
    public bool isPresetInScene;

    [HideInInspector]
    public bool isRemoved;

    [Header("Optional Features")]
    public bool _saveSpriteRendererFlipX = false;

    private PLaceableItem _placeableItem;

    private SaveData _loadedSaveData;
    private ItemConfig loadedItemConfig;
    private ContentBar _contentBar;
    private bool alreadyRegisteredOnBarForLevel;
    private SortingComponent sortingComponent;

    public SaveableItem()
    {

    }

    /// <summary>
    /// Level id comes from the PLaceableItem if there is one, otherwise from the SortingComponent;
    /// an item with neither is still saved, just without a level id.
    /// </summary>
    public virtual SaveData OnSave()
    {
        if (type == SaveData.DataType.NONE_FAILURE)
        {
            Debug.LogWarning(SaveManager.TAG + "SaveableItem configuration corrupt, type is " + type + " please fix inspector setup on prefab of instance: " + gameObject.name);
        }

        SaveData itemData = new SaveData();
        itemData.isPresetInScene = isPresetInScene;

        bool saveLevelDone = false;
        if (GetPlaceableItem() != null)
        {
            if (GetPlaceableItem().Level != null)
            {
                itemData.levelId = GetPlaceableItem().Level.gameObject.name;

                saveLevelDone = true;
            }
            else
            {
                saveLevelDone = false;
            }

            if (_saveSpriteRendererFlipX)
            {
                // The flip flag goes into internBools[0], and OnRestored only reads it back when
                // _saveSpriteRendererFlipX is also set.
                itemData.internBools.Add(GetPlaceableItem().FlipX);
            }
        }
        else if (GetSortingComponent() != null)
        {
            if (GetSortingComponent().level == null)
            {
                Debug.LogWarning(SaveManager.TAG + " sorting component level referecnce is null, can't save levelid of object '" + this.gameObject.name + "'");
            }
            else
            {
                saveLevelDone = true;
                itemData.levelId = GetSortingComponent().level.gameObject.name;
            }
        }

        if (!saveLevelDone)
        {
            Debug.LogWarning(SaveManager.TAG + "level in placeable item is not set and there is alslo no sorting component. Can't save levelid for item '" + this.gameObject.name + "'");
        }





        // Apply stamps the type and the world position and marks the data as applied.
        itemData.Apply(type, this.transform.position);


        return itemData;
    }

    /// <summary>
    /// Items that want to restore additional properties are overwriting this.
    /// Must be fallback callable, so we can expect "saveData" to be okay. 
    /// 
    /// Some special items cached saveData (like lawn-plants) to restore values on a later time 
    /// </summary>
    /// <param name="saveData"></param>
    public virtual bool OnRestored(SaveData saveData, ItemConfig itemConfig)
    {
        if (saveData == null)
        {
            Debug.LogWarning("OnRestored for '" + this.gameObject.name + "' fails, given saveData is null");
            return false;
        }
        // Data and config are kept so OnContentBarChanged can register the item again later.
        _loadedSaveData = saveData;
        loadedItemConfig = itemConfig;
        // The restore has registered the item already if its slot was on the bar.
        alreadyRegisteredOnBarForLevel = GetPlaceableItem() != null && GetPlaceableItem().MyUIItem != null;

        // The level reparenting below only happens for items that also save flipX.
        if (_saveSpriteRendererFlipX)
        {
            if (saveData.internBools != null && saveData.internBools.Count > 0)
            {
                if (GetPlaceableItem() != null)
                {
                    GetPlaceableItem().FlipX = saveData.internBools[0];                     // restore flip x 

                    Transform  levelTransform = Singleton<SaveManager>.Instance.GetLevelObjectFor(saveData.levelId, this.gameObject);  //find level object for parenting (restore hierachy)
                    if (levelTransform == null)
                    {
                        Debug.LogWarning(SaveManager.TAG + "levelTransform could not be found for  " + this.gameObject.name + " levelId searched: '" + saveData.levelId + "'");
                    }
                    else
                    {
                        GetPlaceableItem().Level = levelTransform.GetComponent<Level>();
                    }
                }
            }
        }

        PrepareContentBarSwitches();

        return true;
    }

    /// <summary>
    /// Needed for aditional levels (like city level), where we want to reregister single items based on above/under 
    /// the surface on the content being shown. So we wanna know when the level / content switches. 
    /// </summary>
    private void PrepareContentBarSwitches()
    { 
        if (_contentBar == null)
        {
            _contentBar = FindObjectOfType<ContentBar>();
            if (_contentBar == null)
            {
                Debug.LogWarning(SaveManager.TAG + " content bar not available, item '" + this.gameObject.name + "' will not be correctly referenced and duplicates may occure. Please fix the scene and ensure content bar is present.");
            }
            else
            {
                // Removing the handler before adding it stops it from being registered twice.
                _contentBar.OnContentBarChanged -= OnContentBarChanged;
                _contentBar.OnContentBarChanged += OnContentBarChanged;
            }
        }
    }

    private void OnDestroy()
    {
        if (_contentBar != null)
        {
            _contentBar.OnContentBarChanged -= OnContentBarChanged;
        }
    }


    private void OnContentBarChanged()
    {
        Level currentLevel = Singleton<GameManager>.Instance.LevelManger.ActiveLevel;  //new level
        if (GetPlaceableItem() == null)
        {
            Debug.LogWarning("saveable item, OnContentBarChanged,  failed to fetch placeable item");
            return;
        }

        if (GetPlaceableItem().Level == currentLevel) //we are back on the related level, restore this object
        {
            if (!alreadyRegisteredOnBarForLevel)
            {
                if (_contentBar != null)
                {
                    _contentBar.OnItemRestored(_loadedSaveData, loadedItemConfig, this.gameObject);
                    alreadyRegisteredOnBarForLevel = true;
                }
            }
        }
        else
        {
            //we dont need to do anything, since both should be removed already (we removed the item form the content bar if switched, so
            //that items are always correctly distinguished and one can fetch the back if switch back)
        }

    }



    /// <summary>
    /// Ensure alwasy using of propper enum type.
    /// </summary>
    /// <param name="type"></param>
    public void SetEnumType(SaveData.DataType type)
    {
        this.type = type;
    }


    /// <summary>
    /// Backup in case of SaveData save and compare issues.
    /// </summary>
    /// <returns></returns>
    public SaveData.DataType GetEnumType()
    {
        return type;
    }



    /// <summary>
    /// The component is looked up lazily and cached; a missing one is searched again on every call.
    /// </summary>
    private PLaceableItem GetPlaceableItem()
    {
        if (_placeableItem == null)
        {
            _placeableItem = this.GetComponent<PLaceableItem>();
        }

        return _placeableItem;
    }


    /// <summary>
    /// can be e.g. a picture item that has a sorting component instead of a placeable item
    /// </summary>
    /// <returns></returns>
    private SortingComponent GetSortingComponent()
    {
        if (sortingComponent == null)
        {
            sortingComponent = this.GetComponent<SortingComponent>();
        }

        return sortingComponent;
    }
}
