using System.Collections;
using UnityEngine;

/// <summary>
/// Item used on the active character: it plays a trigger, shows an accessory, spawns particles and
/// extras, and stops on character drag, on level cleanup, or after TimeToDestroy.
/// </summary>
public class ItemEffectCharacter : PLaceableItem
{

    [Header("Effect Character Setup")]
    [Tooltip("allow displaying some hidden item on the character model, if not already done by animation (started by trigger, see below) Keep empty if no accesoir inn 3d Character shall be displayed.")]
    [SerializeField]
    string accessoireName= "Kamm";


    [Tooltip("allow activating special accesoirs")]
    [SerializeField]
    bool showAccesoirOnEfectStart=true;
    [Tooltip("provide some delay in case animation does not handle item correctly on animation start")]
    [SerializeField]
    float DelayAccesoirVisibility=0.2f;

    [Tooltip("hide accesoir when done with effect")]
    [SerializeField]
    bool hideAccesoirAfterEffect=true;

    [Tooltip("effect will be removed after some time")]
    [SerializeField]
    float TimeToDestroy=2.0f;


    [Tooltip("when user grabs character, effect shall be stopped, accesoir will be hidden etc.")]
    [SerializeField]
    bool skipEffectOnCharacterDrag = true;


    [Header("Spawn extras")]
    [Tooltip("allow disable/enable feature without removing all configurated extras")]
    [SerializeField]
    bool useSpawnExtras;
    [Tooltip("allow providing some objects to be spawn, when item is used on character")]
    [SerializeField]
    SpawnExtra[] spawnExtras;

    [System.Serializable]
    public class SpawnExtra
    {
        public GameObject prefab;
        public bool parentAboveCharacter;
        public int parentAboveCharacterSteps;
        public bool placeAtCharacterPosition=true;
        public Vector3 placeAtCharacterPositionOffset = Vector3.zero;

        [Tooltip("true will place spawned object under character, so it will move with it. false will just spawn object, character can be moved without spawned object")]
        public bool parentBelowCharacter=true;
        public bool allowOnlyOneInstance = true; 
    }








    [Tooltip("trigger animation on chracter like cuddle with doll")]
    public string TriggerName;

    [Tooltip("optional, show f.ex. flying hearts, etc.")]
    public ParticleSystem ParticleEffectPrefab;
    public Vector2 ParticleOffset;

    [Header("Interaction extras")]
    [Tooltip("allow trigger effect before item is dropped, while dragging")]
    [SerializeField]
    bool reactWhenDraggedOtherCharacter;

    bool swipeItemOnCharacter;

    Character characterForEffect;

    private bool effectRuns;


    CharacterModel.CharacterAccessoire accessoire;


    Level activeLevel;
   
    [Tooltip("allows to stop sounds given by id to stop, when effect is aborted, f.ex. for accordeon when level switches, sound must also stop")]
    [SerializeField]
    string[] stopEffectStopAudioEffectExtra;



    [Header("Special animation Conditions")]
    [Tooltip("allow defining extra conditions, f.ex. to prevent accordeon usage when character is jumping in trampolin")]
    [SerializeField]
    CharacterCondition[] characterAnimatorConditions;

    [System.Serializable]
    public class CharacterCondition
    {
        public bool allowIfValueTrue;
        public string animatorBoolName = "Jump";

    }

    [SerializeField]
    bool useForegroundLayerUntilPlaced = true;


    [Tooltip("kill effect when user loads an other level")]
    [SerializeField]
    bool destroyOnLevelCleanup = true;


    ParticleSystem myParticle;
    System.Action<bool> showParticle;



	public override void OnDrag(Vector2 position)
	{

		base.OnDrag(position);

        // The bool makes the effect toggle only on entering or leaving the character's collider,
        // not on every drag frame.
        if (reactWhenDraggedOtherCharacter) //optional extra behaviour, f.ex. drag item on character and apply swipe movement for 
		{

            if (IsActiveCharactrHit())
            {
                if (swipeItemOnCharacter == false)
                {
                    swipeItemOnCharacter = true;
                    // killAfter is false, so a preview made while dragging does not start the
                    // destroy timer.
                    ApplyEffect(false);
                }
            }
            else
            {
                if (swipeItemOnCharacter)
                {
                    swipeItemOnCharacter = false;
                    ApplyEffect(false, false); //stop running effect (set value false below)

                }
            }

            


		}

    }




