/*
 * Drives a bathtub scene element. Dropping a character seats it at Anchor, one sorting step behind
 * the tub, until its placement changes, the level cleans up or ResetCharacter runs; removal fires
 * a shake trigger, and the matching animator state event spawns shake particles. A prepared bath
 * additive recolours every water sprite once it finishes falling, spawns colour and optional epic
 * particles with audio, and fades back to the default colour after colorStaysDuration. The barrel
 * and warm/cold OnOff toggles drive foam wash-off and cold-water sounds for a seated character.
 * isBusy, set while seated, blocks a second seating.
 */
using System.Collections.Generic;
using UnityEngine;

public class Badewanne : Element
{
    #region VARIABLES
    [Header("character interaction")]
    [SerializeField]
    private Transform Anchor;
    [SerializeField]
    private Transform ResetAnchor;
    /// <summary>
    /// Last seated character; it is kept after removal, so HasCharacter, not a null check, tells
    /// whether one is seated.
    /// </summary>
    private Character character = null;
    private bool HasCharacter = false;



    [Tooltip("allow character to reacts, when dragged of water - shake head, etc. ")]
    [SerializeField]
    private string characterAnimatorShakeTrigger = "Shake";
    [Tooltip("provide trigger id for shake state, defined in animator of character in state for shaking in 'OnStateTrigger' component")]
    [SerializeField]
    private int TRIGGER_ID_SHAKE_ANIMATION = 61;

    [Tooltip("provide partcile to be spawned when character shakes head")]
    [SerializeField]
    private GameObject shakeParticlePrefab;
    /// <summary>
    /// Current shake particle instance, parented to the character; it is replaced on each shake and
    /// destroyed on level cleanup.
    /// </summary>
    private GameObject shakeParticles;


    [Tooltip("used to check if doody is hit by water, and if so, must clean off foam...")]
    [SerializeField]
    private OnOff FassOnOffScript;
    [SerializeField]
    private Level levelToTriggerClothChange;
    [SerializeField]
    private bool changeClothToBathStuff = true;
    [SerializeField]
    private string ClothSetupBathroom = "Badehose";
    [SerializeField]
    private string[] AccesoirsToActivate = new string[] { "Badehose" };


    //dododyColdWater
    [Tooltip("provide reference to warm water control, allow doody react to cold water")]
    [SerializeField]
    private OnOff warmColdOnOff;

    [Tooltip("provide sounds for doody when water changes to cold")]
    [SerializeField]
    private AudioClip[] soundDoodyColdWaterReactions;
    [Tooltip("provide sounds for placing dooy in the bathtube")]
    [SerializeField]
    private AudioClip[] soundPlaceDoodyIntoWaterSplash;


    /// <summary>
    /// True from SetCharacter until RemoveCharacter; SetCharacter ignores calls while it is set.
    /// </summary>
    private bool isBusy = false;
    /// <summary>
    /// Cleared on removal, so the model rotation is captured again on the next seating.
    /// </summary>
    private bool originalRotationSaved = false;
    private Quaternion originalCharacterModelRotation;


    [Tooltip("remember current color, changeable with 'Badezusatz'")]
    private int colorId = 0;
    [Tooltip("provide ervery sprite renderer needed to change water color")]
    [SerializeField]
    private SpriteRenderer[] waterPartsToColor;

    /// <summary>
    /// Colour of the first water sprite at Awake; it is the fade-back target, and its alpha is kept
    /// for every target colour.
    /// </summary>
    private Color defaultWaterColor;

    [Tooltip("how long the water shall need to take on a new color")]
    [SerializeField]
    private float colorSpeed = 1.2f;

    [Tooltip("how long the water shall keep a special color, before returning to default color")]
    [SerializeField]
    private float colorStaysDuration = 10f;

    [Tooltip("provide position to spawn color bubbles to indicate 'badezusatz' effect, when some is dropped into water")]
    [SerializeField]
    private Transform placeHolderColorParticle;

    [Tooltip("define where shall the  epic particles effect be spawned")]
    [SerializeField]
    private Transform epicBathtbeParticleSpawnPlaceholder;

