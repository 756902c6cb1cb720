using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;



/// <summary>
/// Plain public fields and the lists below make up the serialized form; the list slot order is set
/// by each SaveableItem subclass.
/// </summary>
[System.Serializable]
public class SaveData
{
    /**
     * Name of the level object the item belongs to
     **/
    public string levelId;

    /**
     * Sreialize this, so we can also restore  this , IF the item was a object given in any level of the scene. Thsi means
     * it was not created by the user dragging it in, Items added by this way will be handled by the user added element managment. 
     * Presets are items like plants, that are already in the HouseLevel.
     **/
    public bool isPresetInScene;

    /**
     * Used to detect remove of saveable items like plants.
     * */
    public bool isObjectRemoved;

    /**
     * Position of the save game object that was saved during level idle. 
     * **/
    public float _positionX, _positionY, _positionZ;

    public int enumId;

    /// <summary>
    /// Not serialized, so data read back from disk always reports IsApplyDone() as false.
    /// </summary>
    [System.NonSerialized]
    private bool applyDone;

    public List<bool> internBools = new List<bool>();
    public List<bool> customBools = new List<bool>();
    public List<int> customIntegers = new List<int>();
    public List<float> customFloats = new List<float>();
    public List<string> customStrings = new List<string>();

    /// <summary>
    /// Every list is created here again so that no list is ever null on a fresh object.
    /// </summary>
    public SaveData()
    {
        customBools = new List<bool>();
        customIntegers = new List<int>();
        customFloats = new List<float>();
        customStrings = new List<string>();
        internBools = new List<bool>();
    }

    public bool IsApplyDone()
    {
        return applyDone;
    }

    public virtual void Apply(SaveData.DataType type, Vector3 position)
    {
        ApplyEnumType(type);
        ApplyPosition(position);
        applyDone = true;
    }

    protected void ApplyEnumType(SaveData.DataType type)
    {
        enumId = (int)type;
    }

    public SaveData.DataType GetEnumType()
    {
        SaveData.DataType dataType = SaveData.DataType.NONE_FAILURE;
        try
        {
            // This cast never throws; an unknown enumId comes back as an unnamed value, not as
            // NONE_FAILURE.
            dataType = (SaveData.DataType)enumId;
        }
        catch (Exception e)
        {
            dataType = SaveData.DataType.NONE_FAILURE;
            Debug.LogWarning(SaveManager.TAG + "GetEnumType failed for enumId: " + enumId + " e: " + e);
        }
        return dataType;
    }

    protected void ApplyPosition(Vector3 position)
    {
        _positionX = position.x;
        _positionY = position.y;
        _positionZ = position.z;
    }

    public Vector3 GetPosition()
    {
        return new Vector3(_positionX, _positionY, _positionZ);
    }

    /// <summary>
    /// The int value of each entry is what gets stored in enumId, so new entries go only at the end
    /// and none may be reordered.
    /// </summary>
    public enum DataType
    {
        NONE_FAILURE,

        Rasenmaeher,      //  changed parenting on save/restore/load , and restore by hardcoded starter
        Food,       //this is the 'animal food' type of food instead // changed parenting on save/restore/load
        FoodCitty,
        Giesskanne,      //uses pipeline without code except SaveableItem attached   // changed parenting on save/restore/load
        Stamp,             //spawner uses pipeline without code except SaveableItem attached, renamed saveable item // changed parenting on save/restore/load
        Seed,      //uses pipeline without code except SaveableItem attached
        Plant,
        GiesskanneCitty,
        SeedCrop_Nutzpflanze,  // handled in pipeline and scripts as typo to Seed
        Erntekorb,
        SandHill,   // changed parenting on save/restore/load
        Schaufel,  
        GiesskanneDoody,
        FoodDoody,
    }
}
