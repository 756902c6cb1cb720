/*
 * Content-bar slot for one ItemConfig that counts its items out in the scene and greys itself when
 * no more may be placed. OnBeginDrag builds an icon (a generic Image for a plain sprite, otherwise
 * the prefab icon or a copy from an IDraggable child) and counts it through OnNewItem. OnDrag
 * moves the icon until the pointer passes above the content bar's camera border. It then spawns
 * the scene prefab, hands it this slot and its context, and passes the pointer to it. OnEndDrag
 * reverts the count when the drag ended inside the bar. RemoveItem, SnapBack and OnItemRestored
 * adjust the count; the _LerpValue shader parameter switches grey and colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class ItemUI : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Items counted out of this slot, including one whose drag is still inside the bar.
    /// </summary>
    public int NumberOfItems;
    public ItemConfig ItemConfig;
    /// <summary>
    /// False while the slot is greyed; OnBeginDrag ignores drags then.
    /// </summary>
    private bool canUseItem = true;
    /// <summary>
    /// The icon following the pointer; it is destroyed once the drag spawns the scene item or ends.
    /// </summary>
    private GameObject draggableIcon;
    public Action OnValidDraggedBegin;
    public Action<bool> OnValidPlacedInScene;
    public Action OnRemovedFromScene;
    private InGameUI inGameUI;
    public Action<bool> OnOutOfStock;

    /// <summary>
    /// The object spawned by the current drag, kept for the DRAG_END tutorial check.
    /// </summary>
    private GameObject lastCreatedObj;
    /// <summary>
    /// Maps each original child material to its grey copy.
    /// </summary>
    private Dictionary<Material, Material> greyCopies = new Dictionary<Material, Material>();
    public InGameUI InGameUI
    {
        // Looked up from UIManager on first use and cached.
        get
        {
            if (inGameUI == null) inGameUI = UIManager.Instance.InGameUI;
            return inGameUI;
        }
    }

    //handle drag to scene 
    public void OnBeginDrag(PointerEventData eventData)
    {
        //instaniate draggable icon
        if (canUseItem)
        {
            UseAsset();
            //LOAD supcomponent
            if (ItemConfig.ItemSprite == null)
            {
                //IF there is no sprite and no ui image -> check if we have any other UI variants for draggable component -> then load the prefab for the selected variant
                IDraggable draggable = GetComponentInChildren<IDraggable>();
                ItemUIChild iuc = GetComponentInChildren<ItemUIChild>();
                if (iuc != null)
                {
                    GameObject variant = iuc.GetPrefab();
                    if (variant != null)
                    {
                        // This overwrites the config's Prefab, so the object spawned in OnDrag is
                        // the selected variant.
                        ItemConfig.Prefab = variant;
                    }
                }
                if (draggable != null)
                {
                    this.draggableIcon = draggable.CreateDraggable(ItemConfig);
                }
                else
                {
                    this.draggableIcon = Instantiate(this.ItemConfig.PrefabIcon, transform);
                }
            }
            else
            {
                //if there is a Uisprite ->create generic draggable object
                this.draggableIcon = new GameObject("draggable", typeof(Image));
                this.draggableIcon.GetComponent<RectTransform>().SetParent(this.InGameUI.gameObject.transform.parent);
                this.draggableIcon.GetComponent<RectTransform>().SetAsLastSibling();
                this.draggableIcon.GetComponent<RectTransform>().localScale = new Vector3(ItemConfig.BaseScale, ItemConfig.BaseScale);
                this.draggableIcon.GetComponent<Image>().sprite = ItemConfig.ItemSprite;
                this.draggableIcon.GetComponent<Image>().preserveAspect = true;

                this.draggableIcon.GetComponent<RectTransform>().sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
                this.draggableIcon.GetComponent<RectTransform>().position = this.transform.position;

            }
           

            // The drag counts as a placed item from its start; OnEndDrag gives it back if nothing
            // was spawned.
            OnNewItem();
        }
    }

    /// <summary>
    /// track count
    /// </summary>
    private void OnNewItem(bool isRestore = false)
    {
        NumberOfItems++;
        bool outOfStock = false;
        // A MaxPlaceable of 0 sets no limit here; e.g. with MaxPlaceable 3 the third count marks
        // the slot out of stock.
        if (NumberOfItems >= ItemConfig.MaxPlaceable && ItemConfig.MaxPlaceable > 0)
        {
            outOfStock = true;
        }

        // && binds tighter than ||: the slot greys on the first use of a single-placement item, or
        // whenever stock runs out.
        if (!ItemConfig.MultiPlaceable && canUseItem || outOfStock)
        {
            if (OnOutOfStock != null) OnOutOfStock(true);
            // _LerpValue 0 shows the slot grey; children get a copy of their material (one per
            // material, reused by each drag icon) so greying them leaves other users of the shared
            // material untouched.
            this.GetComponent<Image>().material.SetFloat("_LerpValue", 0);
            foreach (Image img in this.GetComponentsInChildren<Image>())
            {
                // Images already on a grey copy are skipped; others get the copy of their
                // material, created once and then reused.
                if (!greyCopies.ContainsValue(img.material))
                {
                    if (!greyCopies.ContainsKey(img.material)) greyCopies[img.material] = Instantiate(img.material);
                    img.material = greyCopies[img.material];
                }
                img.material.SetFloat("_LerpValue", 0);
            }
            canUseItem = false;
        }
    }

    public void SnapBack()
    {
        RemoveItem();
        TriggerRemoveFromSceneEvent();
    }

    public void RemoveItem()
    {
        // OnOutOfStock(false) is raised before decrementing, while the count is still at the
        // limit.
        if (NumberOfItems >= ItemConfig.MaxPlaceable && OnOutOfStock != null) OnOutOfStock(false);
        NumberOfItems--;
        // The slot returns to colour and use when the count drops below the limit or there is no
        // limit, e.g. 3 of 3 becomes 2.
        if (NumberOfItems < ItemConfig.MaxPlaceable || ItemConfig.MaxPlaceable == 0)
        {
            foreach (Image img in this.GetComponentsInChildren<Image>())
            {
                img.material.SetFloat("_LerpValue", 1);
            }
            canUseItem = true;
        }
    }

    private void TriggerRemoveFromSceneEvent()
    {
        if (OnRemovedFromScene != null) OnRemovedFromScene();
    }

    public virtual void OnItemRemoved()
    {
        TriggerRemoveFromSceneEvent();
    }

    //handle drag to scene 
    public void OnDrag(PointerEventData eventData)
    {
        if (draggableIcon == null) return;
        // The in-game canvas renders with the camera, so UI positions are world points too.
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        this.draggableIcon.GetComponent<RectTransform>().position = new Vector3(pos.x, pos.y, this.draggableIcon.GetComponent<RectTransform>().position.z);
        // Spawning waits until the pointer crosses the top of the camera border (it covers the
        // bar); below it the drag only moves the icon.
        if (this.draggableIcon.GetComponent<RectTransform>().position.y > Singleton<UIManager>.Instance.InGameUI.ContentBar.CameraMovementBorder.GetWorldRect().yMax)
        {
            if (ItemConfig.Prefab != null)
            {
                // The new item is parented to the active level, and its SortingComponent joins the
                // level's component list.
                var parent = GameManager.Instance.LevelManger.ActiveLevel.gameObject.transform;
                var item = Instantiate(ItemConfig.Prefab, parent);
                if (item.GetComponent<PLaceableItem>() != null)
                {
                    item.GetComponent<PLaceableItem>().ItemConfig = ItemConfig;
                    item.GetComponent<PLaceableItem>().baseParent = parent;
                    if (item.GetComponent<SortingComponent>() != null)
                    {
                        GameManager.Instance.LevelManger.ActiveLevel.AllComponents.Add(
                            item.GetComponent<SortingComponent>());
                    }
                }
                if (item.GetComponent<IOnRestore>() != null)
                {
                    item.GetComponent<IOnRestore>().OnRestore(false, ItemConfig);
                }
                PlaceableElement newPlaceable = item.GetComponent<PlaceableElement>();
                var context = GetComponentInChildren<IItemContext>();
                if (context != null)
                {
                    newPlaceable.AddItemContext(context);
                }
                // Lets the drag icon customise the item before CreateItem hands it this slot.
                OnItemForSceneCreated(draggableIcon, item);

                if (item.GetComponent<PLaceableItem>() != null)
                {
                    item.GetComponent<PLaceableItem>().CreateItem(this);
                }
                // Placed at the pointer's x and y.
                item.transform.position = new Vector3(pos.x, pos.y, 0).XY();
                item.transform.SetParent(parent);
                // Sends a pointer-down to the new item, so the ongoing drag carries on with the
                // scene object.
                InputHandler.Instance.RaisePointerDown(item.GetComponent<IInputHandle>(), pos);
                lastCreatedObj = item;
                CheckForCompleteTutorial(global::ItemConfig.CompletTutorial.CompleteOnEvent.DRAG_START, item);
            }
            // Once destroyed, the icon counts as null from the next frame on, so later OnDrag
            // calls spawn nothing and OnEndDrag does not snap back.
            Destroy(draggableIcon.gameObject);
            EventSystem.current.SetSelectedGameObject(null);
        }

    }


    //check generic event to trigger tutorial complete
    public void CheckForCompleteTutorial(ItemConfig.CompletTutorial.CompleteOnEvent eventType, GameObject createdObj)
    {
        //if we have tutorial type set and the trigger event is the same as the requested event then set the item used
        if (ItemConfig.completesTutorial != null && ItemConfig.completesTutorial.tutorialType != TutorialConfig.TutorialType.Nothing && eventType == ItemConfig.completesTutorial.triggerEvent)
        {
            SetTutorialUsed(createdObj);
        }

    }
    private void SetTutorialUsed(GameObject createdObj)
    {
        // The TutorialElement is added to the created object and marked as used at once.
        var te = createdObj.AddComponent<TutorialElement>();
        te.Type = ItemConfig.completesTutorial.tutorialType;
        te.ElementIsUsed();
    }



    public virtual void OnItemForSceneCreated(GameObject draggableUiIcon, GameObject createdItem)
    {
        // ask draggable ui icon if we have to processsomething for the created item in scene
        if (draggableUiIcon == null) return;
        // The listener is looked up on the drag icon, not on this slot.
        IItemCreatedListener itemCreatedListener = draggableUiIcon.GetComponent<IItemCreatedListener>();
        if (itemCreatedListener != null)
        {
            itemCreatedListener.OnItemInSceneCreated(createdItem);
        }

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Only the object this drag made is marked; a drag that never left the bar made none.
        if (lastCreatedObj != null) CheckForCompleteTutorial(global::ItemConfig.CompletTutorial.CompleteOnEvent.DRAG_END, lastCreatedObj);
        lastCreatedObj = null;
        if (draggableIcon != null)
        {
            Destroy(draggableIcon.gameObject);
            // Let go before it left the bar: nothing was created, the count of the drag goes back.
            SnapBack();
        }
    }

    public void PlacedInScene(bool playSound)
    {
        if (OnValidPlacedInScene != null) OnValidPlacedInScene(playSound);
    }

    internal void Init(ItemConfig item, int pos = -1)
    {
        this.ItemConfig = item;
        GetComponent<RectTransform>().localScale = new Vector3(item.BaseScale, item.BaseScale);
        // Each slot gets its own grayscale material, so greying one slot leaves the others
        // coloured; _LerpValue 1 starts it in colour.
        this.GetComponent<Image>().material = new Material(Shader.Find("Shader Forge/GrayscaleSprite"));
        this.GetComponent<Image>().material.SetFloat("_LerpValue", 1);
        this.Create(pos);
    }

    private void Create(int pos)
    {
        this.GetComponent<Image>().preserveAspect = true;
        if (ItemConfig != null)
            gameObject.name = ItemConfig.name;
        if (this.ItemConfig.ItemSprite != null)
        {
            this.LoadSprite();
        }
        else
        {
            if (ItemConfig == null || this.ItemConfig.PrefabIcon == null)
            {
                Debug.LogWarning("ItemConfig or ItemConfig.PrefabIcon is null , can't create icon");
            }
            else
            {
                // Slots without a sprite draw through an instantiated PrefabIcon child, which
                // receives the slot position and this ItemUI; the slot's own Image is then hidden.
                var ui = Instantiate(this.ItemConfig.PrefabIcon, transform);
                if (ui != null)
                {

                    if (ui.GetComponent<IItemContext>() != null)
                    {
                        ui.GetComponent<IItemContext>().Init(new InitObj<int>(pos));
                        ui.GetComponent<IItemContext>().OnCreate(this);
                    }
                }
                else
                {
                    Debug.LogWarning("itemconf could not be found " + gameObject.name);
                }
            }
            this.GetComponent<Image>().enabled = false;
        }

        // MaxOffsetY takes the top edge of the bar's scroll content rect.
        this.MaxOffsetY = this.InGameUI.ContentBar.ContentItemBar.GetComponent<ScrollRect>().content.GetComponent<RectTransform>().rect.yMax;
    }

    private void LoadSprite()
    {
        if (this.GetComponent<Image>() != null && this.ItemConfig != null && this.ItemConfig.ItemSprite != null)
        {
            this.GetComponent<Image>().sprite = this.ItemConfig.ItemSprite;
        }
    }

    public void UseAsset()
    {
        if (OnValidDraggedBegin != null) OnValidDraggedBegin();
    }

    public float MaxOffsetY;

    /// <summary>
    /// Wrapper that carries one init value to a child's Init, here the slot position.
    /// </summary>
    public class InitObj<T>
    {
        public T Init;

        public InitObj(T initObj)
        {
            this.Init = initObj;
        }
    }

    public void OnItemRestored(GameObject createdObject)
    {
        // Reattaches a restored scene object to this slot and counts it, which can grey the slot
        // as a new drag does.
        PLaceableItem placable = createdObject.GetComponent<PLaceableItem>();
        if (placable != null)
        {
            placable.MyUIItem = this;
        }
        var context = GetComponentInChildren<IItemContext>();
        if (context != null && placable != null)
        {
            placable.AddItemContext(context);
        }
        OnNewItem(true);
    }
}
