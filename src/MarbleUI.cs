/*
 * A UI slot child showing a marble. Init picks a color from MarbleColors by the init value modulo
 * the list length, applies it and a random sprite, and stores GetRandomSprite in
 * MyContext.NextSprite. MyContext holds the current color, sprite and index for Get callers and
 * for CreateDraggable, which instantiates the icon prefab under this transform with this object's
 * Image sprite and the context color. While the item is in stock, each AnimationFinish schedules
 * an idle animation 2 to 4 s later; clicking draws a new sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class MarbleUI : ItemUIChild ,IPointerClickHandler, IDraggable
{
    public Image Target;
    public List<Sprite> MarbleSprites = new List<Sprite>();
    public List<Color> MarbleColors = new List<Color>();
    public MarbleContext MyContext;
    /// <summary>
    /// Gates the rescheduling in AnimationFinish; OnCreate and the out-of-stock callback set it.
    /// </summary>
    bool playAnimation;
    int colorINdex;

    

    void Awake()
    {
     
    }

    private void OnEnable()
    {
        AnimationFinish();
    }

    public void AnimationFinish()
    {
        // Each call adds one pending delayed call.
        if (playAnimation)
            Invoke("PlayRandomAnimation", UnityEngine.Random.Range(2f, 4f));
    }

    void PlayRandomAnimation()
    {
        Animator anim = GetComponent<Animator>();
        // A 50/50 choice of 1 or 0 is written to "Random" before "PlayRandom" fires.
        var rnd = UnityEngine.Random.value < 0.5 ? 1 : 0;
        Debug.Log("RandomNUmber: " + rnd);
        anim.SetInteger("Random",rnd);
        anim.SetTrigger("PlayRandom");
       
    }

    void SubstractItemNumber() {
       
    }
    public void GetRandomSprite()
    {
        int rand = -1;
        // Redraws until the sprite differs from the one shown; with A, B, C and A showing, draws
        // of 0 repeat until 1 or 2 comes up.
        do
        {
            rand = UnityEngine.Random.Range(0, MarbleSprites.Count);
        } while (MarbleSprites[rand] == Target.sprite);
        SetSprite(rand);
    }

    void SetSprite(int id) {
        MyContext.ActiveIndex = id;
        MyContext.ActiveSprite = MarbleSprites[id];
        Target.sprite = MyContext.ActiveSprite;

    }

    public GameObject CreateDraggable(ItemConfig config)
    {
        var newElement = Instantiate(config.PrefabIcon, transform);
        // The sprite comes from this object's own Image, not from Target.
        newElement.GetComponentInChildren<Image>().sprite= GetComponent<Image>().sprite;
        newElement.GetComponentInChildren<Image>().color = MyContext.ActiveColor;
        return newElement;
    }

    public override IContext Get()
    {
        return MyContext;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        GetRandomSprite();
    }

    public override void Init(ItemUI.InitObj<int> initObj)
    {
        //setup item 
        MyContext.NextSprite = GetRandomSprite;
        //select color
        colorINdex = (initObj.Init) % MarbleColors.Count;
        // Init 7 with three colors gives index 7 % 3 = 1.
        MyContext.ActiveColor = MarbleColors[colorINdex];
        Target.color = MyContext.ActiveColor;
        GetRandomSprite();
      
    }

    public override void OnCreate(ItemUI myUIItem)
    {
        base.OnCreate(myUIItem);

        // Back in stock (false) resumes idle scheduling; out of stock (true) stops it and fires
        // "Reset".
        myItem.OnOutOfStock = new Action<bool>((x) => { if (!x) { playAnimation = true; AnimationFinish(); }
            else { playAnimation = false; GetComponent<Animator>().SetTrigger("Reset"); }
        });
        playAnimation = true;
        AnimationFinish();
    }



    [System.Serializable]
    public class MarbleContext : IContext
    {
        public Color ActiveColor;
        public Sprite ActiveSprite;
        public Action NextSprite;
        public int ActiveIndex;
    }
}