    private PlayAudio playAudioForEpicEffect;
    private ItemConsumable currentBadezusatz;
    private BadezusatzUI.VariantSetup currentVariantSetup;


    private GameObject currentBathParticles;
    /// <summary>
    /// Last state reported by the barrel toggle; read on every foam refresh and at level cleanup.
    /// </summary>
    private bool fassRainOn = false;
    /// <summary>
    /// Epic particle instances spawned per additive drop; ClearAllParticles removes only the
    /// entries without AutoDestroy.
    /// </summary>
    private List<GameObject> epicParticlesList = new List<GameObject>();
    #endregion VARIABLES

    /// <summary>
    /// drop character to badwanne
    /// </summary>
    /// <param name="element"></param>
    public override void OnDrop(Element element)
    {
        // Only characters are seated; every dropped element still goes through the base drop
        // handling afterwards.
        if (element is Character)        
            SetCharacter((Character)element);
        

        base.OnDrop(element);
    }

    /// <summary>
    /// Static, so shared by every bathtub instance; it only numbers the start-level log lines,
    /// beginning at 0 because of the post-increment.
    /// </summary>
    private static int startLevelCount = 0;
    private void Awake()
    {
        // Without a first water sprite the default colour stays unset, and the colouring feature
        // cannot work.
        if (waterPartsToColor != null && waterPartsToColor.Length > 0 && waterPartsToColor[0] != null)
        {
            defaultWaterColor = waterPartsToColor[0].color;
        }
        else
        {
            Debug.LogWarning("waterPartsToColor not set, please fix inspector setup to allow coloring feature / 'Badezusatz' with " + gameObject.name);
        }
            

        if (changeClothToBathStuff)
        {
            // Removing before adding keeps one subscription per handler; levelToTriggerClothChange
            // must be assigned whenever changeClothToBathStuff is on.
            levelToTriggerClothChange.StartLevel -= OnStartLevel;
            levelToTriggerClothChange.StartLevel += OnStartLevel;
           
            
            levelToTriggerClothChange.CleanUp -= OnLevelCleanup;
            levelToTriggerClothChange.CleanUp += OnLevelCleanup;
        }
    }

   
    /// <summary>
    /// Only stores the additive and its variant; colouring starts later, when the consumable raises
    /// OnFinishFallDown, and uses whichever variant was stored last.
    /// </summary>
    public void OnBadezusatzPrepared(ItemConsumable consumable, BadezusatzUI.VariantSetup variantSetup)
    {
        Debug.Log("<color=magenta>OnBadezusatzPrepared</color> sprite:" + variantSetup.sprite);
        currentVariantSetup = variantSetup;
        currentBadezusatz = consumable;
        // the additive's variant index, handed over on the consumable (BadezusatzUI)
        colorId = consumable.customIntA;
        consumable.OnFinishFallDown += OnCurrentBadezusatzDropped;
    }

 
    /// <summary>
    /// event, signaling badezusatz object is dropped, need to color water
    /// </summary>
    private void OnCurrentBadezusatzDropped()
    {
        Debug.Log("<color=magenta>OnCurrentBadezusatzDropped</color> ");
        // Stop and start both use the string overloads, which StopCoroutine by name needs in order
        // to match. This cancels a running fade or a pending fade-back, so only one colour change
        // runs at a time.
        StopCoroutine("ColorWaterCoroutine");
        StartCoroutine("ColorWaterCoroutine", true);
       
      
    }

