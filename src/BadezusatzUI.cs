/*
 * Content-bar slot offering several VariantSetup entries, each with a water colour, bar sprite,
 * particle prefabs and a sound, and showing the selected entry's sprite in image. Init picks a
 * random variant for the slot and wires VariantState.Next to NextVariant; clicks cycle through the
 * list. When dragged, the icon copy receives the same VariantState object, so slot and copy share
 * one selection. Once the drag spawns a scene item, the copy writes the selected index and sprite
 * into its ItemConsumable and passes the chosen VariantSetup to the scene's Badewanne.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class BadezusatzUI : ItemUIChild, IPointerClickHandler, IDraggable, IMultiElementNextAble, IItemCreatedListener
{
    [System.Serializable]
    public class VariantState : IContext,IMultiElementNextAble
    {
        public int selectedVariant;
        public List<VariantSetup> variants = new List<VariantSetup>();
        public Action Next;

        public void NextVariant()
        {
            // Next stays null until Init subscribes, so calls before then do nothing.
            if (Next != null) Next();
        }
    }

    [System.Serializable]
    public class VariantSetup
    {
        [Tooltip("color the water shall have when effect is applied")]
        public Color color;
        [Tooltip("image for the item in the content bar")]
        public Sprite sprite;
        [Tooltip("optional particle prefab like bubbles etc. to appear")]
        public GameObject particlePrefab;

        [Tooltip("huge bubble effect for bathtube")]

        public GameObject epicParticlePrefab;

        [Tooltip("sound to play when effect starts")]

        public AudioClip epicParticleAudio;
    }

    [Tooltip("link the image that displays sprite of selected variant")]
    public Image image;
    public VariantState variantsConfig;

    /// <summary>
    /// Set only by PrepareForDrag; tells Init that this instance is a drag copy.
    /// </summary>
    private bool preparedForDrag = false;
    private VariantState variantsConfigForDrag;

    public override IContext Get()
    {
        return variantsConfig;
    }

    public override void Init(ItemUI.InitObj<int> initObj)
    {
        base.Init(initObj);
        variantsConfig.Next += NextVariant;
        // A random start variant; an empty list makes Range return 0 and SetActveVariant then
        // fail. A drag copy shares its slot's state, so it draws none.
        if (!preparedForDrag) variantsConfig.selectedVariant = UnityEngine.Random.Range(0, variantsConfig.variants.Count);

        if (preparedForDrag)
        {
            Debug.Log("Awake -> use  preparedForDrag variant: " + variantsConfigForDrag.selectedVariant);
            variantsConfig = variantsConfigForDrag;
        }

        SetActveVariant(variantsConfig.selectedVariant);
    }

    public void NextVariant()
    {
        Debug.Log("NextVariant");
        // Wraps at the end, e.g. with three variants index 2 becomes 3 and then 0.
        variantsConfig.selectedVariant++;
        if (variantsConfig.selectedVariant >= variantsConfig.variants.Count)
        {
            variantsConfig.selectedVariant = 0;
        }
        SetActveVariant(variantsConfig.selectedVariant);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("OnPointerClick " + gameObject.name);
        NextVariant();
    }

    public void SetActveVariant(int index)
    {
        Debug.Log("SetActveVariant index: " + index);
        variantsConfig.selectedVariant = index;
        // index must lie inside variants; the sprite of that entry replaces the image.
        image.sprite = variantsConfig.variants[index].sprite;
    }

    public override void OnCreate(ItemUI myUIItem)
    {
        base.OnCreate(myUIItem);
    }

    public void PrepareForDrag(VariantState setup)
    {
        Debug.Log("PrepareForDrag selected variant: " + setup.selectedVariant);
        // The copy keeps a reference to the slot's own VariantState, not a copy, so a later change
        // of variant is seen by both.
        this.preparedForDrag = true;
        this.variantsConfigForDrag = setup;
        this.variantsConfig = variantsConfigForDrag;
        SetActveVariant(setup.selectedVariant);
    }

    public GameObject CreateDraggable(ItemConfig config)
    {
        Debug.Log(gameObject.name + "CreateDraggable on " + gameObject.name);

        GameObject draggable = Instantiate(config.PrefabIcon, transform);

        BadezusatzUI dragCopy = draggable.GetComponent<BadezusatzUI>();
        // Hands the current state to the drag copy, whose Init never runs.
        dragCopy.PrepareForDrag(variantsConfig);
        return draggable;
    }

    public void OnItemInSceneCreated(GameObject createdItemObj)
    {
        Debug.Log(gameObject.name + "OnItemInSceneCreated -> prepare item in scene! variantsConfig.selectedVariant: " + variantsConfig.selectedVariant);
        // Called on the drag icon once the scene item exists; only consumable items are
        // customised.
        ItemConsumable ic = createdItemObj.GetComponent<ItemConsumable>();
        if (ic != null)
        {
            Debug.Log(gameObject.name + "customize created item for scene... variantsConfig.selectedVariant: " + variantsConfig.selectedVariant);
            // customIntA carries the variant index into the scene item, while the Badewanne
            // receives the full setup (colour, particles, audio) for it.
            ic.customIntA = variantsConfig.selectedVariant;
            ic.SetSprite(variantsConfig.variants[variantsConfig.selectedVariant].sprite);
            // Searches the whole scene; the first Badewanne found receives the item.
            Badewanne badewanne = Object.FindObjectOfType<Badewanne>();
            Debug.Log(gameObject.name + "contact badewanne: " + badewanne.gameObject.name);
            badewanne.OnBadezusatzPrepared(ic,variantsConfig.variants[variantsConfig.selectedVariant]);
        }
        else
        {
            Debug.LogWarning("failed to prepare draggable for " + gameObject.name + " , please provide a consumable item prefab");
        }
    }
}
