/*
 * A placeable sand hill that, once set down, grows through the sprites of one variant while a
 * coroutine drives GrowFactor from its current value up to 1. Every change of GrowFactor goes
 * through UpdateSprites, which picks the sprite, resizes the box collider for the new stage and,
 * at the last sprite, stops growth and shows a confirmation particle. A shovel entering the
 * trigger named "ShovelArea" sets the growth speed and tells the shovel it is shaping this hill,
 * and leaving that trigger resets the speed. Water or a mowing crush melts the hill, spawns an
 * optional replacement and destroys the hill one second later. OnRestore rebuilds a saved stage
 * before Start runs, and Start then skips its random setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SandHill : PLaceableItem, IWaterable, IMowing
{
    /// <summary>
    /// Recorded by OnRestore so that a hill restored at its last sprite does not play the grow
    /// sound again.
    /// </summary>
    bool _wasMaxAtStart = false;

    private const string ANI_TRIGGER_RESTORE = "restore";
    private const string ANI_TRIGGER_THROW_UP = "throw";
    private const string ANI_TRIGGER_MELT = "melt";


    public Animator animator;
    /// <summary>
    /// Set once the last sprite is reached; from then on shovel entries into the trigger are
    /// ignored.
    /// </summary>
    bool finished;

    [Tooltip("show water pit for a few seconds")]


    [SerializeField]
    GameObject deadReplacementPrefab;

    public ParticleSystem shovelModulateNextLevelEffect;
    public Vector3 ParticleOffset;
    public int currentVariantId = 0;

    [Serializable]
    public class HillVariant {
        public string description;
        public Sprite[] sprites;
    }

    /// <summary>
    /// currentVariantId indexes this array, and each variant's sprites run from the smallest stage
    /// to the full hill.
    /// </summary>
    public HillVariant[] variants;

    public bool IsMax
    {
        // Compares the shown sprite with the current variant's last sprite, so it becomes true
        // only after UpdateSprites has displayed that sprite.
        get { return (Sprite.sprite == variants[currentVariantId].sprites[variants[currentVariantId].sprites.Length - 1]); }
    }

    /// <summary>
    /// Stage index used for the collider arrays; while restoring it keeps the saved value instead
    /// of the index computed from GrowFactor.
    /// </summary>
    public int curretnSpriteIndex = 0;
    /// <summary>
    /// True from OnRestore until Start ends; it suppresses sounds, particles and collider updates
    /// in UpdateSprites and stops Start from resetting the hill.
    /// </summary>
    private bool _isRestoringTillStart = false;

    PivotPoint pv;
    /// <summary>
    /// Looks up the PivotPoint once and caches it; it stays null if the object has none.
    /// </summary>
    public PivotPoint Pivot
    {
        get
        {
            if (pv == null)
            {
                pv = GetComponent<PivotPoint>();
            }
            return pv;
        }
    }
    [Range(0f, 1f)]
    [SerializeField] float growFactor = 0;

    [Tooltip("for special case, when shovel is let gone behind sandhill, the shovel shall fall forward , before the hill")]
    public Transform savePlaceForShovel;



    public float GrowFactor
    {
        get
        {
            return growFactor;
        }
        // Every assignment redraws through UpdateSprites, including the one the grow coroutine
        // makes each frame.
        set
        {
            growFactor = value;
            UpdateSprites(growFactor);
        }
    }

    /// <summary>
    /// Variant, stage index and IsPlaced must be set before UpdateSprites, because it returns early
    /// on an unplaced hill and reads the variant. For example, a variant with 5 sprites and a saved
    /// growFactor of 0.5 shows sprite 2. Growth is then restarted so a partly grown hill carries
    /// on, and _wasMaxAtStart is read only after the sprite has been shown.
    /// </summary>
    public void OnRestore(int variantId, int spriteIndex, float growFactor){
        
        animator.ResetTrigger(ANI_TRIGGER_RESTORE);
        animator.SetTrigger(ANI_TRIGGER_RESTORE);

        currentVariantId = variantId;
        _isRestoringTillStart = true;
        this.curretnSpriteIndex = spriteIndex;
        //
        IsPlaced = true;
        this.growFactor = growFactor;
        UpdateSprites(growFactor, true);
        //
        SetGrowthStarted(true);
        _wasMaxAtStart = IsMax;
        InvalidateBoxCollider();
        if (GetComponent<PivotPoint>() != null)
        {
            GetComponent<PivotPoint>().SetDirty();
        }
    }

    /// <summary>
    /// Keeps the collider's width and x offset and takes height and y offset from the per-stage
    /// arrays at curretnSpriteIndex. It is skipped when the index falls outside
    /// colliderSizesYBuilded; colliderOffsetYBuilded is read with the same index, so it needs at
    /// least as many entries. A taller collider may now cover the shovel, hence the check
    /// afterwards.
    /// </summary>
    void InvalidateBoxCollider(){
        if(boxCollider2d != null && this.colliderSizesYBuilded != null && this.colliderSizesYBuilded.Length > 0 && curretnSpriteIndex >= 0 && curretnSpriteIndex < this.colliderSizesYBuilded.Length){
			boxCollider2d.size = new Vector2(boxCollider2d.size.x,this.colliderSizesYBuilded[curretnSpriteIndex]);
            boxCollider2d.offset = new Vector2(boxCollider2d.offset.x, colliderOffsetYBuilded[curretnSpriteIndex]);
            CheckIfShovelMustBeMovedOff();
		}
    }

    /// <summary>
    /// Starts at -1 so the first stage shown always counts as a change.
    /// </summary>
    int lastIndex = -1;
    [SerializeField]float[] colliderSizesYBuilded;
    [SerializeField] float[] colliderOffsetYBuilded;
    public void UpdateSprites(float value, bool isRestore = false)
    {
        if (!IsPlaced)
        {
            return;
        }
        if (IsPlaced)
        {
            // Maps 0..1 onto the sprite indices and rounds: with 4 sprites, 0.6 gives 1.8 and then
            // index 2. A value outside 0..1 yields an index outside the array.
            int i = Mathf.RoundToInt(Remap(value, 0f, 1f, 0, variants[currentVariantId].sprites.Length-1));
            Sprite.sprite = variants[currentVariantId].sprites[i];
            if(_isRestoringTillStart){
                i = curretnSpriteIndex;
            }else{
                this.curretnSpriteIndex = i;
            }
            // The collider and the sound are updated only when the stage really changes and no
            // restore is in progress.
            if ((!_isRestoringTillStart && lastIndex != i))
            {
                InvalidateBoxCollider();
                // With playGrowSoundOnlyInLastPhase left true, the sound plays only when the hill
                // reaches its last sprite and was not already full when restored.
                if ( !playGrowSoundOnlyInLastPhase || (IsMax && !_wasMaxAtStart))
                {
                    Singleton<AudioEffectManager>.Instance.PlayMiscAudio("interaction_confirmation", true);
                }
            }
            lastIndex = i;
            // At the last stage growth stops and the hill counts as finished. The particle is
            // created once under the hill's parent and removed after one second, while the
            // level-wide confirmation fires only the first time. During a restore any particle is
            // removed at once instead.
            if (i == variants[currentVariantId].sprites.Length - 1) { 
                
                SetGrowthStarted(false);
                finished = true;
                if (!_isRestoringTillStart)
                {
                    if (ConfirmationParticle == null)
                    {
                        ConfirmationParticle = Instantiate(Level.GetConfirmationParticle(), transform.position + ParticleOffset, Quaternion.Euler(-90f, 0f, 0f), transform.parent);
                    }
                    Invoke("deleteParticle", 1f);
                    if (!confirmation)
                    {
                        ConfirmationParticle.gameObject.SetActive(true);
                        Level.ConfirmationEffect();
                        confirmation = true;
                    }
                }
                else {
                    deleteParticle();
                }
            }
        }
    }

    /// <summary>
    /// Any running grow coroutine is stopped by name before a new one starts, so a hill never runs
    /// two of them side by side.
    /// </summary>
    void SetGrowthStarted(bool on)
    {
        StopCoroutine("GrowCoroutine");
        if (on)
        {
            StartCoroutine("GrowCoroutine");
        }
    }

    /// <summary>
    /// Linear mapping from one range to another, for example Remap(0.5, 0, 1, 0, 4) is 2. Equal
    /// from1 and to1 divide by zero.
    /// </summary>
    public float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    /// <summary>
    /// A new hill is reset and given a random variant; Random.Range with ints excludes the upper
    /// bound, so every index from 0 to variants.Length - 1 can be picked. Clearing the restore flag
    /// at the end lets later updates play sounds and resize the collider.
    /// </summary>
    void Start()
    {
        if(!_isRestoringTillStart){
            GrowFactor = 0;
            this.curretnSpriteIndex = 0;
            currentVariantId = UnityEngine.Random.Range(0,variants.Length);
        }
        if (boxCollider2d == null){
            boxCollider2d = GetComponent<BoxCollider2D>();
        }
        colliderSizeYOrig = boxCollider2d.size.y;
        _isRestoringTillStart = false;
	}

    /// <summary>
    /// Once the hill is placed, drags are ignored entirely; before that the throw animation runs
    /// and placement is checked before the base handler.
    /// </summary>
    public override void OnDragEnd(Vector2 position)
    {
        if (IsPlaced)
        {
            return;
        }

        if (Pivot != null)
        {
            Pivot.SetDirty();
        }
        if (!IsPlaced)
        {
            animator.ResetTrigger(ANI_TRIGGER_THROW_UP);
            animator.SetTrigger(ANI_TRIGGER_THROW_UP);
        }
        CheckIsPlaced();
        base.OnDragEnd(position);
    }
    public override void OnPointerUp(Vector2 position)
    {
        if (!IsPlaced)
        {
            CheckIsPlaced();
            base.OnPointerUp(position);
        }
    }

    public override void OnPointerDown(Vector2 position)
    {
        if (!IsPlaced)
        {
            base.OnPointerDown(position);
        }
        else
        {
        }
    }

    /// <summary>
    /// Clicks on the hill do nothing, and the base handler is not called.
    /// </summary>
    public override void OnClick(Vector2 position)
    {
    }
    public override void OnDrag(Vector2 position)
    {
        if (!IsPlaced)
        {
            if (Pivot != null)
            {
                Pivot.SetDirty();
            }
            base.OnDrag(position);
        }
    }

    public override string GetSortingLayer(bool overlapsUI)
    {
        // The hill always draws on the foreground layer, whether or not it overlaps the UI.
        return FOREGROUND;
    }

    protected override SortingLayerInfo GetBaseLayer()
    {
        return base.GetBaseLayer();
    }

    /// <summary>
    /// A fall that ends with the item placed starts growth through CheckIsPlaced.
    /// </summary>
    protected override void FinishFallDown()
    {
        CheckIsPlaced();
        base.FinishFallDown();
    }

    /// <summary>
    /// Shows the sprite for the stored stage and restarts the grow coroutine, then lets a shovel
    /// under the hill react.
    /// </summary>
    void CheckIsPlaced()
    {
        if (IsPlaced)
        {
            Sprite.sprite = variants[currentVariantId].sprites[this.curretnSpriteIndex];
            IsPlaced =true ;
            SetGrowthStarted(true);
            if (GetComponent<PivotPoint>() != null)
            {
                GetComponent<PivotPoint>().SetDirty();
            }
            CheckIfShovelMustBeMovedOff();
        }
    }

    /// <summary>
    /// Only the first Shovel among the raycast hits is told, through CheckForSandhillIssue, that
    /// this hill may be in its way.
    /// </summary>
    void CheckIfShovelMustBeMovedOff(){
        var results = Physics2D.RaycastAll(transform.position,  Vector3.forward);
        foreach (var hit in results) { 
            Shovel shovel = hit.collider.gameObject.GetComponent<Shovel>();
            if (shovel != null)
            {
                shovel.CheckForSandhillIssue(this);
                return;
            }
        }
    }

    /// <summary>
    /// Only a collider named "ShovelArea" whose parent holds a Shovel counts. It is ignored once
    /// the hill is finished or when that shovel is the one parented to the hill. The shovel is kept
    /// in a field so StopGrowing can release it.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        
		if(collision.gameObject.name == "ShovelArea")
		{
            if (finished)
            {
                return;
            }
			shovel= collision.gameObject.transform.parent.GetComponent<Shovel>();
			if (shovel == null) {
				return;
			}
            if (shovel == shovelParented)
                            {
                                return;
                            }
                shovelModulateNextLevelEffect.gameObject.SetActive(true);
            shovelModulateNextLevelEffect.Play();

            speedvalue = 5;
            // The second assignment overrides the first, so the growth speed while shaping is
            // SpeedMultiplier.
            speedvalue = SpeedMultiplier;
            shovel.OnModulating(true, this);
        }

	}
	void OnTriggerExit2D(Collider2D collision){
		if(collision.gameObject.name == "ShovelArea"){
			StopGrowing();
		}
	}

    /// <summary>
    /// The grow coroutine keeps running, only at the reset speed. defaultSpeed is private and never
    /// written, so it stays 0 and growth pauses until a shovel enters again.
    /// </summary>
    void StopGrowing(){
        speedvalue = defaultSpeed;
		if (shovel != null) {
			shovel.OnModulating (false, this);
		}
		//
		shovel = null;
	}

    /// <summary>
    /// Time advances by deltaTime times speedvalue, so GrowDuration is measured in scaled time:
    /// with GrowDuration 4 and speed 2 the hill fills in about 2 seconds, and with speed 0 it holds
    /// still. A hill already at 1 ends the coroutine at once.
    /// </summary>
    IEnumerator GrowCoroutine()
    {
        if (GrowFactor >= 1)
        {
            SetGrowthStarted(false);
            yield break;
        }
        //
        float time = 0;
        float duration = GrowDuration;
        //
        float startValue = GrowFactor;
        while (time <= duration)
        {
            GrowFactor = Mathf.Lerp(startValue,1f, time / duration);
            time += Time.deltaTime * speedvalue;
            yield return null;
        }
        GrowFactor = 1;
        yield return null;
    }

    public float GrowDuration;


	
	/// <summary>
	/// Starts at 0, so a placed hill does not grow until a shovel raises the speed.
	/// </summary>
	private float speedvalue;

    public float SpeedMultiplier;

    private float defaultSpeed;

	/// <summary>
	/// Removes the confirmation particle and the first ParticleSystem that GetComponentInChildren
	/// finds on this object or its children.
	/// </summary>
	void deleteParticle()
	{
		if (ConfirmationParticle != null) {
			Destroy (ConfirmationParticle.gameObject);
		}
        ParticleSystem particleEffect = transform.GetComponentInChildren<ParticleSystem>();
		if (particleEffect != null) {
			Destroy (particleEffect.gameObject);
		}
    }

    /// <summary>
    /// Water crushes the hill at once; WaterStay repeats the attempt only while it is not crushed,
    /// and Crush guards against a second run in any case.
    /// </summary>
    public void WaterEnter()
    {
        Crush(null);
    }

    public void WaterExit()
    {
    }

    public void WaterStay()
    {
        if(!isCrushed){
            Crush(null);
        }
    }

    bool isCrushed = false;

    /// <summary>
    /// Acts only on a placed hill and only once. The collider is disabled so the hill stops
    /// reacting to triggers, and a replacement is spawned under the same parent. An optional effect
    /// is spawned as a child with the hill's scale, and the hill is deleted one second later.
    /// </summary>
    public void Crush(ParticleSystem particleEffectPrefab, AudioClip deleteClip = null)
    {
        if (IsPlaced && !isCrushed)
        {
            isCrushed = true;
            if(boxCollider2d != null){
                boxCollider2d.enabled = false;
            }
            animator.ResetTrigger(ANI_TRIGGER_MELT);
            animator.SetTrigger(ANI_TRIGGER_MELT);
            if(deadReplacementPrefab != null){
                Instantiate(deadReplacementPrefab, transform.position, Quaternion.identity, transform.parent);
            }

            if (particleEffectPrefab != null)
            {
                ParticleSystem leafsInst = UnityEngine.Object.Instantiate<ParticleSystem>(particleEffectPrefab, transform.position, Quaternion.identity, transform);
                leafsInst.transform.localScale = transform.localScale;
                leafsInst.transform.position = transform.position;
                leafsInst.Play();
            }
            PlayCutSound();
            StopCoroutine("DeleteAfterMeltDownCoroutine");
            StartCoroutine("DeleteAfterMeltDownCoroutine");
        }
    }

    IEnumerator DeleteAfterMeltDownCoroutine()
    {
        yield return new WaitForSeconds(1f);
        OnDeleteFinish();
    }

    void PlayCutSound()
    {
        Singleton<AudioEffectManager>.Instance.PlayMiscAudio("outside_lawnmower_delete", true);
    }

    /// <summary>
    /// A shovel parented to the hill is moved back to the hill's parent before the hill is
    /// destroyed.
    /// </summary>
    public void OnDeleteFinish()
    {
        SetShovelParented(false, null);
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Removes the matching UI entry whenever the hill is destroyed, whatever the cause.
        if(MyUIItem != null){
            MyUIItem.RemoveItem();
        }
    }

    IItemContext myContext;
    public override void CreateItem(ItemUI item)
    {
        if (myContext != null)
        {
        }
        base.CreateItem(item);
    }


    /// <summary>
    /// Keeps the inner context only when it is an IItemContext, then passes the original context on
    /// to the base class.
    /// </summary>
    public override void AddItemContext(IItemContext context)
    {
        IContext innerContext = context.Get();
        if (innerContext is IItemContext)
        {
            myContext = (IItemContext)innerContext;
        }
        base.AddItemContext(context);
    }

    /// <summary>
    /// When on, the shovel must not be null; it is moved under savePlaceForShovel, notified, and
    /// any shaping in progress ends. When off, it is handed back to the hill's parent, and the call
    /// does nothing if no shovel is parented.
    /// </summary>
    public void SetShovelParented(bool on, Shovel shovel){

        if(on){
            shovelParented = shovel;
            shovel.transform.SetParent(savePlaceForShovel);
            shovelParented.OnSandHillRemovesShovel(true);
            StopGrowing();
        }else{
            if(shovelParented == null){
                return;
            }
            shovelParented.transform.SetParent(transform.parent);
            shovelParented.OnSandHillRemovesShovel(false);
            shovelParented = null;
        }
    }

	/// <summary>
	/// Ensures the level confirmation effect fires at most once per hill.
	/// </summary>
	private bool confirmation = false;
	private ParticleSystem ConfirmationParticle;

    private Shovel shovel;

    
    [SerializeField]
    BoxCollider2D boxCollider2d;
    float colliderSizeYOrig;

    private bool playGrowSoundOnlyInLastPhase = true;

    Shovel shovelParented;

    public List<Color> Colors = new List<Color>();

    public List<Vector3> FlowerPosition = new List<Vector3>();
}
