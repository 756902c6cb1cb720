using UnityEngine;
using System.Collections;

/// <summary>
/// Beach chair that seats a dropped character, breaks after a random delay, throws the character
/// off, and is repaired either by click or automatically.
/// </summary>
public class Liegestuhl : Element
{

    [Header("chair setup")]
    [SerializeField]
    private Animator chairAnimator;
    [SerializeField]
    private Animator repairStuffAnimator;
    [SerializeField]
    private string breakTrigger = "break";
    [SerializeField]
    private string fixTrigger = "fix";
    [SerializeField]
    private string repairTriggerStart = "start";
    [SerializeField]
    private string repairTriggerStop = "stop";
    [SerializeField]
    private float repairDuration = 2f;
    [SerializeField]
    private float autoRepairDelay = 2f;
    [SerializeField]
    [Tooltip("if false, user must click on brocken chair to start repair, if true, repairing will automatically be started after x seconds")]
    private bool autoRepair = false;

    [Tooltip("define min and max time until chair crashes after character is set in")]
    [SerializeField]
    private Vector2 breakAfterSeconds = new Vector2(2f, 3f);

    [Header("character interaction")]
    [SerializeField]
    private Transform Anchor;
    [SerializeField]
    private Transform ResetAnchor;
    // animator bool of the character: true, if character is sitting in chair
    const string characterAnimatorSitInChairFlag = "SitBeachchair";

    // once the anim is in brocken state, character is not sitting anymore , not really relevant
    private bool isBrocken;


    private Character character;
    private bool HasCharacter;

    private OnStateListener onStateListenerBrockenChair;
    private bool chairReadyToFix;

    // prevent the player from dragging the chair or any characters into
    private bool isBusy;

    private bool originalRotationSaved;

    public override void OnDrop(Element element)
    {
        if (element is Character)
        {
            SetCharacter((Character)element);
        }

        base.OnDrop(element);
    }

    // input by ui (user dragged character window into the chair game object)
    public void SetCharacter(Character character)
    {
        // While busy (seated, breaking or repairing) a second character is refused; the busy flag
        // clears only after repair or after removal of a character from an unbroken chair.
        if (this.isBusy)
        {
            Debug.Log("SetCharacter ignored, chair is busy (f.ex. with reparing, etc.)");
            return;
        }
        if (isBrocken)
        {
            Debug.Log("SetCharacter failed, chair is broken");
            return;
        }       


        SetBusy(true);

        // called if something didn't work as planed
        StopCoroutine("BackupBusyCoroutine");
        // Fallback: if no repair ever clears the busy flag, it is cleared after 15 seconds so the
        // chair cannot stay locked.
        StartCoroutine("BackupBusyCoroutine");

        // another way to detect end of cleanup in Level
        this.Level.CleanUp += RemoveCharacter;
        character.CancelAction();

        // set character as placed (in the basket -> at the chair , cannot be dragged anymore)
        character.SetPlaced(true);
        // chair will remove the character, f.ex. when clicking onto the chair again
        this.character = character;
        character.transform.SetParent(Anchor);

        // dedicated to reset from broken to original state
        character.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        character.transform.rotation = Anchor.rotation; // reset drag fetched rotation to 0,0,0

        // in order avoid character overrides the position, route, etc.
        character.OnPlacedChanged += RemoveCharacter;


        // One below the chair sprite's order, so the character draws behind the chair in the same
        // layer.
        character.SetLayer(GetComponentInChildren<SpriteRenderer>().sortingLayerName, GetComponentInChildren<SpriteRenderer>().sortingOrder - 1);
        character.OverrideScaling = 1.28f;
        GetComponent<SortingComponent>().SetDirty();
        HasCharacter = true;


        // inject bool flag to character animator for blending into beach chair animation state
        character.CharacterModel.GetComponent<Animator>().SetBool(characterAnimatorSitInChairFlag, true);

        DisableAnim(true);

        if (!originalRotationSaved)
        {
            originalRotationSaved = true;
        }

        // in order to blend from sitting to laying, the characters legs must be positioned towards the chair
        character.CharacterModel.transform.rotation = Quaternion.Euler(-11.3f, 133.4f, -10.52f);

        // when character is injected to check if the chair gets broken at some point
        if (onStateListenerBrockenChair == null)
        {
            // The listener is looked up once; removing before adding keeps a single subscription
            // even if SetCharacter runs repeatedly.
            onStateListenerBrockenChair = GetComponent<OnStateListener>();

            if (onStateListenerBrockenChair == null)
            {
                Debug.LogWarning("missing OnStateListener for listeing to chair brocken state, add OnStateListener component to game object and add state trigger on broke state in animator");
            }
            else
            {
                onStateListenerBrockenChair.OnStateEnterEvent -= OnChairIsBrockenStateEnter;
                onStateListenerBrockenChair.OnStateEnterEvent += OnChairIsBrockenStateEnter;
            }

        }

        OnCharacterSetIn(true);

        SetTutorialElementUsed();
    }

