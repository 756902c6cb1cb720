/*
 * UI entry offering several variants of an item. Init picks a random variant, shows its sprite on
 * the Image and hooks the shared context's Next action; clicks or the context's NextVariant step
 * to the next variant, wrapping to 0. The context returned by Get carries the active index, and
 * GetPrefab uses the same index, so Prefabs must line up with Sprites.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MultiElementUi : ItemUIChild, IDraggable, IMultiElementNextAble {


    

    int ActiveVariantId;

    [Serializable]
    public class MultiElementContext : IContext, IMultiElementNextAble
    {
        public int ActiveVariantID;
        public List<Sprite> Sprites = new List<Sprite>();
        public List<GameObject> Prefabs = new List<GameObject>();

        public Action Next;

        public void NextVariant()
        {
            if(Next != null)
            {
                Next();
            }
        }

    }



    public MultiElementContext mutliElementContext;

    public override void Init(ItemUI.InitObj<int> initObj)
    {
        // The int Random.Range excludes the upper bound, so 3 sprites give 0, 1 or 2; an empty
        // Sprites list throws at the sprite lookup.
        ActiveVariantId = UnityEngine.Random.Range(0,mutliElementContext.Sprites.Count);
        mutliElementContext.Next += GoNext;
        SetActiveVariant(ActiveVariantId);
    }


    void SetActiveVariant(int activeVariantId)
    {
        mutliElementContext.ActiveVariantID = activeVariantId;
        GetComponent<Image>().sprite = mutliElementContext.Sprites[activeVariantId];
    }


    public GameObject CreateDraggable(ItemConfig config)
    {

        
        GameObject go = Instantiate(config.PrefabIcon, transform);
        go.GetComponentInChildren<Image>().sprite = GetComponent<Image>().sprite;
        return go;
    }

    public override GameObject GetPrefab()
    {
        return mutliElementContext.Prefabs[ActiveVariantId];
    }

    public override IContext Get()
    {
        return mutliElementContext;
    }

    public void NextVariant()
    {


        ActiveVariantId += 1;

        if(ActiveVariantId > mutliElementContext.Sprites.Count - 1)
        {
            ActiveVariantId = 0;
        }
        SetActiveVariant(ActiveVariantId);
    }

    void GoNext()
    {
        NextVariant();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        NextVariant();

        
        base.OnPointerClick(eventData);
    }


}