    /// <summary>
    /// change bath water color, either using badezusatz color, or back to default
    /// </summary>
    /// <param name="useBadezusatzColor">yes, use bad color, false, return to default bath color</param>
    /// <returns></returns>
    private System.Collections.IEnumerator ColorWaterCoroutine(bool useBadezusatzColor)
    {
        Debug.Log("ColorWaterCoroutine useBadezusatzColor: " + useBadezusatzColor);
        // Fading back to the default needs no additive, so only a fade-in without one aborts.
        if (currentBadezusatz == null && useBadezusatzColor)
        {
            Debug.LogWarning("ColorWaterCoroutine failed , currentBadezusatz is null");
            yield break;
        }
        Color colorStart = this.defaultWaterColor;
        Color colorTarget = this.defaultWaterColor;
        if (waterPartsToColor != null && waterPartsToColor.Length > 0 && waterPartsToColor[0] != null)
        {
            colorStart = waterPartsToColor[0].color;
            if (useBadezusatzColor)
                colorTarget = currentVariantSetup.color;
            else
                colorTarget = defaultWaterColor;

           
        }
        else
        {
            Debug.LogWarning("waterPartsToColor not set, please fix inspector setup to allow coloring feature / 'Badezusatz' with " + gameObject.name);
        }
        yield return new WaitForSeconds(0.35f);


        // The previous colour-bubble instance is destroyed on every run, so fading back also
        // removes it.
        ClearBathColorParticles();
        if (useBadezusatzColor)
        {
           
            
            
            // Spawned at placeHolderColorParticle, or at the tub itself when no placeholder is
            // set; the epic effect below follows the same rule.
            currentBathParticles = Instantiate(currentVariantSetup.particlePrefab);

            if (placeHolderColorParticle == null)
                currentBathParticles.transform.position = transform.position;
            else
                currentBathParticles.transform.position = placeHolderColorParticle.position;


  
            GameObject epicParticlesPrefab = currentVariantSetup.epicParticlePrefab;
            if (epicParticlesList == null)
                epicParticlesList = new List<GameObject>();

            // The epic effect is optional per variant; its audio plays through the lazily created
            // PlayAudio child.
            if (epicParticlesPrefab != null)
            {

                var go = Instantiate(epicParticlesPrefab);
                epicParticlesList.Add(go);
                if (epicBathtbeParticleSpawnPlaceholder == null)
                    go.transform.position = transform.position;
                else
                    go.transform.position = epicBathtbeParticleSpawnPlaceholder.position;


                if(currentVariantSetup.epicParticleAudio == null)
                {
                    Debug.LogWarning("no audio clip prepared for effect, please fix inspector setup for 'BadezusatzUI'");
                }else
                {
                    GetPlayAudioForEpicEffect().AudioClip = currentVariantSetup.epicParticleAudio;
                    GetPlayAudioForEpicEffect().AudioPlay();

                }
                
            }
            else
            {
                Debug.LogWarning("no epicBathtubeParticleEffect set in inspector");
            }


        }

        //need to add alpha
        colorTarget = new Color(colorTarget.r, colorTarget.g, colorTarget.b,defaultWaterColor.a);

        Debug.Log("colorStart: " + colorStart + " colorTarget: " + colorTarget);
        // t climbs from 0 to 1 over colorSpeed / 2 seconds, and SmoothStep eases both ends. With
        // the default 1.2 the fade takes 0.6 s, and at 0.3 s t is 0.5, which gives the exact
        // midpoint colour.
        float t = 0;
        float durationHalf = colorSpeed / 2;
        Color colorTmp = colorStart;
        while (t < 1)
        {
            // deltaTime already follows timeScale; at timeScale 0 it stalls.
            t += Time.deltaTime / durationHalf;
            colorTmp = Color.Lerp(colorStart, colorTarget, Mathf.SmoothStep(0f, 1f, t));
            for (int i = 0; i < waterPartsToColor.Length; i++)
            {
                waterPartsToColor[i].color = colorTmp;
            }
            yield return 0;
        }
        for (int i = 0; i < waterPartsToColor.Length; i++)
        {
            waterPartsToColor[i].color = colorTarget;
        }
        
    
        //script done, let color fade back after a while
        if(useBadezusatzColor)
        {
          

            // The fade-back is a new run started by name, so a newer additive that stops this
            // coroutine during the wait also cancels the pending fade-back.
            yield return new WaitForSeconds(colorStaysDuration);
            Debug.Log("start color back");
            
            StartCoroutine("ColorWaterCoroutine", false);
          

        }
    }


    private void ClearBathColorParticles()
    {
        if(currentBathParticles != null)
        Destroy(currentBathParticles);
    }
  