    IEnumerator BackupBusyCoroutine()
    {
        yield return new WaitForSeconds(15f);
        SetBusy(false);
    }
    private void OnCharacterSetIn(bool started)
    {
        // Stopping first keeps only one pending crash timer; passing false just cancels it.
        StopCoroutine("CrashDelayCoroutine");
        if (started)
        {
            StartCoroutine("CrashDelayCoroutine");

        }
    }

    private void OnChairIsBrockenStateEnter()
    {
        // Only once the animator reports the broken state may a click start the repair.
        chairReadyToFix = true;
        if (autoRepair)
        {
            StopCoroutine("StartRepairCoroutine");
            StartCoroutine("StartRepairCoroutine");
        }
    }

    IEnumerator StartRepairCoroutine()
    {
        yield return new WaitForSeconds(autoRepairDelay);
        SetChairBrocken(false);
    }

    IEnumerator CrashDelayCoroutine()
    {
        // Delay is drawn between breakAfterSeconds.x and .y, for example 2 to 3 seconds by
        // default.
        yield return new WaitForSeconds(UnityEngine.Random.Range(breakAfterSeconds.x, breakAfterSeconds.y));
        SetChairBrocken(true);
    }

    void SetChairBrocken(bool breakIt)
    {
        // All four triggers are cleared so a stale break or fix trigger cannot fire after the
        // opposite request.
        chairAnimator.ResetTrigger(breakTrigger);
        chairAnimator.ResetTrigger(fixTrigger);
        repairStuffAnimator.ResetTrigger(repairTriggerStart);
        repairStuffAnimator.ResetTrigger(repairTriggerStop);

        if (breakIt)
        {
            chairAnimator.SetTrigger(breakTrigger);
            isBrocken = true;

            StopCoroutine("RemoveCharacterDelayedCoroutine");
            StartCoroutine("RemoveCharacterDelayedCoroutine");
        }
        else
        {
            StopCoroutine("RepairCoroutine");
            StartCoroutine("RepairCoroutine");
        }
    }

    IEnumerator RepairCoroutine()
    {
        repairStuffAnimator.SetTrigger(repairTriggerStart);

        yield return new WaitForSeconds(repairDuration);
        repairStuffAnimator.SetTrigger(repairTriggerStop);


        // The chair is fixed only after repairDuration, and busy is cleared last so no character
        // can be seated mid-repair.
        chairAnimator.SetTrigger(fixTrigger);
        chairReadyToFix = false;

        isBrocken = false;
        SetBusy(false);
    }


    IEnumerator RemoveCharacterDelayedCoroutine()
    {
        // The character stays seated 0.3 seconds after the break trigger before being thrown off.
        yield return new WaitForSeconds(.3f);
        ResetCharacter();
    }

    public void ResetCharacter()
    {
        StopCoroutine("RemoveCharacterDelayedCoroutine");
        RemoveCharacter(false);
        // Requires a seated character; the field is not cleared by RemoveCharacter, so the last
        // character is moved.
        character.transform.SetParent(character.baseParent);
        character.transform.position = ResetAnchor.position;
        character.GetComponent<SortingComponent>().IsNested = false;
    }

    //without parameter, needed to register to UnityEvents f.ex. on controller destroy
    void RemoveCharacter()
    {
       RemoveCharacter(false);
    }
    void RemoveCharacter(bool senseless)
    {
        // Makes repeated calls from cleanup, placement change and reset harmless.
        if (!HasCharacter)
        {
            return;
        }

        Debug.Log("RemoveCharacter ");

        OnCharacterSetIn(false);

        this.Level.CleanUp -= RemoveCharacter;

        HasCharacter = false;

        character.OverrideScaling = 0f;
        character.CharacterModel.GetComponent<Animator>().SetBool(characterAnimatorSitInChairFlag, false);

        character.OnPlacedChanged -= RemoveCharacter;
        character.GetComponent<SortingComponent>().IsNested = false;

        character.ResetMovement();

        DisableAnim(false);
        originalRotationSaved = false;

        // A broken chair stays busy until the repair coroutine finishes.
        if (!isBrocken)
        {
            SetBusy(false);
        }
    }
    void SetBusy(bool toBusy)
    {
        Debug.Log("SetBusy: " + toBusy);
        this.isBusy = toBusy;
    }
    #region updates
    public override void OnPointerDown(Vector2 position)
    {
        base.OnPointerDown(position);

        // Manual repair only when autoRepair is off, otherwise the timer started on the broken
        // state does it. A broken chair stays busy until it is repaired, so the repair tap comes
        // before the busy check, and one tap starts one repair.
        if (isBrocken && chairReadyToFix && !autoRepair)
        {
            chairReadyToFix = false;
            SetChairBrocken(false);
            return;
        }

        if (isBusy)
        {
            Debug.Log("OnPointerDown ignored, chair still busy");
            return;
        }

    }

    public override void OnPointerUp(Vector2 position)
    {
        base.OnPointerUp(position);
    }
    #endregion
    #region anim dwn

    void DisableAnim(bool on)
    {
    }


    #endregion
}
