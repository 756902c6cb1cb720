/*
 * Inventory UI slot that cycles through crop seed types and shares its selection through a
 * serialized CropSeedContext. SeedType, SeedSprites and Prefabs are parallel lists indexed by the
 * same seed index. Each tap, or a call of the context's Next action, moves to the following seed
 * and updates the icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CropSeedUI : ItemUIChild, IDraggable
{
    [Serializable]
    public class CropSeedContext : IContext
    {
        public List<Seed.SeedType> SeedType = new List<Seed.SeedType>();
        public Seed.SeedType ActiveType;
        public List<Sprite> SeedSprites = new List<Sprite>();
        public List<GameObject> Prefabs = new List<GameObject>();
        public int ActiveSeed;
        public Action Next;
    }
   
    private int ActiveSeed;
    public CropSeedContext cropSeedContext;
    public override void Init(ItemUI.InitObj<int> initObj)
    {
        // SeedType must not be empty: with zero entries the index is 0 and SetActiveSeed throws.
        ActiveSeed = UnityEngine.Random.Range(0, cropSeedContext.SeedType.Count);
        cropSeedContext.Next += GoNext;
        
        SetActiveSeed(ActiveSeed);
    }

    private void SetActiveSeed(int activeSeed)
    {
        cropSeedContext.ActiveSeed = activeSeed;
        cropSeedContext.ActiveType = cropSeedContext.SeedType[activeSeed];
        GetComponent<Image>().sprite = cropSeedContext.SeedSprites[activeSeed];
    }

    public GameObject CreateDraggable(ItemConfig config)
    {
        // The drag icon is a copy of the config's icon prefab placed under this slot, showing the
        // current seed sprite.
        var draggable = Instantiate(config.PrefabIcon, transform);
        draggable.GetComponentInChildren<Image>().sprite = GetComponent<Image>().sprite;
        return draggable;
    }

    public override GameObject GetPrefab()
    {
        // Uses the local index, which SetActiveSeed keeps equal to the context's ActiveSeed.
        return cropSeedContext.Prefabs[ActiveSeed];
    }

    public override IContext Get()
    {
        return cropSeedContext;
    }

    public void NextSeed()
    {
        ActiveSeed = ActiveSeed + 1;

        // Wraps after the last seed: with three types, index 2 goes back to 0.
        if (ActiveSeed > cropSeedContext.SeedType.Count - 1)
        {
            ActiveSeed = 0;
        }

        SetActiveSeed(ActiveSeed);
    }

    void GoNext()
    {
        NextSeed();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Advances before the base handler, so the listeners it notifies see the new seed.
        NextSeed();
        base.OnPointerClick(eventData);

    }
}
