/*
 * Represents a UI slot that shows one of CakeSprites, picked by its init index, and passes that
 * sprite to the placed cake through MyContext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CakeUI : ItemUIChild
{
    [Serializable]
    public class CakeContext : IContext
    {
        public Sprite ActiveSprite;
        public Action NextSprite;
    }

    public CakeContext MyContext;

    public List<Sprite> CakeSprites = new List<Sprite>();
    

    public override IContext Get()
    {
        return MyContext;
    }

    public override void Init(ItemUI.InitObj<int> initObj)
    {
        
        // The init index must lie inside CakeSprites.
        GetComponent<Image>().sprite = CakeSprites[initObj.Init];
        MyContext.ActiveSprite = CakeSprites[initObj.Init];

    }
}
