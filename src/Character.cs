/*
 * Drives a pooled CharacterModel as a draggable PlaceableElement. Start fetches the model, from
 * the GameManager pool when none is assigned, binds its render texture to this sprite's material
 * and adopts its Animator. Overrides of the base pointer, drag, drop and fall callbacks set
 * animator parameters, play sounds and mark tutorial elements as used when food or drink reaches
 * the character. Scale follows the pivot's height inside the level's placeable area. Visitors
 * carry a gift in with MoveIn and release it with PlaceGift. Move walks the path point by point
 * through nested coroutines, and pathIndex remembers the stop point, with -1 meaning unknown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// the character handles its animations, sounds, tutorials, dragging and movement
/// </summary>
[ExecuteInEditMode]
public class Character : PlaceableElement {
	/// <summary>
	/// A named world-space offset that GetOffset adds to the transform position, without rotation
	/// or scale.
	/// </summary>
	[System.Serializable]
	public class OffsetPositionPoints {
		public string Name;
		public Vector3 OffsetPosition;
	}

	/// <summary>
	/// Prefab that SetEatEffect instantiates when Name matches, destroyed again after time seconds.
	/// </summary>
	[System.Serializable]
	public class EatEffect {
		public string Name;
		public GameObject Effect;
		public float time;
	}

	/// <summary>
	/// Invoked at the start of every OnPointerDown; Start creates an empty event when none is
	/// assigned.
	/// </summary>
	public UnityEngine.Events.UnityEvent OnDragStartAction;

	#region tutorial
	/// <summary>
	/// Marked as used in OnDrop when an IamEatable is dropped; the value Nothing skips the marking.
	/// </summary>
	public TutorialConfig.TutorialType foodTutorialType;

	/// <summary>
	/// Marked as used in HandelAudioFor when the sip state arrives.
	/// </summary>
	public TutorialConfig.TutorialType drinkTutorialType;

	/// <summary>
	/// tutorial type for the star/planet item
	/// </summary>
	public TutorialConfig.TutorialType starTutorialType;

	[TooltipAttribute("for tutorial, so correct food-icon can be displayed in tutorial bubble")]
	public ItemConfig itemConfigForFood;
	[TooltipAttribute("for tutorial, so correct drink-icon can be displayed in tutorial bubble")]
	public ItemConfig itemConfigForDrink;
	/// <summary>
	/// for starUI and PlanetUI
	/// </summary>
	[TooltipAttribute("for tutorial, so correct star/planet-icon can be displayed in tutorial bubble")]
	public ItemConfig itemConfigStarPlanet;

	/// <summary>
	/// Cached item UIs whose sprite-change event is bound to UpdateTutorialSpriteIds, kept so the
	/// handler can be removed before rebinding and in OnDestroy.
	/// </summary>
	private FoodUI foodUi;
	private DrinkUI drinkUi;
	private StarUI starUi;

	#endregion



	// Moving
	private IEnumerator MoveRoutine;

	/// <summary>
	/// Selects the pooled model in the CharacterModel getter and the audio reference in
	/// GetAudioClip.
	/// </summary>
	public CharacterNames CharacterName;
	public enum CharacterNames {
		Freddy, Citty, Bonni, Doody
	}
	/// <summary>
	/// Set when TriggerConfirmation starts a clap; the clap state in HandelAudioFor then spawns the
	/// particles, which clears it.
	/// </summary>
	private bool mustShowConfirmationParticlesOnNextClap;

	[SerializeField]
	private bool isVisitor = false;
	/// <summary>
	/// The setter runs even when the value is unchanged, so assigning false again restarts
	/// tutorials again.
	/// </summary>
	public bool IsVisitor {
		get {
			return isVisitor;
		}
		set {
			isVisitor = value;
			if (Tutorial != null) {
				if (value) {
					Tutorial.Reset();
				} else {
					Tutorial.StartTutorials();
				}
			}
		}
	}

	// Visitor
	public GameObject GiftPrefab;
	/// <summary>
	/// Local position of the GiftAnchor child created in MoveIn, which the gift uses as its
	/// TransportAnchor.
	/// </summary>
	public Vector3 GiftPositionOffset;
	
	[SerializeField]
	private CharacterModel characterModel;
	public Animator Animator;
	public AudioClip AudioFile_Hey;
	public AudioClip AudioFile_HUI;
	/// <summary>
	/// Only looping sounds are stored here, by PlayCharacterSound; StopLoopingAudio and SayHui read
	/// it.
	/// </summary>
	private AudioEffectManager.AudioEffect effectLast;

	private GameObject runningEffect;

	public Vector3 StartPosition;
	public bool IsMoveing;

	/// <summary>
	/// Maps the fall distance, clamped to 0..1, to the animator's FallDown float.
	/// </summary>
	public AnimationCurve FallDownAnimation;
	public GameObject ActiveGifT;

	private bool MoveToPlace;
	private bool onPath;

	/// <summary>
	/// Only one running effect is tracked; a second call before the timer ends destroys the
	/// earlier effect and starts the timer again.
	/// </summary>
	public void SetEatEffect(string Effect , string Position) {           
		// Find returns the first entry with this name; an unknown name does nothing and leaves any
		// running effect alone.
		EatEffect eF = EatEffects.Find(x => x.Name == Effect);
		if (eF!=null) {
			// Cancels the old timer first so it cannot destroy the new effect early.
			CancelInvoke("DestroyEatEffect");
			DestroyEatEffect();
			// An unknown Position name makes GetOffset fall back to the character's own position.
			runningEffect = Instantiate(eF.Effect, GetOffset(Position), Quaternion.identity);
			runningEffect.transform.SetParent(transform);
			// Set after parenting so the effect takes on the character's scale instead of keeping
			// its world size.
			runningEffect.transform.localScale = Vector3.one;
			if (runningEffect.GetComponent<ParticleSystem>()!=null){
				ParticleSystem e = runningEffect.GetComponent<ParticleSystem>();
				e.Play();
			}
			// For example, with time 2 the effect is destroyed two seconds later unless another
			// call cancels the timer.
			Invoke("DestroyEatEffect" , eF.time);
		}		
	}

	private void DestroyEatEffect() {
		if (runningEffect!=null) {
			Destroy(runningEffect.gameObject);
		}
	}
	


	#region dragging
	/// <summary>
	/// Every assignment runs UpdateAnimation, which only reacts when dragging is true.
	/// </summary>
	public override bool IsDragging
	{
		get { return base.IsDragging; }
		set
		{
			base.IsDragging = value;
			UpdateAnimation();
		}
	}

	/// <summary>
	/// reset this character
	/// </summary>
	public override void CancelAction() {
		// Grab is cleared before the trigger so the animator can leave the grabbing pose.
		Animator.SetBool("Grab", false);
		Animator.SetTrigger("Cancle");

		if (Tutorial != null) {
			Tutorial.Reset();
		}

		base.CancelAction();
	}


	/// <summary>
	/// Reset animation, movement and cloth and hide the model
	/// </summary>
	public void Reset() {
		// Rebind is called only once the Animator has been initialized.
		if (Animator.isInitialized) {
			Animator.Rebind();
		}

		// FallingRoutine comes from the base class; stopping it keeps a fall from moving the
		// hidden character.
		if (FallingRoutine != null) {
			StopCoroutine(FallingRoutine);
		}

		ResetMovement();

		// Deactivating the model's parent hides it; Start reactivates only the model object
		// itself.
		CharacterModel.SetCloth("Default");
		CharacterModel.transform.parent.gameObject.SetActive(false);
	}

	#endregion

	#region say hey
	public void TriggerClapOnly() {
		// Checks layer 0 so that a clap already playing is not restarted.
		if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("clap")) {
			Animator.SetTrigger("clap");
			Smiling(1.5f);
		}
	}

	/// <summary>
	///  used to trigger character clap, smile and confirmation particles
	/// </summary>
	public void TriggerConfirmation() {
		if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("clap")) {
			Animator.SetTrigger("clap");
			Smiling(1.5f);
			this.mustShowConfirmationParticlesOnNextClap = true;
		}
		else {
			// While a clap is already playing, the particles appear at once instead of waiting for
			// the clap sound.
			ShowConformationParticles();
		}
	}

	private void ShowConformationParticles() {
		mustShowConfirmationParticlesOnNextClap = false;
		// The particles are placed at the character's position but not parented to it, so they
		// stay put if it moves.
		var confirmationParticles = PrefabReference.GetDefaultConformationParticles();
		var newConfirmationParticles = GameObject.Instantiate(confirmationParticles);
		newConfirmationParticles.transform.position = this.transform.position;
	}

	/// <summary>
	/// only wink
	/// </summary>
	public void JustWink() {
		Animator.SetTrigger("wink");
		Smiling(2f);
	}

	public void SayHey() {
		Animator.SetTrigger("wink");
		PlayCharacterSound(AudioFile_Hey);
		Smiling(2f);
	}

	/// <summary>
	/// Skips when the tracked looping effect already plays the HUI clip, so repeated grabs do not
	/// stack it.
	/// </summary>
	private void SayHui() {
		if (effectLast != null && effectLast.File!=null && effectLast.File.Clip == AudioFile_HUI) {
			return;
		}

		PlayCharacterSound(AudioFile_HUI);
		Smiling(2f);
	}

	#endregion

	#region scaling

	public float MinScalingPerDistance;
	public float MaxScalingPerDistance;

	public float calcOffsetPosScaling; //wert für grundposition
	public float addedScalingPerDistance; //wert für grösseren zuwachs

	/// <summary>
	/// A nonzero value replaces the computed scale, but only while a Level is set.
	/// </summary>
	public float OverrideScaling = 0;

	protected override void AdjustScaling() {
		if (Level != null) {
			var bounds = Level.PlaceableZones.GetComponent<PlaceableArea>().bounds;
			var pivot = PivotPoint;
			var scale = OffsetScaleFactor * LevelScaleFactor;

			// Normalised pivot height: with bounds y from -2 to 2 and pivot y 1, the result is
			// 0.75; Clamp01 gives pivots outside the area the edge value.
			calcOffsetPosScaling = Mathf.Clamp01((pivot.y - bounds.min.y) / (bounds.max.y - bounds.min.y));
			// Lower pivots get MaxScalingPerDistance and higher ones Min: with Max 0.4, Min 0.1
			// and t 0.75, the result is 0.175.
			addedScalingPerDistance = Mathf.Lerp(MaxScalingPerDistance, MinScalingPerDistance, calcOffsetPosScaling);

			// Additive, so scale = OffsetScaleFactor * LevelScaleFactor + addedScalingPerDistance.
			scale += addedScalingPerDistance;

			if (OverrideScaling != 0) {
				// Width is multiplied by AspectRatio so the quad matches the model's aspect; z
				// stays 1.
				transform.localScale = new Vector3(AspectRatio * OverrideScaling, 1f * OverrideScaling, 1);
			}
			else {
				transform.localScale = new Vector3(AspectRatio * scale, 1f * scale, 1);
			}
		}
		else {
			// Without a level, neither LevelScaleFactor nor the height term is applied.
			transform.localScale = new Vector3(AspectRatio * OffsetScaleFactor, 1f * OffsetScaleFactor, 1);
		}
	}



	internal void SetLayer(string sortingLayerName, int layerID) {
		GetComponent<SpriteRenderer>().sortingLayerName = sortingLayerName;
		GetComponent<SpriteRenderer>().sortingOrder = layerID;
	}
	#endregion


	public List<OffsetPositionPoints> OffsetPoints = new List<OffsetPositionPoints>();
	public List<EatEffect> EatEffects = new List<EatEffect>();

	public override float AspectRatio
	{
		// Falls back to 1 when no model can be obtained.
		get { return CharacterModel == null ? 1 : CharacterModel.AspectRatio; }
	}

	public CharacterModel CharacterModel
	{
		get
		{
			// Fetched lazily from the pool; with no GameManager, for example in edit mode, it
			// stays null.
			if (characterModel == null && GameManager.Instance != null)
			{
				characterModel = GameManager.Instance.Pool.GetCharacter(CharacterName);
			}

			return characterModel;
		}
		set
		{
			characterModel = value;
		}
	}

	public override Bounds GetBounds()
	{
		return GetComponent<BoxCollider2D>().bounds;
	}

	public float LevelScaleFactor = 1.0f;
	[TooltipAttribute("set true, to fix 'SWH-460, Kitty außen | Brief liegt auf der Assetleiste' no go zone at bottom was ignored")]
	public bool preventCharacterFromDraggedToLow = true;

	/// <summary>
	/// OnDrag clamps the drag position's y to this value when the flag is set, so y -2 becomes
	/// -1.3.
	/// </summary>
	private float preventCharacterFromDraggedToLowYBorder = -1.3f;

	private Smile smile;
	/// <summary>
	/// On first access, finds the Smile behaviour on the Animator and gives it a TweenRunner bound
	/// to this component; if none is found, the lookup repeats on each access.
	/// </summary>
	private Smile Smile
	{
		get
		{
			if (smile == null)
			{
				smile = Animator.GetBehaviour<Smile>();

				if (smile != null)
				{
					smile.runner = new TweenRunner<FloatTween>();
					smile.runner.Init(this);
				}
			}

			return smile;
		}
	}
	/// <summary>
	/// Without a model, Start returns before creating the event, reading the Animator or hooking
	/// the tutorial.
	/// </summary>
	private void Start() {
		if (CharacterModel == null)
			return;

		if (OnDragStartAction == null)
			OnDragStartAction = new UnityEngine.Events.UnityEvent();

		// The model's Animator, if it has one, replaces the one assigned in the inspector.
		if (CharacterModel.GetComponent<Animator>() != null)
			Animator = CharacterModel.GetComponent<Animator>();

		StartPosition = transform.position;
		CharacterModel.gameObject.SetActive(true);

		CharacterModel.Init();
		// Writing through sharedMaterial changes the material asset itself, so every renderer
		// sharing it sees this texture.
		GetComponent<SpriteRenderer>().sharedMaterial.SetTexture("_RenderTexture", CharacterModel.Rt);
		characterModel.SetCharacterScript(this);

		if (Tutorial != null) {
			// Sprite ids are refreshed whenever the tutorial prepares its next step.
			Tutorial.OnPrepareNextTutorial += UpdateTutorialSpriteIds;
		}
	}

	/// <summary>
	/// For food, drink and star in turn: unbind the cached UI, look it up again through the content
	/// bar, rebind it and pass its current sprite id to the Tutorial. Unbinding first stops the
	/// handler from being added twice, because its own event calls it again. Any exception ends the
	/// whole update, so the remaining items are skipped.
	/// </summary>
	private void UpdateTutorialSpriteIds() {
		try {
			if (foodUi != null) {
				foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
			}
			// The item UI component is expected on the first child of the object the content bar
			// returns.
			foodUi = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(itemConfigForFood).transform.GetChild(0).GetComponent<FoodUI>();
			if (foodUi != null) {
				int foodId = foodUi.ActiveFood;
				foodUi.OnPostClickOrItemSpriteChanged += UpdateTutorialSpriteIds;
				Tutorial.SetSpriteId(foodTutorialType, foodId);
			}



			if (drinkUi != null) {
				drinkUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
			}
			drinkUi = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(itemConfigForDrink).transform.GetChild(0).GetComponent<DrinkUI>();
			if (drinkUi != null) {
				int drinkId = drinkUi.activeDrink;
				drinkUi.OnPostClickOrItemSpriteChanged += UpdateTutorialSpriteIds;
				Tutorial.SetSpriteId(drinkTutorialType, drinkId);
			}



			if (starUi != null) {
				starUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
			}
			starUi = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(itemConfigStarPlanet).transform.GetChild(0).GetComponent<StarUI>();
			if (starUi != null) {
				int starId = starUi.ActiveSprite;
				starUi.OnPostClickOrItemSpriteChanged += UpdateTutorialSpriteIds;
				Tutorial.SetSpriteId(starTutorialType, starId);
			}
		} 
		catch(System.Exception e) {
			e.ToString();
		
		}
		
	}

	public override void OnDrag(Vector2 position) {
		// Only y is clamped; x passes through unchanged.
		if (preventCharacterFromDraggedToLow && position.y < preventCharacterFromDraggedToLowYBorder) {
			position = new Vector2(position.x, preventCharacterFromDraggedToLowYBorder);
		}
		base.OnDrag(position);
	}



	/// <summary>
	/// Removes every handler this character added, so destroyed instances are no longer called by
	/// the tutorial or the item UIs.
	/// </summary>
	private void OnDestroy() {
		if (Tutorial != null) {
			Tutorial.OnPrepareNextTutorial -= UpdateTutorialSpriteIds;
		}

		if (foodUi != null) {
			foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
		}
		if (drinkUi != null) {
			drinkUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
		}
		if (starUi != null) {
			starUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialSpriteIds;
		}
	}

	/// <summary>
	/// Acts only when a drag starts: it stops walking, clears the fall pose, sets Grab and plays
	/// HUI.
	/// </summary>
	private void UpdateAnimation() {
		if (IsDragging) {
			ResetMovement();
			Animator.SetFloat("FallDown", 0f);
			Animator.SetBool("Grab", true);
			Animator.SetTrigger("grabbing");
			SayHui();
		} else {
		}
	}

	public void ResetMovement() {
		// -1 makes the next MoveOnPath look up the nearest point again.
		pathIndex = -1;
		if (MoveRoutine != null) {
			StopCoroutine(MoveRoutine);
			// Walk is cleared only when a move routine has ever been started.
			Animator.SetBool("Walk", false);
		}

		// Rotation and look direction are reset whether or not the character was moving.
		transform.rotation = Quaternion.Euler(Vector3.zero);
		CharacterModel.SetLookDirection(CharacterModel.DefaultLookDirection);
	}

	/// <summary>
	/// Starts smiling
	/// </summary>
	public void Smiling() {
		if (Smile != null)
			Smile.Smiling = true;
	}


	/// <summary>
	/// time is in seconds until StopSmiling runs.
	/// </summary>
	public void Smiling(float time = 2.0f )
	{		
		if (Smile != null)
		{
			Smile.Smiling = true;
			// A later smile replaces the pending stop of an earlier one.
			CancelInvoke("StopSmiling");
			// For example, Smiling(1.5f) followed by Smiling(2f) one second later keeps the smile
			// until three seconds after the first call.
			Invoke("StopSmiling" , time);
		}
	}

	public void StopSmiling()
	{	
		if (Smile != null)
			Smile.Smiling = false;
	}

	protected override void PlaceCharacter(Vector2 position)
	{
		base.PlaceCharacter(position); 
	}

	public override void OnPointerDown(Vector2 position)
	{

		if (OnDragStartAction != null)
			OnDragStartAction.Invoke();

		// Cleared so that a fall pose does not remain while the character is held.
		Animator.SetFloat("FallDown", 0f);
		base.OnPointerDown(position);
	}
	public override void OnPointerUp(Vector2 position)
	{
		base.OnPointerUp(position);
	}

	protected override void BeginFallDown()
	{
		Animator.SetBool("Grab", false);
		base.BeginFallDown();
	}

	protected override void FinishFallDown()
	{
		base.FinishFallDown();
	}

	public override void FallDown(float distance)
	{
		// Distances above 1 evaluate the curve at 1.
		Animator.SetFloat("FallDown", FallDownAnimation.Evaluate(Mathf.Clamp01(distance)));
		base.FallDown(distance);
	}
	
	public override void OnDrop(Element gameObject) {

		// The model's Jump bool marks the character busy. Busy suppresses the taste reaction and
		// IDropEffect, but tutorial marking, BeginEat and base.OnDrop still run.
		bool IsBusy = false;

		if (characterModel.Animator.GetBool("Jump")) {
			IsBusy = true;
		}

		if (gameObject is IamEatable) {
			if (foodTutorialType != TutorialConfig.TutorialType.Nothing) {
				if (Tutorial.activeTutorialManager == null) {
					Debug.LogWarning("no tutorial manager for " + gameObject.name + " , can't save tutorial used");
				} else {
					Tutorial.activeTutorialManager.UseTutorialElement(foodTutorialType, true);
				}
			}

			if (IsBusy == false) {
				// The taste is passed to ReactState before the React trigger fires, so the
				// reaction state can read it.
				React(((IamEatable)gameObject).GetTaste()); 
				Animator.SetTrigger("React");

			} else {
				Debug.Log("ignore eatable reaction , character is busy");
			}

			((IamEatable)gameObject).BeginEat();        
		}

		
		if (IsBusy == false) {
			//Character Effekt
			if (gameObject is IDropEffect) {
				((IDropEffect)gameObject).Effect(this);
			}
		} else {
			Debug.Log("ignore element drop , character is busy");
		}


		base.OnDrop(gameObject);
	}

	
	/// <summary>
	/// handels the received state to play audio files defined in CharacterStateSounds
	/// </summary>
	/// <param name="stateType">the state which may occurs for this character. implemenation for reacting at this state is done here</param>
	/// <param name="loop">if the sound should repeat after end</param>
	public void HandelAudioFor(CharacterStateSound.StateAudioType stateType, bool loop) {
        string soundKey = null;

        // The enum name is the key looked up in this character's AudioReference.
        soundKey = stateType.ToString();

        switch (stateType)
        {
            case CharacterStateSound.StateAudioType.sip:
                if (drinkTutorialType != TutorialConfig.TutorialType.Nothing) {
                    if (Tutorial.activeTutorialManager == null) {
                        Debug.LogWarning("no tutorial manager for " + gameObject.name + " , can't save tutorial used");
                    } else {
                        Tutorial.activeTutorialManager.UseTutorialElement(drinkTutorialType, true);
                    }
                }
                break;

			
			// A clap started by TriggerConfirmation spawns its particles when its sound state
			// arrives.
			case CharacterStateSound.StateAudioType.clap:
				if (mustShowConfirmationParticlesOnNextClap) {
					ShowConformationParticles();
				}
				break;
            default:
                break;
        }

        if (soundKey != null)
        {
            PlayCharacterSound(soundKey, loop);
        }
        else
        {
            Debug.LogWarning("HandelAudioFor " + stateType + " failed, soundKey is null, can't trigger character sound");
        }
    }

    /// <summary>
    /// Calls HandelAudioFor after delay seconds once the coroutine is started.
    /// </summary>
    private IEnumerator HandelAudioDelayedCoroutine(float delay, CharacterStateSound.StateAudioType stateType, bool loop) {
        yield return new WaitForSeconds(delay);
        HandelAudioFor(stateType, loop);
    }

    protected override void EnableTutorialOnPointerUp()
    {
        // Tutorials are re-enabled only while the character is parented to baseParent.
        if (transform.parent == baseParent)
        {
            base.EnableTutorialOnPointerUp();
        }
    }

    public bool PlayRndCharacterSound(AudioClip[] clips, bool loop = false) {
        if (clips == null || clips.Length <= 0)
        {
            Debug.LogWarning("PlayRndCharacterSound failed, given clips array is null or empty");
            return false;
        }

        // Random.Range with ints excludes the upper bound, so every index is valid.
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        return PlayCharacterSound(clip, loop);
    }

    public bool PlayCharacterSound(AudioClip clip, bool loop = false)
    {
        if (clip == null)
            return false;

        // The third argument is true for one-shot sounds and false for looping ones.
        AudioEffectManager.AudioEffect effect = Singleton<AudioEffectManager>.Instance.PlayAudioEffect(clip, loop, loop?false:true);		
		// A new looping effect stops the previously tracked one and takes its place; one-shot
		// sounds never change effectLast.
		if (loop && effect != effectLast) {
			StopLoopingAudio();
			effectLast = effect;
		}
        return true;
    }

    public bool PlayCharacterSound(string soundKey, bool loop = false)
    {
        AudioClip clip = GetAudioClip(soundKey);

        return PlayCharacterSound(clip, loop);
    }

    public void StopLoopingAudio()
    {
        // Stops the tracked effect only if it is looping.
        if (effectLast != null && effectLast.Loop)
        {
            effectLast.Stop();
        }
    }

    /// <summary>
    /// Returns null when the character has no audio reference, and PlayCharacterSound then returns
    /// false.
    /// </summary>
    private AudioClip GetAudioClip(string soundKey) {
        var audioReference = GetCharacterAudioReference(CharacterName);
        if (audioReference == null)
        {
            Debug.LogWarning("no audio reference available for character " + CharacterName);
            return null;
        }
        return audioReference.GetAudioClip(soundKey);
    }

    public static AudioReference GetCharacterAudioReference(Character.CharacterNames CharacterName) {
     return   AudioReference.GetCharacterReferences(CharacterName);
    }

    /// <summary>
	/// Reactions to eatable Items
	/// </summary>
	/// <param name="reaction"></param>
	public void React(FoodType.FoodTaste reaction) {
		// The taste name is lowercased for ReactState; the "yukkly" code also closes the model's
		// eyes.
		var reactCode = reaction.ToString().ToLower();
		var reactState = Animator.GetBehaviour<ReactState>();
		if (reactState == null) {
			Debug.LogWarning("<color=red>React failed</color>, character is missing reactState component");
			return;
		}

		reactState.Set(reactCode);
		if (reactCode == "yukkly" && CharacterModel.Eyes != null)
		{
			CharacterModel.Eyes.SetBool("closed", true);
		}
	}
	
    /// <summary>
	/// Visitor enter the level and spawns the gift
	/// </summary>
	public void MoveIn() {
		// The model turns to 95.17 degrees about y while carrying; RotateBack later turns it to
		// 180.
		CharacterModel.transform.rotation = Quaternion.Euler(0,95.17f,0);

		ActiveGifT = GameObject.Instantiate(GiftPrefab, Level.transform);
		// Registered with the level's sorting manager so the gift is depth-sorted with the other
		// elements.
		Level.GetComponent<SortingComponentManager>().SortingComponents.Add(ActiveGifT.GetComponent<SortingComponent>());
		ActiveGifT.GetComponent<SortingComponent>().enabled = true;
		ActiveGifT.GetComponent<SortingComponent>().AddToManager();

		// As a child of the character, the anchor moves with it, so the gift travels along.
		var t = new GameObject("GiftAnchor");
		t.transform.SetParent(transform);
		t.transform.localPosition = GiftPositionOffset;
		ActiveGifT.GetComponent<Gift>().TransportAnchor = t;

		// Gift keeps the carrying pose until PlaceGift clears it.
		Animator.SetBool("Gift", true);
	}

	public void PlaceGift() {
		Animator.SetBool("Gift", false);
		// RotateBack starts half a second later, after the gift has been released.
		Invoke("ResetRotationAfterGift", 0.5f);
		ActiveGifT.GetComponent<Gift>().DropDown(Level.VisitorGiftPlace);

		// Destroys every child named GiftAnchor, including any left over from repeated MoveIn
		// calls.
		foreach (Transform t in transform) {
			if (t.name == "GiftAnchor") {
				Destroy(t.gameObject);
			}
		}

		GetComponent<SortingComponent>().IsNested = false;
		ActiveGifT = null;
		DisableInput = false;
	}

	/// <summary>
	/// Turns from 95.17 to 180 degrees over 0.4 s; at 0.2 s the angle is about 137.6. The final
	/// line sets exactly 180 because the loop can end before the lerp reaches 1.
	/// </summary>
	private IEnumerator RotateBack() {
		float time = 0.0f;
		float duration = 0.4f;

		var start = 95.17f;
		var stop = 180;
		while (time < duration) {
			float t = Mathf.Lerp(start, stop, time / duration);
		
			time += Time.deltaTime;

			CharacterModel.transform.rotation = Quaternion.Euler(0, t, 0);
			yield return null;
		}

		CharacterModel.transform.rotation = Quaternion.Euler(0, 180, 0);
		yield return null;

	}

	private void ResetRotationAfterGift() {
		StartCoroutine("RotateBack");

	}

	/// <summary>
	/// Uses the first entry with this name; an unknown name returns the bare position.
	/// </summary>
	public Vector3 GetOffset(string Name) {
		OffsetPositionPoints p = OffsetPoints.FirstOrDefault(x => x.Name == Name);

		if (p == null) {
			return transform.position;
		}

		return transform.position + p.OffsetPosition;
	}

	#region moveablen & Path Behavior

	/// <summary>
	/// Gets a random path point and moves to this point
	/// </summary>
	public void Move() {
		// Without a path, nothing moves.
		if (Level.MoveablePath != null) {
			var p = Level.MoveablePath.GetComponent<FindNearestPointOnPath>();

			// On the first move pathIndex is -1, so -1 is passed and MoveOnPath finds the nearest
			// point itself.
			int i = pathIndex;
			if (pathIndex != -1) {
				// at least 3 points away, or as far as a short path allows
				while (Mathf.Abs(i - pathIndex) < Mathf.Min(3, Mathf.Max(pathIndex, p.Points.Length - 1 - pathIndex)))
				{
					// With 10 points and pathIndex 8, the bound is Min(3, Max(8, 1)) = 3, so picks
					// are redrawn until i is at most 5.
					i = Random.Range(0, p.Points.Length);
				}
			}

			// Kept so that ResetMovement can stop the walk.
			MoveRoutine = MoveOnPath(i);
			StartCoroutine(MoveRoutine);
		}
	}

	protected override void LateUpdate() {
		base.LateUpdate();
	}

	//PFAD
	private IEnumerator MoveOnPath(int index) {
		// diff is start minus target: from 2 to 6, diff is -4 and the steps visit 3, 4, 5 and 6.
		var diff = pathIndex - index;
		var path = Level.MoveablePath.GetComponent<FindNearestPointOnPath>();

		// With an unknown position, the start becomes the nearest point and diff 1 takes one step
		// down, so nearest 4 walks to point 3, clamped at 0.
		if (pathIndex == -1) {
			pathIndex = path.FindNearestPoint(PivotPoint);
			diff = 1;
		} 
		int newIndex = 0;
		for (int i = 1; i <= Mathf.Abs(diff); i++) {
			newIndex = (int)(pathIndex-Mathf.Sign(diff)*i);
			if (newIndex < 0) {
				newIndex = 0;
			}

			IEnumerator moveToPoint = MoveToPoint(path.Points[newIndex]);
			// MoveToPoint is stepped manually inside this coroutine, so stopping MoveRoutine also
			// stops the step in progress.
			while (moveToPoint.MoveNext()) {
				yield return null;
			}
			yield return null;
		}
		// pathIndex changes only once every step is done.
		pathIndex = newIndex;
		CharacterModel.MoveFinish();
		CharacterModel.SetLookDirection(CharacterModel.LookDirection.Down);
		yield return null;
	}

	/// <summary>
	/// Faces along the dominant axis of the move; an exact tie faces Down.
	/// </summary>
	private IEnumerator MoveToPoint(Vector2 position) {
		var dirP = position - PivotPoint.XY();
		if (Mathf.Abs(dirP.x) > Mathf.Abs(dirP.y)) {
			CharacterModel.SetLookDirection(dirP.x > 0 ? CharacterModel.LookDirection.Right : CharacterModel.LookDirection.Left);
		} else if (Mathf.Abs(dirP.x) < Mathf.Abs(dirP.y)) {
			CharacterModel.SetLookDirection(dirP.y > 0 ? CharacterModel.LookDirection.Up : CharacterModel.LookDirection.Down); ;
		} else {
			CharacterModel.SetLookDirection(CharacterModel.LookDirection.Down);
		}     

		// Moves 0.8 units per second until within 0.05 of the target.
		while (Vector2.Distance(PivotPoint, position) > .05f) {
			PivotPoint = Vector3.MoveTowards(PivotPoint, position, Time.deltaTime * .8f);
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// -1 means the position on the path is unknown.
	/// </summary>
	private int pathIndex = -1;
	#endregion
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}
}