    protected bool IsActiveCharactrHit()
    {

        
        // Throws if the active character has no BoxCollider2D.
        BoxCollider2D boxCollider2D = Singleton<GameManager>.Instance.ActiveCharacter.GetComponent<BoxCollider2D>();

        if (boxCollider2D.bounds.Contains(this.transform.position))
		{
            return true;

        }

        return false;
    }




    public override void OnPointerUp(Vector2 position)
	{
	   base.OnPointerUp(position);

	}




    protected override void PlaceCharacter(Vector2 position)  //this shall be a consumable who continues after failed dragging
    {
        // A drop back on the UI removes the item without running the effect.
        if (PlacableRect.Contains(position)) //object dropped on UI side, do not start useEffect but destroy
        {
            MyUIItem.RemoveItem();
        }
        else //effect used in scene, we can expect character has been locked already by ui at this state, because we are in use mode
        {
            UseEffect();
        }
    }


    private void UseEffect()
    {




        // Prevents a second effect from stacking on the same item; DestroyAll clears the flag.
        if (effectRuns)
        {
            Debug.LogWarning("effect already runs");
            return;
        }


		characterForEffect = Singleton<GameManager>.Instance.ActiveCharacter;



        //property check on used character, to check conditions provided, f.ex. can not use accordeon on skipping trampoline
        bool preventEffect = false;

        if(characterAnimatorConditions!=null && characterAnimatorConditions.Length>0)
        {
            
            for(int i=0; i<characterAnimatorConditions.Length; i++)
            {
                bool animatorCondition=characterForEffect.CharacterModel.Animator.GetBool(characterAnimatorConditions[i].animatorBoolName);

                // Every condition must match; the first mismatch cancels the effect and destroys
                // the item.
                if(animatorCondition == characterAnimatorConditions[i].allowIfValueTrue)
                {
                    Debug.Log(" condition "+i+" ok '" + characterAnimatorConditions[i].animatorBoolName + "' (must be "+ characterAnimatorConditions[i].allowIfValueTrue + " )");
                }
                else
                {
                    Debug.Log(" condition " + i + " NOT ok '" + characterAnimatorConditions[i].animatorBoolName + "' (must be " + characterAnimatorConditions[i].allowIfValueTrue + " )");

                    preventEffect = true; //stop animator test, prevent effect
                    break; //dont test further condition
                }
            }
        }

        if (preventEffect)
        {
            DestroyAll();
            return;
        }
        effectRuns = true;


        //delay enable of accesorie until letis is drag back by animation
        Level.StopCoroutine("EffectCoroutine");
        // The delay gives the character animation time to take the item before the accessory
        // appears.
        StartCoroutine("EffectCoroutine", DelayAccesoirVisibility);

    }


    private IEnumerator EffectCoroutine(float delay) //wait for animator has draged item back and hide comb there
    {
        yield return new WaitForSeconds(delay);

        ApplyEffect(true);
    }





    void OnLevelCleanup()
    {
        StopEffect();


        if (activeLevel != null)
        {
            activeLevel.CleanUp -= OnLevelCleanup;
        }
    }



