/*
 * A placeable seed that, once placed, grows through the Steps sprites while GrowFlower drives
 * GrowFactor up to 1, with watering setting the growth speed. UpdateSprites maps GrowFactor to a
 * step, shows the first child as a flower from step 3 onward at a per-step position, and at the
 * last step stops growth and shows a confirmation particle. The flower's colour is picked at
 * random in Start or set again by OnRestore. A mowing crush starts the delete animation and a leaf
 * effect, and OnDeleteFinish destroys the seed. CreateItem advances a CropSeedContext when one was
 * supplied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Seed : PLaceableItem, IWaterable, IMowing
{
    bool _wasMaxAtStart = false;
    public enum SeedType
    {
        Normal,
        Tomato,
        Aubergine,
        Mais
    }

    public SeedType MySeedType;

    public List<Sprite> Steps = new List<Sprite>();

    public List<Color> Colors = new List<Color>();

    public List<Vector3> FlowerPosition = new List<Vector3>();
    public Vector3 ParticleOffset;


    /// <summary>
    /// Set once, by CheckIsPlaced or OnRestore; it gates growth and input separately from the base
    /// IsPlaced.
    /// </summary>
    private bool SeedIsPlaced = false;


    

    public bool IsMax
    {
        // True only when the shown sprite is the last entry of Steps.
        get { return (Sprite.sprite == Steps[Steps.Count - 1]); }
    }

    public SpriteRenderer Flower;


    /// <summary>
    /// Index into Colors for the flower tint; it is saved and restored along with the step.
    /// </summary>
    public int currentColorIndex = 0;
    public int curretnSpriteIndex = 0;
    private bool _isRestoringTillStart = false;

    PivotPoint pv;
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

    public float GrowFactor
    {
        get
        {
            return growFactor;
        }
        set
        {
            growFactor = value;
            UpdateSprites(growFactor);
        }
    }


    /// <summary>
    /// The flags are set before UpdateSprites because it does nothing until SeedIsPlaced is true.
    /// The colour is applied first, and _wasMaxAtStart is read after the sprite is shown, so a seed
    /// restored at full size stays silent.
    /// </summary>
    public void OnRestore(int colorId, int spriteIndex, float growFactor){
        
        _isRestoringTillStart = true;
        this.curretnSpriteIndex = spriteIndex;
        //
        SeedIsPlaced = true;
        IsPlaced = true;
        UpdateColor(colorId);
        this.growFactor = growFactor;
        UpdateSprites(growFactor, true);
        //
        SetGrowthStarted(true);
        _wasMaxAtStart = IsMax;
        if (GetComponent<PivotPoint>() != null)
        {
            GetComponent<PivotPoint>().SetDirty();
        }
    }

    public void UpdateSprites(float value, bool isRestore = false)
    {
        
        if (SeedIsPlaced)
        {
            // With 6 steps a value of 0.8 remaps to 4.0, which selects step 4.
            int i = Mathf.RoundToInt(Remap(value, 0f, 1f, 0, Steps.Count - 1));
            Sprite.sprite = Steps[i];
            if(_isRestoringTillStart){
                i = curretnSpriteIndex;
            }else{
                this.curretnSpriteIndex = i;
            }
            if ((!_isRestoringTillStart && lastIndex != i))
            {
                if ( !playGrowSoundOnlyInLastPhase || (IsMax && !_wasMaxAtStart))
                {
                    Singleton<AudioEffectManager>.Instance.PlayMiscAudio("interaction_confirmation", true);
                }
            }
            lastIndex = i;
            // The first child acts as the flower. It appears at step 3 and takes FlowerPosition[i
            // - 3], so step 3 uses entry 0. FlowerPosition therefore needs Steps.Count - 3
            // entries, although the check only requires it to be non-empty.
            if (i >= 3)
            {
                if (transform.childCount > 0 && FlowerPosition.Count > 0)
                {
                    Transform flower = transform.GetChild(0);
                    flower.gameObject.SetActive(true);
                    flower.localPosition = new Vector3(FlowerPosition[i - 3].x, FlowerPosition[i - 3].y, FlowerPosition[i - 3].z);
                }
            }
            else
            {
                if (transform.childCount > 0)
                {
                    var flower = transform.GetChild(0);
                    flower.gameObject.SetActive(false);
                }
            }
            // At the last step the particle appears at the Flower renderer when one is set,
            // otherwise at the seed plus ParticleOffset. The level confirmation fires only once,
            // and a restore removes particles directly.
            if (i == Steps.Count - 1)
            {
                SetGrowthStarted(false);
                if(!_isRestoringTillStart){
                    if (ConfirmationParticle == null)
                    {
                        if (Flower != null)
                        {
                            ConfirmationParticle = Instantiate(Level.GetConfirmationParticle(), new Vector3(Flower.transform.position.x,Flower.transform.position.y,Flower.transform.position.z), Quaternion.Euler(-90f, 0f, 0f), transform.parent);
                        }
                        else{
                            ConfirmationParticle = Instantiate(Level.GetConfirmationParticle(), transform.position + ParticleOffset, Quaternion.Euler(-90f, 0f, 0f), transform.parent);
                        }
                    }
                    Invoke("deleteParticle", 1f);
                    if (!confirmation)
                    {
                        ConfirmationParticle.gameObject.SetActive(true);
                        Level.ConfirmationEffect();
                        confirmation = true;
                    }
                }
                else{
                    deleteParticle();
                }
            }
        }
    }

    /// <summary>
    /// Stops any running GrowFlower by name before starting one, so only one runs at a time.
    /// </summary>
    void SetGrowthStarted(bool on)
    {
        StopCoroutine("GrowFlower");
        if (on)
        {
            StartCoroutine("GrowFlower");
        }
    }

    public float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    void Start()
    {
        // Only a fresh seed is reset and given a random colour; a restored seed keeps the values
        // OnRestore set.
        if(!_isRestoringTillStart){
            GrowFactor = 0;
            this.curretnSpriteIndex = 0;
            UpdateColor(Random.Range(0, this.Colors.Count));
        }
        _isRestoringTillStart = false;
    }

    /// <summary>
    /// The index is recorded even when it is out of range; the first child is tinted only for a
    /// valid index, and otherwise a warning is logged.
    /// </summary>
    void UpdateColor(int colorId){
       currentColorIndex  = colorId;
        if (transform.childCount > 0)
        {
            

            if (colorId >= 0 && colorId < this.Colors.Count){
                var flowerSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
                flowerSprite.color = this.Colors[colorId];
            }else{
                Debug.LogWarning("UpdateColor failed, colorId is out of bounds, colorId= "+ colorId);
            }
        }
    }

    /// <summary>
    /// Unlike pointer down, these handlers run even after placement, and CheckIsPlaced still acts
    /// only once because of SeedIsPlaced.
    /// </summary>
    public override void OnDragEnd(Vector2 position)
    {

        if (Pivot != null)
        {
            Pivot.SetDirty();
        }
        CheckIsPlaced();
        base.OnDragEnd(position);
    }
    public override void OnPointerUp(Vector2 position)
    {
        CheckIsPlaced();
        base.OnPointerUp(position);
    }

    public override void OnPointerDown(Vector2 position)
    {
        if (!SeedIsPlaced)
        {
            base.OnPointerDown(position);
        }
        else
        {
        	
        }
    }

    /// <summary>
    /// After placement a click only writes a log line and never reaches the base handler.
    /// </summary>
    public override void OnClick(Vector2 position)
    {
        if (!SeedIsPlaced)
        {
            base.OnClick(position);
        }
        else
        {
            Debug.Log("PlayAnimation");
        }
    }
    public override void OnDrag(Vector2 position)
    {
        if (!SeedIsPlaced)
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
        // The seed draws on the foreground while it overlaps the UI, and on the placeable layer
        // otherwise.
        if (overlapsUI)
        {
            return FOREGROUND;
        }
        else
        {
            return PLACEABLE;
        }
    }

    protected override void FinishFallDown()
    {
        CheckIsPlaced();
        base.FinishFallDown();
    }

    void CheckIsPlaced()
    {
        // Runs only the first time the base class reports the item placed: it shows the stored
        // step and starts growth.
        if (IsPlaced && !SeedIsPlaced)
        {
            Sprite.sprite = Steps[curretnSpriteIndex];
            SeedIsPlaced = true;
            SetGrowthStarted(true);
            if (GetComponent<PivotPoint>() != null)
            {
                GetComponent<PivotPoint>().SetDirty();
            }
        }
    }

    /// <summary>
    /// A watering can inside the trigger sets speed 5. Leaving resets it to defaultSpeed, which is
    /// private and never written, so it is 0 and growth pauses.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<WateringCan>() != null)
        {
            speedvalue = 5;
        }
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<WateringCan>() != null)
        {
            speedvalue = defaultSpeed;
        }
    }

    /// <summary>
    /// The same scaled-time growth as in the sand hill: speedvalue starts at 0, so nothing advances
    /// until watering sets a speed.
    /// </summary>
    IEnumerator GrowFlower()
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
            GrowFactor = Mathf.Lerp(startValue, 1f, time / duration);
            time += Time.deltaTime * speedvalue;
            yield return null;
        }
        GrowFactor = 1;
        yield return null;
    }

    public float GrowDuration;

	private float defaultSpeed;
	private float speedvalue;

    public float SpeedMultiplier;

    void deleteParticle()
    {
        if (ConfirmationParticle != null)
        {
            Destroy(ConfirmationParticle.gameObject);
        }
        ParticleSystem particleEffect = transform.GetComponentInChildren<ParticleSystem>();
        if (particleEffect != null)
        {
            Destroy(particleEffect.gameObject);
        }
    }

	private bool confirmation = false;
	private ParticleSystem ConfirmationParticle;

    /// <summary>
    /// Watering drives growth at SpeedMultiplier and sets the animator bool "giessen"; WaterExit
    /// sets the speed to 0, so growth pauses between waterings.
    /// </summary>
    public void WaterEnter()
    {
        speedvalue = SpeedMultiplier;
        GetComponent<Animator>().SetBool("giessen",true);
    }

    public void WaterExit()
    {
        speedvalue = 0;
        GetComponent<Animator>().SetBool("giessen",false);
    }

    public void WaterStay()
    {
        speedvalue = SpeedMultiplier;
    }

    private bool isCut = false;

    /// <summary>
    /// Acts only on a placed seed and only once. leafs is instantiated without a null check, so
    /// callers must pass a prefab, and deleteClip is not read. The seed is not destroyed here.
    /// </summary>
    public void Crush(ParticleSystem leafs, AudioClip deleteClip = null)
    {
        
        if (SeedIsPlaced && !isCut)
        {
            GetComponent<Animator>().SetBool("delete", true);
            ParticleSystem leafsInst = UnityEngine.Object.Instantiate<ParticleSystem>(leafs, transform.position, Quaternion.identity, transform);
            leafsInst.transform.localScale = transform.localScale;
            leafsInst.transform.position = transform.position;
            leafsInst.Play();
            isCut = true;
            PlayCutSound();
        }

    }
    void PlayCutSound()
    {
        Singleton<AudioEffectManager>.Instance.PlayMiscAudio("outside_lawnmower_delete", true);
    }
    private int lastIndex = -1;
    private bool playGrowSoundOnlyInLastPhase = true;

    /// <summary>
    /// Destroys the seed; Crush does not call it.
    /// </summary>
    public void OnDeleteFinish()
    {
        Destroy(gameObject);
    }

    protected override void Update()
    {
        base.Update();
    }

    CropSeedUI.CropSeedContext myContext;
    /// <summary>
    /// Each item created from this seed advances the stored crop seed context first, when one was
    /// supplied.
    /// </summary>
    public override void CreateItem(ItemUI item)
    {
        if (myContext != null)
        {
            myContext.Next();
        }
        base.CreateItem(item);
    }

    /// <summary>
    /// The inner context is kept only when it is a CropSeedUI.CropSeedContext, and the original
    /// context is always passed on to the base class.
    /// </summary>
    public override void AddItemContext(IItemContext context)
    {
        IContext innerContext = context.Get();
        if (innerContext is CropSeedUI.CropSeedContext)
        {
            myContext = (CropSeedUI.CropSeedContext)innerContext;
        }
        base.AddItemContext(context);
    }
}