    private void ClearAllParticles()
    {
        ClearBathColorParticles();
        CleanUpShakeParticles();
        if (epicParticlesList != null && epicParticlesList.Count > 0)
        {
            // Walking backwards lets RemoveAt drop entries without skipping the following one;
            // objects with AutoDestroy are handed to KillNow and stay in the list.
            for (int i = epicParticlesList.Count - 1; i >= 0; i--)
            {
                if (epicParticlesList[i] != null)
                {
                    var autoDestroy = epicParticlesList[i].GetComponent<AutoDestroy>();
                    if (autoDestroy != null)
                    {
                        autoDestroy.KillNow();
                    }
                    else
                    {
                        Destroy(epicParticlesList[i]);
                        epicParticlesList.RemoveAt(i);
                    }

                }
            }            
        }
    }
    /// <summary>
    /// We need to check if player doesn't want to wash dodooy, so quit bath and do other stuff, but wasser keeps plätschern
    /// </summary>

    private void Start()
    {
        // Removing before adding avoids duplicate listeners; both OnOff references must be
        // assigned in the inspector.
        FassOnOffScript.OnToggle.RemoveListener(OnFassRainingChanges);
        FassOnOffScript.OnToggle.AddListener(OnFassRainingChanges);

        warmColdOnOff.OnToggle.RemoveListener(OnWaterTemperatureChanges);
        warmColdOnOff.OnToggle.AddListener(OnWaterTemperatureChanges);
    }
 

    /// <summary>
    /// Reacts only to a switch to cold while a character is seated. Random.Range with ints excludes
    /// the upper bound, so with 3 clips index 0, 1 or 2 is picked.
    /// </summary>
    private void OnWaterTemperatureChanges(bool toCold)
    {
        if(toCold && HasCharacter)
        {
            //play some cold water reactions
            if (soundDoodyColdWaterReactions == null || soundDoodyColdWaterReactions.Length <= 0)
            {
                Debug.LogWarning("no sounds for doody react on cold water, please fix inspector setup for " + gameObject.name);

            }
            else
            {
                int rnd = UnityEngine.Random.Range(0,soundDoodyColdWaterReactions.Length);
                AudioClip clip = soundDoodyColdWaterReactions[rnd];
                if(clip == null)
                {
                    Debug.LogWarning("sound for react on cold water is null, please fix corrupt inspector setup for " + gameObject.name);
                    return;
                }
                Singleton<AudioEffectManager>.Instance.PlayAudioEffect(clip, false, true);
            }
        }
    }
    /// <summary>
    /// Stores the rain state and applies it at once; InvalidateByFassRain also restarts the
    /// periodic refresh.
    /// </summary>
    private void OnFassRainingChanges(bool toOn)
    {
        fassRainOn = toOn;
        InvalidateByFassRain();
    }


    /// <summary>
    /// Waits 1.2 s and calls InvalidateByFassRain, which restarts this coroutine. Once started, the
    /// foam state is reapplied every 1.2 s, whether or not a character is seated.
    /// </summary>
    private System.Collections.IEnumerator InvalidateFoamRegularyCoroutine()
    {
        yield return new WaitForSeconds(1.2f);
        InvalidateByFassRain();
    }