    //the generic bool is for killing the effect together with a gameobject 
    void ApplyEffect(bool killAfter, bool setOn =true)
    {

        // Subscribes to the active level only once, the first time this item applies an effect.
        if (activeLevel == null && destroyOnLevelCleanup)
        {
            //test for eventhandler to remove effect on each scene clear event
            activeLevel = Singleton<GameManager>.Instance.LevelManger.ActiveLevel;
            Debug.Log("ApplyEffect ,active level set to " + activeLevel.gameObject.name);
            activeLevel.CleanUp += OnLevelCleanup;
            
        }






        characterForEffect = Singleton<GameManager>.Instance.ActiveCharacter;



        // one particle per item: the drag preview's is replaced by the effect's, and setOn false only removes it
        if (myParticle != null)
        {
            Destroy(myParticle.gameObject);
        }
		if (setOn && ParticleEffectPrefab != null)
		{
            myParticle = Instantiate(ParticleEffectPrefab, characterForEffect.transform);
			myParticle.transform.localPosition = ParticleOffset;
			// Parenting to the character carries over its scale, so the scale is reset to one.
			myParticle.transform.localScale = Vector3.one; //important reset
		}


        
        //refresh the character sorting , it must be backside of character or it will disappear
        characterForEffect.GetComponent<SortingComponent>().SetDirty();








        

        //check which ccessoir shall be made visbile, is trigger not already doing this
        accessoire = Singleton<GameManager>.Instance.ActiveCharacter.CharacterModel.GetAccessoire(accessoireName);

        if (accessoire == null)
        {
            if (string.IsNullOrEmpty(accessoireName) == false)
            {
                Debug.LogWarning("accessoire <color=red>'" + accessoireName + "' not found</color> on active character, please prepare accessoire");
            }

        }
        else
        {
            //effect used when accesoir shal be displayed; one handler per item, removed in DestroyAll
            accessoire.Enable -= showParticle;
            showParticle = x =>
            {

				if (myParticle != null)
				{
                  myParticle.gameObject.SetActive(x); //accesoir= f.ex. mouth harmonica, show effect
			    }
               
              

			};
            accessoire.Enable += showParticle;


            if (showAccesoirOnEfectStart || !setOn)
            {

                EnableCharacterAccessoire.SetAccesoireEnabled(accessoire, setOn);
            }


        }


        if (setOn && string.IsNullOrEmpty(TriggerName) == false)
        {
            characterForEffect.Animator.ResetTrigger(TriggerName);
            characterForEffect.Animator.SetTrigger(TriggerName);
        }






        //listen to character actions, cancel effect when user drags character f.ex.
        characterForEffect.OnDragStartAction.RemoveListener(OnCharacterDraggStart);
        characterForEffect.OnDragStartAction.AddListener(OnCharacterDraggStart);



        if (useSpawnExtras)
        {
            if (spawnExtras == null || spawnExtras.Length <= 0)
            {
                Debug.LogWarning("useSpawnExtras failed, no spawn extras configurated in inspector on item (gameObject:) " + this.gameObject.name);
            }
            else
            {
                //if item is set before use (f.ex. hair brush in wrong hand) , spawns from last item must be reused to place correct version on character
                //if character has allready been swped but reassepted...so these object can not step up to next slot, when roated hairbrish should shot hearths from the brush again, not rayparticle from hand)	
				for (int i = 0; i < spawnExtras.Length; i++)
				{
                    SpawnExtra extra = spawnExtras[i];
					if (extra == null || extra.prefab == null)
					{
                        Debug.LogWarning("spawn extra " + i + " failed, inspector setup corrupt, extra is null or prefab to spawn is null");
                        continue;
                    }                      


                   // With allowOnlyOneInstance, an existing spawn of the same extra is
                   // resumed or paused instead of spawned again.
                   bool allowSpawn=true;
                    //currently just allow 1 spawned object per id
                    //is it overly effiont to check on each effect for previous objects? on the other hand only for extra objects >>>needed

					if (extra.allowOnlyOneInstance)
					{
						ItemEffectCharacterSpawnObj[] spawnedObjects = GameObject.FindObjectsOfType<ItemEffectCharacterSpawnObj>();

						if (spawnedObjects != null && spawnedObjects.Length > 0)
						{
							for (int j = 0; j < spawnedObjects.Length; j++)
							{
								// The id is the index in spawnExtras, so reordering the array
								// changes which existing objects match; another item's extra at
								// the same index is told apart by its prefab's name.
								if (spawnedObjects[j].id == i && spawnedObjects[j].name == extra.prefab.name + "(Clone)")
								{
									if (setOn)
									{
										spawnedObjects[j].OnSpawnedStartEffect(); //reenable old object, it shall be the same effet
									}
									else
									{
										spawnedObjects[j].OnPauseEffect(); //e.g for moving character, particles shall no longer run but object is still there
									}

                                    allowSpawn = false;
                                    break;
                                }
							}
						}
					}

                    //if older object must be spawned, simply reenable the object and move on
                    // to next extra from the list
                    if(allowSpawn==false || !setOn){continue;}

                    GameObject obj = Instantiate(extra.prefab);
                    ItemEffectCharacterSpawnObj spawnObjScript = obj.GetComponent<ItemEffectCharacterSpawnObj>();
                    if(spawnObjScript == null){
                        spawnObjScript = obj.AddComponent<ItemEffectCharacterSpawnObj>();
                    }
                    spawnObjScript.id = i;

                    //parent and positioning

                    if (extra.placeAtCharacterPosition)
                    {
                        //adjust position to center of character or anywhere adjustable
                        obj.transform.position = characterForEffect.transform.position; //we assume pivot is on top center feet
						obj.transform.position += extra.placeAtCharacterPositionOffset;
                    }

                    if (extra.parentBelowCharacter)
                    {
                        obj.transform.SetParent(characterForEffect.transform);
                    }


                    // This runs after parentBelowCharacter and overrides its parent. Each step
                    // moves one level up, e.g. 2 steps puts the object under the character's
                    // grandparent.
                    if (extra.parentAboveCharacter)
                    {
                        obj.transform.SetParent(characterForEffect.transform);

						for (int j = 0; j < extra.parentAboveCharacterSteps; j++)
						{
							// Throws if there are more steps than ancestors above the character.
							obj.transform.SetParent(obj.transform.parent.parent); //jump up chain
						}

					
                    }
                    spawnObjScript.OnSpawnedStartEffect();
                }
                

            }
        }

        if (killAfter) //maybe animator will kill all? otherwise use own method to dispase object after animation played
        {
            //hide object before destroy delay

			SpriteRenderer[] rendererChildren = this.gameObject.GetComponentsInChildren<SpriteRenderer>(); //i.e. when overlapping , dont hide, placed in invisible objects
			// The sprites are hidden at once, while the object itself is only destroyed when the
			// timer ends.
			if (rendererChildren != null && rendererChildren.Length > 0)
			{
				for (int i = 0; i < rendererChildren.Length; i++)
				{
					rendererChildren[i].enabled = false;
				}
			}
            SetDestroyAfter(true);
        }

    }


