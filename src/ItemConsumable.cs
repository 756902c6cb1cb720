/*
 * A placeable item that, after it falls into the scene, can snap to a matching anchor, fires its
 * animator's placed trigger, plays a random fall-down clip and notifies OnFinishFallDown. It then
 * starts an optional kill timer and a periodic pivot refresh, and subscribes to the level's
 * CleanUp event. While dragged it sets the animator's drag bool and draws on the foreground
 * sorting layer until placed; a drop outside the placable rect can disable input and advance a
 * multi-variant UI. On level cleanup each configured option can fire an animator trigger, stop
 * audio by id or destroy the item, and OnDestroy releases the UI item and unsubscribes.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ItemConsumable : PLaceableItem
{
    [Header("_Consumable Item Setup_")]
    [Tooltip("the animator to use")]
    [SerializeField]
    Animator animator;



    [Header("Extended Setup")]
    [Tooltip("for animated objects that move and pivot must be calculated to prevent sorting order issues")]
    [SerializeField]
    bool updatePivot;


    [Header("UI backslash")]
    [Tooltip("f.ex. crabs - after one is placed, content bar ui shall switch to next crab variant automatically")]
    [SerializeField]
    bool switchUiVariantWhenUsed = false;
    /// <summary>
    /// Filled by AddItemContext only when switchUiVariantWhenUsed is set; OnPointerUp uses it on
    /// drop to move the UI to its next variant.
    /// </summary>
    IMultiElementNextAble multiUi;


    [Tooltip("animator will be triggered when placed in scene")]
    [SerializeField]
    string TRIGGER_PLACED_IN_SCENE = "Placed";

    /// <summary>
    /// Despite the name this is set as an animator bool via SetBool in CreateItem, not as a
    /// trigger.
    /// </summary>
    [Tooltip("animator will be triggered when dragging other screen, before drop")]
    [SerializeField]
    string TRIGGER_DRAG = "drag";

    [Header("Fix placement")]
    [Tooltip("if enabled, after drop, item will not be placed at drop point , but on desired anchor")]
    [SerializeField]
    bool useFixedPlace = false;
    [Tooltip("provide custom or leave null to  try auto detect sprite renderer component on game object")]
    [SerializeField]
    SpriteRenderer spriteRendererItem;
    /// <summary>
    /// When set, Awake disables the animator and FinishFallDown enables it again just before the
    /// placed trigger is set.
    /// </summary>
    [SerializeField]
    bool disableAnimatorUntilDropped;
    [Tooltip("Optional provide sound to play when item has fallen down into scene, if multiple sounds are provided , random sound will be choosed")]
    [SerializeField]
    public AudioClip[] playClipAfterFallDown;


    [SerializeField]
    bool disableInputAfterPlaced = true;

    [Tooltip("Remove gameobject x seconds after it is placed in scene. Else animation must trigger DestroyAll-method.")]
    [SerializeField]
    bool killAfterTime = true;
    [Tooltip("define when object shall be removed after it was placed, in seconds")]
    [SerializeField]
    float killDelay = 5.0f;
    /// <summary>
    /// Seconds between PivotPoint.SetDirty calls; with 0.35 the pivot is refreshed about three
    /// times per second.
    /// </summary>
    [SerializeField]
    float pivotUpdateFrequency = 0.35f;
    [SerializeField]
    bool useForegroundLayerUntilPlaced = true;
    /// <summary>
    /// Used with anchorId when useFixedPlace is on; an anchor must match both values to be chosen.
    /// </summary>
    [SerializeField]
    string anchorGroup = "Badezimmer";

    [SerializeField]
    int anchorId = 1;
    [SerializeField]
    bool useAnchorAsParent = true;

    [Tooltip("Allow trigger cancel command in animator, etc. to stop f.ex. sounds and stuff on scene changes.")]
    [SerializeField]
    LevelClearOption[] onLevelClearOptions;

    /// <summary>
    /// Applied entry by entry in OnLevelCleanup; an empty triggerName skips the trigger and a null
    /// animatorForTrigger falls back to this item's animator.
    /// </summary>
    [System.Serializable]
    public class LevelClearOption
    {
        public bool destroyItem;
        public Animator animatorForTrigger;
        public string musicIdToStop;

        public string triggerName = "cancel";
    }

    [Header("Custom")]
    [Tooltip("allow providing some extra information, f.ex. used for 'Badezusatz', passing selected variant index to bathtube")]
    public int customIntA = -1;





    /// <summary>
    /// Cached by GetLevel; stays null until a FindLevel component returns a level.
    /// </summary>
    Level levelForItem;
    /// <summary>
    /// Invoked after base.FinishFallDown, and only if something has subscribed.
    /// </summary>
    public System.Action OnFinishFallDown;

    PlayAudio playFallDownAudioScript;





    /// <summary>
    /// Creating the audio child here means it already exists by the time FinishFallDown plays the
    /// fall-down clip.
    /// </summary>
    void Awake()
    {
        if (disableAnimatorUntilDropped && animator != null)
        {
            animator.enabled = false;
        }

        GetPlayFallDownAudioScript();

    }




    protected override void FinishFallDown()
    {
        if (useFixedPlace)
        {
            // With several anchors sharing the same group and id, FirstOrDefault takes whichever
            // the scene search returns first.
            PlaceAnchor[] anchors = FindObjectsOfType<PlaceAnchor>();
            if (anchors != null && anchors.Length > 0)
            {
                PlaceAnchor anchor = anchors.Where(a => a.achorGroupName == anchorGroup && a.anchorID == anchorId).FirstOrDefault();
                if (anchor == null)
                {
                    Debug.LogWarning("useFixedPlace failed, no anchor with achorGroupName: '" + anchorGroup + "' and id '" + anchorId + "' found");
                }
                else
                {
                    anchor.SetAnchored(this.transform.gameObject, useAnchorAsParent);
                }

            }
            else
            {
                Debug.LogWarning("useFixedPlace failed, no anchors found in scene");
            }
        }

        // The animator must be enabled again before the placed trigger is set, or the trigger
        // would wait on a disabled animator.
        if (disableAnimatorUntilDropped && animator != null)
        {
            animator.enabled = true;

        }

   


        if (animator != null)
        {
            // Resetting first clears a trigger still pending from an earlier call, so the placed
            // transition fires once.
            animator.ResetTrigger(TRIGGER_PLACED_IN_SCENE);
            animator.SetTrigger(TRIGGER_PLACED_IN_SCENE);
        }

        if (playClipAfterFallDown != null && playClipAfterFallDown.Length > 0)
        {
            // The int overload of Random.Range excludes the upper bound, so with 3 clips rnd is 0,
            // 1 or 2.
            int rnd = Random.Range(0, playClipAfterFallDown.Length);
            AudioClip clipToPlay = playClipAfterFallDown[rnd];

            if (clipToPlay == null)
            {
                Debug.LogWarning("playClipAfterFallDown, clip "+ rnd + " is null, please fix inspector setup for '" + this.gameObject.name+"'");

            }
            else
            {
                if (GetPlayFallDownAudioScript() == null)
                {
                    Singleton<AudioEffectManager>.Instance.PlayAudioEffect(clipToPlay, false, true);
                }
                else
                {
                    GetPlayFallDownAudioScript().AudioClip = clipToPlay;
                    GetPlayFallDownAudioScript().AudioPlay();
                }

            }
        }

     


        // Runs after anchoring, animation and sound, and before the OnFinishFallDown callback.
        base.FinishFallDown();
        Debug.Log("OnFinishFallDown null?: " + (OnFinishFallDown==null));
        if (OnFinishFallDown != null)
        {
            OnFinishFallDown(); //current usedfor accessorie items to auto save usage
        }




        if (killAfterTime)
        {
            // Stopping by name before starting again restarts the timer if FinishFallDown runs
            // twice, instead of running two timers.
            StopCoroutine("KillAfterCoroutine");
            StartCoroutine("KillAfterCoroutine");
        }


        if (updatePivot)
        {
            StopCoroutine("UpdatePivotCoroutine");
            StartCoroutine("UpdatePivotCoroutine");
        }


        // Removing before adding keeps a single OnLevelCleanup handler even if this method runs
        // more than once.
        if (GetLevel() != null)
        {

            //listen to level clean event (during loading new level, etc)
            GetLevel().CleanUp -= OnLevelCleanup;
            GetLevel().CleanUp += OnLevelCleanup;
        }
        else
        {
            Debug.LogWarning("no level found to listen for clean event");
        }
    }



    /// <summary>
    /// Builds a child object named PlayAudioForFallDown under this item on first use, so the audio
    /// source is destroyed together with the item.
    /// </summary>
    private PlayAudio GetPlayFallDownAudioScript()
    {
        if (playFallDownAudioScript == null)
        {
            GameObject subObjToPlayAudio = new GameObject();
            subObjToPlayAudio.name = "PlayAudioForFallDown";
            subObjToPlayAudio.transform.SetParent(this.transform);
            playFallDownAudioScript = subObjToPlayAudio.AddComponent<PlayAudio>();
        }

        return playFallDownAudioScript;
    }






    void OnLevelCleanup()
    {
      Debug.Log("OnLevelCleanup");
        if (onLevelClearOptions != null && onLevelClearOptions.Length > 0)
        {
            // Every entry is handled in order; an entry may fire a trigger, stop audio and destroy
            // the item all at once.
            for (int i = 0; i < onLevelClearOptions.Length; i++)
            {
             
             


                if (!string.IsNullOrEmpty(onLevelClearOptions[i].triggerName))
                {
                    Animator animatorToUse = onLevelClearOptions[i].animatorForTrigger;
                    if (animatorToUse == null)
                    {
                        animatorToUse = animator; //default use animator of object itself
                    }

                    if (animatorToUse != null)
                    {
                        animatorToUse.ResetTrigger(onLevelClearOptions[i].triggerName);
                        animatorToUse.SetTrigger(onLevelClearOptions[i].triggerName);
                    }
                    else
                    {
                        Debug.Log("no animator, can't apply onLevelClearOptions nr.  " + i);
                    }
                }

                if(!string.IsNullOrEmpty(onLevelClearOptions[i].musicIdToStop))
                {
                    Singleton<AudioEffectManager>.Instance.StopIdAudioEffect(onLevelClearOptions[i].musicIdToStop);
                }


                // Destroy is deferred to the end of the frame, so entries after this one are still
                // processed in this loop.
                if (onLevelClearOptions[i].destroyItem)
                {
                    DestroyAll();
                }

            }
        }

    }



    /// <summary>
    /// Adds a FindLevel component when none is attached; if it yields no level, the next call
    /// searches again.
    /// </summary>
    private Level GetLevel()
    {
        if (levelForItem == null)
        {
            FindLevel findLevelScript = GetComponent<FindLevel>();
            if (findLevelScript == null)
            {
                findLevelScript = this.gameObject.AddComponent<FindLevel>();
            }

            levelForItem = findLevelScript.Get;
        }

        return levelForItem;
    }





    /// <summary>
    /// Loops until stopped by name or until the object is destroyed; without a PivotPoint it ends
    /// at once.
    /// </summary>
    IEnumerator UpdatePivotCoroutine()
    {
        PivotPoint pivotPoint = this.GetComponent<PivotPoint>();

        if (pivotPoint == null)
        {
            Debug.LogWarning("object is missing pivotPoint, can't update pivot point " + (this.gameObject==null? " no gameobject ":" gameObject: "+ this.gameObject.name));
            yield break;
        }
        while (true)
        {
            yield return new WaitForSeconds(pivotUpdateFrequency); //not every frame, seems to be enough and shows lower cost
            pivotPoint.SetDirty();
        }
    }


    /// <summary>
    /// Started from FinishFallDown only when killAfterTime is set; waits killDelay seconds, then
    /// removes the item.
    /// </summary>
    IEnumerator KillAfterCoroutine() //default extra coroutine, can be optional usend to remove object after some seconds automitcally
    {
        yield return new WaitForSeconds(killDelay);
        DestroyAll();
    }


    /// <summary>
    /// Removal happens at the end of the frame and leads to OnDestroy, which releases the UI item
    /// and the level subscription.
    /// </summary>
    public void DestroyAll() //method can be used also by request of animator, after last frame of animation f.ex.
    {
        Destroy(this.gameObject);
        Destroy(this);
    }


    void OnDestroy()
    {
        StopCoroutine("UpdatePivotCoroutine");


        // Releases this item's slot in the UI list so a later use can take the same position.
        if (MyUIItem != null)
        {
            MyUIItem.RemoveItem(); //must remove item, if multiple uses goes to same positions, f.ex. tub content
        }

        if (GetLevel() != null)
        {

            GetLevel().CleanUp -= OnLevelCleanup;
        }


    }




    /// <summary>
    /// Sets the drag bool before base setup so the animator starts in its dragging state.
    /// </summary>
    public override void CreateItem(ItemUI item)
    {
        if (animator != null)
        {
            animator.SetBool(TRIGGER_DRAG, true);
        }
        base.CreateItem(item);

    }

    /// <summary>
    /// Once placed, pointer-down is ignored, so a placed consumable cannot be picked up again.
    /// </summary>
    public override void OnPointerDown(Vector2 position)  //this shall be a consumable who continues after failed dragging
    {
        if (IsPlaced == false)
        {
            base.OnPointerDown(position);
        }

    }




    public override void AddItemContext(IItemContext context)
    {
        if (switchUiVariantWhenUsed)
        {
            Debug.Log("context.Get(): " + context.Get());
            multiUi = (IMultiElementNextAble)context.Get();
        }
        base.AddItemContext(context);

    }



    public override void OnPointerUp(Vector2 position)
    {
        // Contains returning true means the drop landed on the UI side; nothing extra happens
        // there and only the base handling below runs.
        if (PlacableRect.Contains(position)) //not dropped in valid area
        {

        }
        else   //dropped in level area
        {
            // IsPlaced still holds the state from before this drop, because base.OnPointerUp runs
            // only after this block.
            if (IsPlaced == false)
            {


                if (disableInputAfterPlaced)
                {
                    DisableInput = true;
                }

                if (switchUiVariantWhenUsed && multiUi != null)
                {
                    multiUi.NextVariant(); //f.ex. next crab, do this lazily while dragging at start, so new crabe can not be dragged to tub, just a fast preview
				}
            }
        }

        // Always runs, for drops on the UI side as well as in the level.
        base.OnPointerUp(position);

    }



    /// <summary>
    /// An unplaced item returns the foreground layer no matter what overlapsUI is, so it stays
    /// visible above the ground while dragged.
    /// </summary>
    public override string GetSortingLayer(bool overlapsUI) //allow using foreground sorting layer until item has been placed to see above ground
    {
        if (useForegroundLayerUntilPlaced && IsPlaced == false)
        {
            return ItemComponent.FOREGROUND;
        }
        else
        {
            return base.GetSortingLayer(overlapsUI);  //this is a field in itemcomponent and also overwritable by set method
        }

    }



    /// <summary>
    /// Falls back to a SpriteRenderer on the same object when none was set in the inspector, then
    /// caches it.
    /// </summary>
    private SpriteRenderer GetSpriteRenderer()
    {
        if (spriteRendererItem == null)
        {
            spriteRendererItem = GetComponent<SpriteRenderer>();
        }

        return spriteRendererItem;
    }


    /// <summary>
    /// Replaces the sprite on the renderer from GetSpriteRenderer; nothing else about the item
    /// changes.
    /// </summary>
    public void SetSprite(Sprite newSprite) //used by acesselorie item to change new sprite on Accessorieg
    {
        Debug.Log("item,<color=magenta> SetSprite </color>" + newSprite);
        GetSpriteRenderer().sprite = newSprite; //currenty the visual shaperenderer is on same gameobj, may chance alter or use custom here
    }




}