    private void InvalidateByFassRain()
    {

        // Restarting by name keeps a single refresh loop running, however often the rain state is
        // applied.
        StopCoroutine("InvalidateFoamRegularyCoroutine");
        StartCoroutine("InvalidateFoamRegularyCoroutine");


        if (HasCharacter && character != null)
        {
            // While it rains, the hair style is reset on each refresh and the foam is told to wash
            // off; once the rain stops, the foam is told to stop.
            if (fassRainOn)
            {            
                character.CharacterModel.ResetHairStyle();//remoe hair fixing
            }
            SetWashOfFoam(fassRainOn);
        }
    }
    /// <summary>
    /// Needs character to be set; a character without a Seifenschaum child is left alone.
    /// </summary>
    private void SetWashOfFoam(bool washOff)
    {
        var foam = character.transform.GetComponentInChildren<Seifenschaum>();
        if (foam != null)
            foam.SetInRain(washOff);
    }
    /// <summary>
    /// Takes the character from this element's Level, not from levelToTriggerClothChange; the local
    /// variable hides the character field.
    /// </summary>
    private void OnStartLevel()
    {
        Debug.Log("Start Level Badewann: " + startLevelCount++);
        if (changeClothToBathStuff)
        {
            var character = this.Level.ActiveCharacter;
            if(character == null)
            {
                Debug.LogWarning("can't apply clothes for bathroom on level start, no active character found");
                return;
            }
            Debug.Log("<color=magenta>change clothes to bathroom style</color>");
            character.CharacterModel.SetCloth(ClothSetupBathroom);
            if(AccesoirsToActivate != null && AccesoirsToActivate.Length > 0)
            {
                // SetCharacterAccessoire receives the whole array once per entry, so a single
                // entry means one call.
                for(int i = 0; i < AccesoirsToActivate.Length; i++)
                character.CharacterModel.SetCharacterAccessoire(AccesoirsToActivate);
            }
        }
    }
    /// <summary>
    /// Clears the particles and unseats any character. It stops the epic audio, creating its
    /// PlayAudio child if none exists yet, and simulates a click on the barrel's Interaction if
    /// barrel rain is on.
    /// </summary>
    private void OnLevelCleanup()
    {
        ClearAllParticles();
        if (HasCharacter)
        {
            RemoveCharacter();       
        }
        GetPlayAudioForEpicEffect().AudioStop();
        

        if(fassRainOn && FassOnOffScript != null)
        {
            var interaction = FassOnOffScript.gameObject.GetComponent<Interaction>();
            interaction.FakeClick();
        }
    }
    private void CleanUpShakeParticles()
    {
        if(shakeParticles != null)
        {

            UnityEngine.Object.Destroy(shakeParticles);
        }
    }
    /// <summary>
    /// sets character to bathtube, will remoce character if needed
    /// </summary>
    public void SetCharacter(Character character)
    {
        // Calls while isBusy is set are ignored, so a second character cannot replace the seated
        // one.
        if (isBusy)
            return;
        


        // Clears a shake trigger still pending from an earlier removal so it cannot fire while
        // seated.
        character.CharacterModel.Animator.ResetTrigger(characterAnimatorShakeTrigger);

        SetBusy(true);
        // Both this subscription and the OnPlacedChanged one are undone in RemoveCharacter.
        this.Level.CleanUp += RemoveCharacter;

        character.CancelAction();
        character.SetPlaced(true, false);

        this.character = character;

        character.transform.SetParent(Anchor);
        character.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        character.transform.rotation = Anchor.rotation;


        // Subscribing only after SetPlaced keeps this call's own placement change from reaching
        // RemoveCharacter.
        character.OnPlacedChanged += RemoveCharacter;


        // Sorts one step behind the tub's first child SpriteRenderer on the same layer; a tub
        // order of 10 puts the character at 9.
        character.SetLayer(GetComponentInChildren<SpriteRenderer>().sortingLayerName, GetComponentInChildren<SpriteRenderer>().sortingOrder - 1);//-1
        // Scale override held while seated and reset to 0 on removal.
        character.OverrideScaling = 1.28f;

        GetComponent<SortingComponent>().SetDirty();
        HasCharacter = true;

        DisableAnim(true);
        if (!originalRotationSaved)
        {
            originalRotationSaved = true;
            originalCharacterModelRotation = character.CharacterModel.transform.rotation;
        }
        
        character.CharacterModel.SittingBathtube(true);

        // Applies the current rain state to the newly seated character right away.
        InvalidateByFassRain();

        Seifenschaum foam = character.transform.GetComponentInChildren<Seifenschaum>();
        if (foam != null)
            foam.OnSitInBathTube(true);

        if (soundPlaceDoodyIntoWaterSplash != null && soundPlaceDoodyIntoWaterSplash.Length > 0)
            Singleton<AudioEffectManager>.Instance.PlayAudioEffectRnd(soundPlaceDoodyIntoWaterSplash, false, true);
        else
            Debug.LogWarning("no soundPlaceDoodyIntoWaterSplash provided, please fix inspector setup , " + gameObject.name);

        
        SetTutorialElementUsed();
    }

