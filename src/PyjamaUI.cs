/*
 * UI entry holding the pyjama list. Init picks and shows a random pyjama, clicks step to the next
 * with wrap-around, and Get hands out the context with UsePyjama bound to that same step, so a
 * worn pyjama advances the entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PyjamaUI : ItemUIChild,IPointerClickHandler,IDraggable{



    [Serializable]    
    public class PyjamaContext : IContext
    {
        /// <summary>
        /// Pyjamas, Clips and CharacterClothName are all read by the same ActivePyjama index.
        /// </summary>
        public List<Sprite> Pyjamas;
        public List<AudioClip> Clips;
        public List<string> CharacterClothName = new List<string>();

        public int ActivePyjama;
        public Action UsePyjama;
    }

    public PyjamaContext Pyjamas;


    public GameObject CreateDraggable(ItemConfig config)
    {
        GameObject go = Instantiate(config.PrefabIcon, transform);
        go.GetComponentInChildren<Image>().sprite = GetComponent<Image>().sprite;
        return go;
    }

    public override IContext Get()
    {        
        // Assigned rather than added, so repeated Get calls keep a single handler.
        Pyjamas.UsePyjama = Next;
        return Pyjamas;
    }

    public override void Init(ItemUI.InitObj<int> initObj)
    {        
        Pyjamas.ActivePyjama = UnityEngine.Random.Range(0, Pyjamas.Pyjamas.Count);
        SetSprite(Pyjamas.ActivePyjama);
    }

    void SetSprite(int index)
    {
        GetComponent<Image>().sprite = Pyjamas.Pyjamas[index];
    }

    void Next()
    {
        Pyjamas.ActivePyjama += 1;
        if (Pyjamas.ActivePyjama >= Pyjamas.Pyjamas.Count)
        {
            Pyjamas.ActivePyjama = 0;
        }
        SetSprite(Pyjamas.ActivePyjama);
    }

   

    public override void OnPointerClick(PointerEventData eventData)
    {
        Next();        
    }
}