    void OnCharacterDraggStart(){
        if(skipEffectOnCharacterDrag){
            StopEffect();
        }
    }



      /// <summary>
      /// Ends the effect: removes the drag listener, stops looping audio and the extra audio ids,
      /// cancels the timer, and destroys the item.
      /// </summary>
      private void  StopEffect()
    {
        if(characterForEffect !=null){
            characterForEffect.OnDragStartAction.RemoveListener(OnCharacterDraggStart);
        }
        

        //our effect audio must also break
        if(characterForEffect !=null){
            characterForEffect.StopLoopingAudio();
        }

        //optional extra behaviour, default nothing
        OnStopEffect();

        //just like a DestroyAll but without destroying the effect itself, default is to destroy after time or by animator anyays
        SetDestroyAfter(false);
        DestroyAll();

    }


   
    public void OnStopEffect()
    {
        if (stopEffectStopAudioEffectExtra!=null && stopEffectStopAudioEffectExtra.Length > 0)
        {
            for (int i = 0; i < stopEffectStopAudioEffectExtra.Length; i++)
            {
                Singleton<AudioEffectManager>.Instance.StopIdAudioEffect(stopEffectStopAudioEffectExtra[i]);

            }
        }

    }





    void OnDestroy()
    {


        if (activeLevel != null)
        {
            activeLevel.CleanUp -= OnLevelCleanup;
        }

        // StopEffect calls DestroyAll, which calls Destroy on this object again.
        StopEffect(); //is it okay if object is destroyed, no extras open, currently currents use most in scene effect i.e. destroyed at same time
    }
	












    /// <summary>
    /// The running timer is always stopped first, so calling this again restarts the countdown.
    /// </summary>
    void  SetDestroyAfter(bool destroyTimerOn){

        StopCoroutine("DestroyAfterCoroutine");
        if (destroyTimerOn)
        {
            StartCoroutine("DestroyAfterCoroutine");

        }

    }
    IEnumerator DestroyAfterCoroutine()
    {
        yield return new WaitForSeconds(TimeToDestroy);
        DestroyAll();
    }



    void DestroyAll()
    {
        //if we had hidden the accessoir item f.ex. mouth harmonica, hide it again, character cleanup
        effectRuns = false;

        // The accessory is hidden only if this effect found one.
        if(hideAccesoirAfterEffect && accessoire != null)
        {
            EnableCharacterAccessoire.SetAccesoireEnabled(accessoire, false);
        }
        if (accessoire != null)
        {
            accessoire.Enable -= showParticle;
        }

        // The slot is released once: the OnDestroy that follows DestroyAll or SnapBack comes here again.
        if (MyUIItem != null)
        {
            MyUIItem.RemoveItem(); //clear from comb ui display
            MyUIItem = null;
        }
        if (myParticle != null)
        {
            Destroy(myParticle.gameObject); //clear, f.ex. actual comb on character head
        }

        if (characterForEffect != null)
        {
            characterForEffect.OnDragStartAction.RemoveListener(OnCharacterDraggStart);
        }
        Destroy(this.gameObject);
        Destroy(this);

    }



    public override string GetSortingLayer(bool overlapsUI)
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











}