    /// <summary>
    /// Unseats the character, then moves it back under its baseParent at ResetAnchor. It acts on
    /// the last stored character even when none is seated, because removal then returns early.
    /// </summary>
    public void ResetCharacter()
    {
        StopCoroutine("RemoveCharacterDelayedCoroutine");
        RemoveCharacter(false);
        this.character.transform.SetParent(character.baseParent);
        this.character.transform.position = ResetAnchor.position;
        this.character.GetComponent<SortingComponent>().IsNested = false;
    }

    /// <summary>
    /// Parameterless overload used for the Level.CleanUp subscriptions.
    /// </summary>
    private void RemoveCharacter()
    {
        RemoveCharacter(false);
    }

    /// <summary>
    /// remove chharacte from bathtube
    /// </summary>
    /// <param name="senseless"></param>
    private void RemoveCharacter(bool senseless)
    {
       
      // Makes repeated removals no-ops, for example a level cleanup after OnPlacedChanged has
      // already unseated the character.
      if (!HasCharacter)
            return;

        this.Level.CleanUp -= RemoveCharacter;
        HasCharacter = false;

        character.OverrideScaling = 0;


        character.OnPlacedChanged -= RemoveCharacter;
        
        character.GetComponent<SortingComponent>().IsNested = false;

        //Fettdusch
        SetWashOfFoam(false);

        character.CharacterModel.SittingBathtube(false);
        character.ResetMovement();
        DisableAnim(false);
        originalRotationSaved = false;


        // Resetting before setting drops any stale trigger, so the shake starts from a fresh
        // trigger when the character leaves the tub.
        character.CharacterModel.Animator.ResetTrigger(characterAnimatorShakeTrigger);
        character.CharacterModel.Animator.SetTrigger(characterAnimatorShakeTrigger);
        OnStateListener onState = character.CharacterModel.GetComponent<OnStateListener>();
        if(onState != null)
        {
            // Re-adding after removal keeps one listener; it stays subscribed after the shake.
            onState.OnState.RemoveListener(OnCharacterAnimationState);
            onState.OnState.AddListener(OnCharacterAnimationState);
        }
        else
        {
            Debug.LogWarning("character is missing state listener, can't listen for shale animation enter venet, can't show shake particles");
        }

        Seifenschaum foam = character.transform.GetComponentInChildren<Seifenschaum>();
        if (foam != null)
            foam.OnSitInBathTube(false);

        SetBusy(false);
    }

    private void OnCharacterAnimationState(bool stateEnter, int triggerID)
    {
        if(stateEnter)
        {
            if(triggerID ==TRIGGER_ID_SHAKE_ANIMATION)//59 dsash shake 55 when anim finshed...
            {
                OnShakeAnimationPlayed();
            }
        }
    }

    private void OnShakeAnimationPlayed()
    {
        if (shakeParticlePrefab != null)
        {
            // Any earlier shake particles are destroyed first; the new ones follow the character
            // as its child.
            CleanUpShakeParticles();
            shakeParticles = Instantiate(shakeParticlePrefab);
            shakeParticles.transform.position = character.transform.position;
            shakeParticles.transform.parent = character.transform;
        }
    }
    private void SetBusy(bool toBusy)
    {
        isBusy = toBusy;
    }

    public void InvalidateSortOrder()
    {
        SortingComponent sorting = gameObject.GetComponent<SortingComponent>();
        if (sorting != null)
            sorting.SetDirty();
    }

    public override void OnPointerDown(Vector2 position)
    {
        base.OnPointerDown(position);
        if (isBusy) return;

    }

    public override void OnPointerUp(Vector2 position)
    {
        base.OnPointerUp(position);

    }

    /// <summary>
    /// obsolte
    /// </summary>
    /// <param name="on"></param>
    void DisableAnim(bool on)
    {

    }
 
    public int GetCurrentColorId() { return colorId; }
    public bool IsHasCharacter() { return HasCharacter; }


    /// <summary>
    /// Creates the PlayAudio child on first use and reuses it afterwards.
    /// </summary>
    private PlayAudio GetPlayAudioForEpicEffect()
    {
        if(playAudioForEpicEffect == null)
        {
            GameObject go = new GameObject();
            go.name = "AudioForEpicEffect";
            go.transform.SetParent(transform);
            playAudioForEpicEffect = go.AddComponent<PlayAudio>();
        }
        return playAudioForEpicEffect ;

    }
}
