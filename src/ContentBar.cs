/*
 * Slides a UI item bar between an expanded and a hidden position while moving the main camera in
 * step, and fills the bar's scroll content with one ItemUI per configured item. Start records the
 * two bar heights, builds a single 0-to-1 FloatTween and snaps the bar hidden. Expand and Hide
 * both restart that same tween, and SetPosition picks the direction from IsExpand, which only
 * flips in the tween's finish callback. CreateItems reuses inactive ItemUIs from itemDictionary
 * before instantiating new ones, and SaveManager's restore event looks items up in that same
 * dictionary by config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ContentBar : MonoBehaviour
{
    #region fields/ Attributes 
    public AudioClip AudioHide;
    public AudioClip AudioShow;
    public Animator ContentBarIcon;
    public RectTransform CameraMovementBorder;
    public RectTransform ItemSnapBackBorder;
    public RectTransform ContentItemBar;
    public float AnimationDuration;
    public ItemUI ItemPrefab;
    /// <summary>
    /// Set when a tween starts and cleared only in the tween's finish callback; a snap hide leaves
    /// it unchanged.
    /// </summary>
    private bool isAnimating;

    /// <summary>
    /// Every ItemUI instantiated by CreateItems, including ones that are currently deactivated;
    /// entries are only ever added here.
    /// </summary>
    public List<ItemUI> itemsInContentbar = new List<ItemUI>();

    private TweenRunner<FloatTween> tweenRunner = new TweenRunner<FloatTween>();
    /// <summary>
    /// One tween instance is reused for both directions; only the meaning of its 0..1 value
    /// changes.
    /// </summary>
    public FloatTween floatTween;
    /// <summary>
    /// Local y of the bar when hidden (min) and expanded (max), set once in Start.
    /// </summary>
    private float min;
    private float max;
    /// <summary>
    /// World-space camera y range for the current move, recomputed by each Expand and Hide before
    /// the tween starts.
    /// </summary>
    private float CameraMax;
    private float CameraMin;

    public Action OnContentBarChanged;
    /// <summary>
    /// When true, the next tween finish raises OnContentBarExpand and resets this flag; Toggle sets
    /// it, while plain Hide passes its current value through.
    /// </summary>
    private bool callback;
 
    #endregion

    #region Accessor/ Public Functions/ Initialize   
    /// <summary>
    /// Reflects the state before the running tween ends, because only the finish callback flips it;
    /// a snap hide sets it false directly.
    /// </summary>
    public bool IsExpand { get;private set; }
    public bool IsAnimating { get { return isAnimating; } private set { isAnimating = value; } }
    /// <summary>
    /// Blocks Expand and any Hide that is not forced.
    /// </summary>
    public bool LockBar;

    #endregion

    #region Events 
    /// <summary>
    /// Maps each instantiated ItemUI to the config it was built from; used to reuse hidden items
    /// and to find an item by its config.
    /// </summary>
    Dictionary<ItemUI, ItemConfig> itemDictionary = new Dictionary<ItemUI, ItemConfig>();

    public event Action<bool> OnContentBarExpand;

    #endregion

    #region Monheaviour Methods 

    /// <summary>
    /// Local height of the camera border, which is also how far the bar travels; it is 0 when the
    /// border is unset, which leaves min equal to max.
    /// </summary>
    private float GetHeight()
    {
        if (CameraMovementBorder == null)
        {
            Debug.LogWarning("Missing CameraMovementBorder");
            return 0;
        }
        return CameraMovementBorder.rect.height;
    }

    void Start()
    {
        IsExpand = true;

        // Removing the handler first prevents a second subscription of the same handler.
        Singleton<SaveManager>.Instance.OnItemRestored -= OnItemRestored;
        Singleton<SaveManager>.Instance.OnItemRestored += OnItemRestored;


        floatTween = new FloatTween { startFloat = 0, targetFloat = 1, duration = AnimationDuration };
        floatTween.AddOnChangedCallback(SetPosition);
     
        floatTween.AddOnFinishCallback(() =>
        {
            // Flipping here, after the move, is what lets SetPosition use IsExpand to tell a hide
            // from an expand while the tween runs.
            IsExpand = !IsExpand;
            if (callback)
            {
                if (OnContentBarExpand != null)
                    OnContentBarExpand(IsExpand);
                callback = false;
            }
            //prevents Clicking stuff while moving 
            IsAnimating = false;
        });

        tweenRunner.Init(this);
        // Example: local y 100 and border height 300 give max 100 and min -200.
        min = GetComponent<RectTransform>().localPosition.y - GetHeight();
        max = GetComponent<RectTransform>().localPosition.y;

        // IsExpand was set true above so this snap hide passes its guard, moves the bar to min and
        // leaves IsExpand false; if LockBar is already set, the hide is skipped.
        Hide(false);
    }

    void OnDestroy()
    {
        // Guards the unsubscribe for when no SaveManager instance exists at teardown.
        if (Singleton<SaveManager>.Instance != null)
            Singleton<SaveManager>.Instance.OnItemRestored -= OnItemRestored;
    }

    public void Toggle()
    {
        if (IsExpand)
            Hide(true);
        else
            Expand();
        // Setting callback makes the finish of the tween started above raise OnContentBarExpand;
        // if Expand or Hide returned early, the flag stays set for the next finish.
        callback = true;
    }

    private float calcLastDuration(float start, float ende)
    {
        float total = max - min;
        float distance = ende - start;
        return AnimationDuration / total * distance;
    }

    /// <summary>
    /// Gives the camera y to use with the bar: when expanded the border's world height is
    /// subtracted, e.g. pos.y 5 and height 2 give 3; otherwise pos.y is returned unchanged.
    /// </summary>
    public float GetPossibleCameraPosition(Vector3 pos)
    {
        if (IsExpand)
        {
            Rect r = CameraMovementBorder.GetComponent<RectTransform>().GetWorldRect();

            return pos.y - r.height;
        }
        return pos.y;
    }

    #endregion

    #region Methods 
    public void Expand()
    {
        if (LockBar)
            return;

        if (IsExpand)
        {
            return;
        }

        IsAnimating = true;
        ContentBarIcon.SetBool("open", true);
        
        //activate toturial level
        Level l = Singleton<GameManager>.Instance.LevelManger.ActiveLevel;
        if (l != null && l.GetComponent<TutorialManager>() != null)
        {
            l.GetComponent<TutorialManager>().UseTutorialElement(TutorialConfig.TutorialType.Assets, true);
        }

        Rect r = CameraMovementBorder.GetComponent<RectTransform>().GetWorldRect();
        // Without an active level the range is derived from the current camera position; with one
        // it runs from the level's y down by the border's world height.
        if (Singleton<GameManager>.Instance.LevelManger.ActiveLevel == null)
        {
            CameraMin = (Camera.main.transform.position - Vector3.down * Camera.main.ScreenToWorldPoint(new Vector3(0, min, 0)).y).y;
            CameraMax = Camera.main.transform.position.y - r.height;
        }
        else
        {
            CameraMin = Singleton<GameManager>.Instance.LevelManger.ActiveLevel.transform.position.y;
            CameraMax = Singleton<GameManager>.Instance.LevelManger.ActiveLevel.transform.position.y - r.height;
        }

        // SetPosition then lerps CameraMin to CameraMax, e.g. level y 0 and border height 2 move
        // the camera from 0 down to -2.
        tweenRunner.StartTween(floatTween);
        IsAnimating = true;
        Singleton<AudioEffectManager>.Instance.PlayAudioEffect(AudioShow, false, false);
    }

    public void Hide(bool anim = true)
    {
        // Passes the current callback field through, so a pending Toggle request is kept.
        Hide(anim, callback, false);
    }

    public void Hide(bool anim, bool callback, bool forceHide)
    {
        // forceHide bypasses LockBar; a bar that is already hidden is left alone either way.
        if (LockBar && !forceHide )
            return;

        if ( !IsExpand)
            return;
        this.callback = callback;
        ContentBarIcon.SetBool("open", false);

        Rect r = CameraMovementBorder.GetComponent<RectTransform>().GetWorldRect();
        if (Singleton<GameManager>.Instance.LevelManger.ActiveLevel == null)
        {
            CameraMin = (Camera.main.transform.position - Vector3.down * Camera.main.ScreenToWorldPoint(new Vector3(0, min, 0)).y).y;
            CameraMax = Camera.main.transform.position.y - r.height;
        }
        else
        {
            CameraMin = Singleton<GameManager>.Instance.LevelManger.ActiveLevel.transform.position.y;
            CameraMax = Singleton<GameManager>.Instance.LevelManger.ActiveLevel.transform.position.y - r.height;

        }

        // A snap hide sets IsExpand itself, moves neither the camera nor raises the event, and
        // leaves IsAnimating as it was.
        if (anim)
        {
            tweenRunner.StartTween(floatTween);
            IsAnimating = true;
            Singleton<AudioEffectManager>.Instance.PlayAudioEffect(AudioHide, false, false);
        }
        else
        {
            //need to set a new val to Localpos not just the Y attribute, worked with it and poped out of the group
            transform.localPosition = new Vector3(transform.localPosition.x, min, 0);
            IsExpand = false;
        }
    }

    /// <summary>
    /// posY is the tween's 0..1 value. While IsExpand still holds, the move is a hide: max to min
    /// for the bar and CameraMax to CameraMin for the camera; e.g. posY 0.5 with max 100 and min
    /// -200 gives y -50.
    /// </summary>
    private void SetPosition(float posY)
    {
        float y;
        float cameraY = Camera.main.transform.position.y;
        if (IsExpand)
        {
            y = Mathf.Lerp(max, min, posY);
            cameraY = Mathf.Lerp(CameraMax, CameraMin, posY);
        }
        else
        {
            y = Mathf.Lerp(min, max, posY);
            cameraY = Mathf.Lerp(CameraMin, CameraMax, posY);
        }
        //need to set a new val to Localpos not just the Y attribute, worked with it and poped out of the group
        transform.localPosition = new Vector3(transform.localPosition.x, y, 0);
        // Only the camera's y changes; its x and z are kept.
        Vector3 _camPos = Camera.main.transform.position;
        Camera.main.transform.position = new Vector3(_camPos.x, cameraY, _camPos.z);
    }

    public void CreateItemsByLevel(Level level)
    {
        CreateItems(level.Config.NavigationBar);
    }

    public void CreateItems(List<ItemConfig> Items)
    {
        // Every existing child is hidden first, so items missing from the new list stay hidden;
        // the reuse step below brings back the rest.
        for (int i = ContentItemBar.GetComponent<ScrollRect>().content.childCount - 1; i >= 0; i--)
        {
            ContentItemBar.GetComponent<ScrollRect>().content.GetChild(i).gameObject.SetActive(false);
        }

        // A null list leaves the bar empty and raises no change event; an empty list still raises
        // it.
        if (Items == null)
            return;

        List<ItemUI> list = new List<ItemUI>();
        if (Items.Count > 0 && Items != null)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                bool reactivated = false;
                ItemConfig _itemConfig = Items[i];
                if (_itemConfig != null)
                {
                    // An inactive ItemUI already built for this config (matched by reference) is
                    // reused; the break limits this to one per entry, so a config listed twice
                    // needs a second inactive item or gets a new instance.
                    foreach (KeyValuePair<ItemUI, ItemConfig> kvp in itemDictionary)
                    {
                        if (kvp.Value == _itemConfig && !kvp.Key.gameObject.activeInHierarchy)
                        {
                            kvp.Key.gameObject.SetActive(true);
                            list.Add(kvp.Key);
                            reactivated = true;
                            break;
                        }
                    }

                    if (!reactivated)
                    {
                        // New items are parented to the scroll content, receive their index i
                        // within Items, and get their event handlers once, since reused items keep
                        // theirs.
                        ItemUI newItem = Instantiate(ItemPrefab, ContentItemBar.GetComponent<ScrollRect>().content);
                        itemDictionary.Add(newItem, _itemConfig);
                        itemsInContentbar.Add(newItem);
                        list.Add(newItem);
                        newItem.Init(_itemConfig, i);
                        newItem.OnValidDraggedBegin += OnItemDraggedFromBar;
                        newItem.OnValidPlacedInScene += OnItemPlacedInScene;
                        newItem.OnRemovedFromScene += OnItemRemovedFromScene;
                    }
                }
            }
        }

        if (OnContentBarChanged != null)
            OnContentBarChanged();
    }

    private void OnItemDraggedFromBar()
    {
        Singleton<AudioEffectManager>.Instance.PlayAudioEffect(Singleton<AudioEffectManager>.Instance.DragSound, false, true);
    }

    private void OnItemPlacedInScene( bool playDefaultPlaceSound)
    {
        if (playDefaultPlaceSound)
        {
            Singleton<AudioEffectManager>.Instance.PlayAudioEffect(Singleton<AudioEffectManager>.Instance.DropEffect, false, true);
       
        }
    }

    private void OnItemRemovedFromScene()
    {
        Singleton<AudioEffectManager>.Instance.PlayAudioEffect(Singleton<AudioEffectManager>.Instance.AssetDisapper, false, true);
    }

    /// <summary>
    /// Returns the argument itself when it was created by this bar, otherwise null.
    /// </summary>
    public ItemUI GetItemSlot(ItemUI itemUi)
    {
        if (itemUi == null)
        {
           /* CAN ONLY result from restoring a level that was finished and locked again, 
            I tried a lot to prevent this issue, because in this case restoring can't register the items correctly, 
            because all active stuff is removed at the end of the level and a new level gets activated, so its ok to 
            ignore this keep scene small, dont want to spend to much time with this rare case edge cases. */
            Debug.LogWarning("GetItemSlot failedm given itemui config is null, <color=magenata>this could be editor only issue, when level is locked again but has saved items (lock overlay dissmis content bar and restored items can't register correctly). In that case just ignore this issue, it can't be forced on real build.</color>");
            return null;
        }

        if (itemDictionary.ContainsKey(itemUi))
            return itemUi;
        else
            return null;
    }

    public void OnItemRestored(SaveData data, ItemConfig itemConfig, GameObject createdObject)
    {
        if (itemConfig == null)
            return;

        // GetItemUi yields null when no item matches, and the restore is then ignored.
        ItemUI itemUi = GetItemUi(itemConfig);

        if (itemUi != null)
        {
            itemUi.OnItemRestored(createdObject);
        }
    }

    public ItemUI GetItemUi(ItemConfig itemConfig)
    {
        // With no match FirstOrDefault returns a default pair whose Key is null; when several
        // items share a config, the first in dictionary order wins.
        var entry = itemDictionary.Where(i => i.Value == itemConfig).FirstOrDefault();
        return entry.Key;
    }
    #endregion

}
