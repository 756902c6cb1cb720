/*
 * Lets a character dropped on the bed go to sleep there, and wakes or removes it again.
 * SetCharacter must run first, because it stores the sleeper in activeCharacter and its old parent
 * in ParentBefore, which WakeUp and RemoveCharacter both read. Going to sleep switches DayNight to
 * night, may swap the level music, and starts the dream animators after a delay. Removal reverses
 * each of these steps. It runs when the character's OnPlacedChanged event fires, when the level
 * raises CleanUp, or at the end of WakeUp.
 */
using UnityEngine;

public class Bed : Element
{
    public Transform SleepingArea;
    public Transform WakeUpArea;
    public Animator DreamSequenz;
    public Animator Dream;

    /// <summary>
    /// The sleeping character. It is set only by SetCharacter and is not cleared on removal.
    /// </summary>
    private Character activeCharacter;

    public DayNightCicle DayNight;
    public Vector3 CharacterRotation;

    public SpriteRenderer Bedcover;
    public Sprite BedClean;
    public Sprite BedUnclean;
    /// <summary>
    /// The parent the character had before it lay down. RemoveCharacter hands the character back to
    /// this parent.
    /// </summary>
    private Transform ParentBefore;
    bool isSleeping = false;

    // handling background music of level  to bed character level

    [Header("Music options")]
    [SerializeField]
    [Tooltip("if enabled, level music will be changed to sleep music while character is going to sleep")]
    bool _useSleepMusic;
    [SerializeField]
    AudioClip _musicSleep;
    /// <summary>
    /// Not serialized. The first SetPlaySleepMusic call fills it from the player's current clip, so
    /// it can be restored after the sleep music.
    /// </summary>
    AudioClip _musicNormal;
    [SerializeField]
    PlayAudio _audioScriptForMusic;
    [SerializeField]
    Level _levelForSleepMusic;
    /// <summary>
    /// Set only for the duration of a cleanup-driven removal. It makes the music change swap the
    /// clip without starting playback.
    /// </summary>
    bool isLevelCleanup = false;


    void Awake()
    {
        Bedcover.sprite = BedClean;

    }

    public override void OnDrop(Element element)
    {
        Debug.Log("on drop");
        if (element is Character)
        {
            SetCharacter((Character)element);
            SetTutorialElementUsed();
        }

        base.OnDrop(element);

    }
    /// <param name="toSleepMusic">in case music is disabled this param is not used</param>
    /// <param name="onlyExchangeClip">in most cases character will drop at level where bed is not at, so only set new clip for file </param>
    void SetPlaySleepMusic(bool toSleepMusic, bool onlyExchangeClip = false)
    {
        Debug.Log("<color=magenta>SetPlaySleepMusic:</color> " + toSleepMusic);
        if (_useSleepMusic)
        {
            // Cached only once, so the clip that was playing before the first sleep is the one
            // that is restored every time.
            if (_musicNormal == null)
            {
                _musicNormal = _audioScriptForMusic.AudioClip;
            }

            Debug.Log("_levelForSleepMusic: " + _levelForSleepMusic + "  active Level: " + GameManager.Instance.LevelManger.ActiveLevel + " onlyExchange: " +  onlyExchangeClip);

            // The music is touched only while the bed's level is the active one. Otherwise just
            // the log line runs and the player keeps its clip.
            if (_levelForSleepMusic == GameManager.Instance.LevelManger.ActiveLevel)
            {
                _audioScriptForMusic.AudioClip = toSleepMusic ? _musicSleep : _musicNormal;
                if (!onlyExchangeClip)
                {
                    _audioScriptForMusic.AudioPlay();
                }
            }
            else
            {
                Debug.Log("level already switched, do not trigger music for toSleepMusic: " + toSleepMusic);
            }
        }
    }

    /// <summary>
    /// The previous parent is stored so the character can be returned to it on removal. A second
    /// character is refused while one sleeps.
    /// </summary>
    public void SetCharacter(Character character)
    {
        if (isSleeping)
            return;
        SetPlaySleepMusic(true);
        Bedcover.sprite = BedClean;
        isSleeping = true;
        DayNight.SetNight();

        // Stored before reparenting, since SetParent below overwrites it.
        ParentBefore = character.transform.parent;
        character.CancelAction();
        character.SetPlaced(true);
        character.Animator.SetBool("Sleep", true);
        // The dream animators start 3 seconds later. WakeUp and RemoveCharacter cancel this
        // Invoke, so a character removed within 3 seconds never starts a dream.
        Invoke("SetDream", 3f);

        activeCharacter = character;
        character.transform.SetParent(SleepingArea);
        character.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        character.transform.rotation = SleepingArea.rotation;
        GetComponent<SortingComponent>().SetDirty();
        // Subscribed after SetPlaced(true), and removed again in RemoveCharacter before
        // SetPlaced(false).
        character.OnPlacedChanged += RemoveCharacter;

        character.CharacterModel.SetRotation(CharacterRotation);

        // OnLevelCleanup unsubscribes itself through RemoveCharacter, so each sleep adds exactly
        // one handler.
        if (Level != null)
        {
            Level.CleanUp += OnLevelCleanup;
        }
    }

    void OnLevelCleanup()
    {
        // Lets the shared RemoveCharacter path know it runs during cleanup. RemoveCharacter resets
        // the flag at its end.
        isLevelCleanup = true;
        RemoveCharacter();
    }

    public void SetDream()
    {

        DreamSequenz.SetBool("dream", true);
        Dream.SetBool("dream", true);
    }

    public override void OnClick(Vector2 position)
    {

        // Clicking the bed restores the clean cover that waking or removal replaced with the
        // unclean one.
        if (Bedcover.sprite != BedClean)
        {

            Bedcover.sprite = BedClean;
        }

        base.OnClick(position);
    }

    public void WakeUp()
    {
        Debug.Log("WakeUp,isSleeping:  " + isSleeping);
        // The dream animators are turned off even when nobody sleeps. The rest of the wake-up runs
        // only for a sleeper.
        CancelInvoke("SetDream");
        DreamSequenz.SetBool("dream", false);
        Dream.SetBool("dream", false);
        if (isSleeping)
        {

            Bedcover.sprite = BedUnclean;

            PlayAudio pa = DreamSequenz.GetComponent<PlayAudio>();
            if (pa != null)
            {
                DreamSequenz.GetComponent<PlayAudio>().AudioStop();
            }

            activeCharacter.SetPlaced(true);
            // The character is placed at WakeUpArea first. RemoveCharacter then reparents it to
            // ParentBefore with SetParent's default world-position-stays behaviour, so it keeps
            // the wake-up spot in the world.
            activeCharacter.transform.SetParent(WakeUpArea);
            activeCharacter.OverrideScaling = 1.98f;
            activeCharacter.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
            activeCharacter.transform.rotation = WakeUpArea.rotation;
            activeCharacter.CharacterModel.SetRotation(new Vector3(0f, 180f, 0f));
            activeCharacter.Animator.SetBool("Sleep", false);
            GetComponent<SortingComponent>().SetDirty();
           
            RemoveCharacter();
            isSleeping = false;
        }


    }

    private void RemoveCharacter()
    {
        RemoveCharacter(true);
    }

    private void RemoveCharacter(bool changed)
    {
        // The music is reverted first. While isLevelCleanup is true, the normal clip is only set
        // back on the player and not played.
        Debug.Log("RemoveCharacter");

        // add part to only affect active level
        SetPlaySleepMusic(false, isLevelCleanup);

        CancelInvoke("SetDream");
        Bedcover.sprite = BedUnclean;
        isSleeping = false;
        DayNight.SetDay();

        Debug.Log("<color=magenta> Dream.SetBool('dream', false)</color>");
        Dream.SetBool("dream", false);
        DreamSequenz.SetBool("dream", false);
        activeCharacter.Animator.SetBool("Sleep", false);

        // The handler is detached before SetPlaced(false) below.
        activeCharacter.OnPlacedChanged -= RemoveCharacter;
        activeCharacter.GetComponent<SortingComponent>().IsNested = false;

        activeCharacter.OverrideScaling = 0f;
        activeCharacter.SetPlaced(false);
        activeCharacter.CharacterModel.SetRotation(new Vector3(0f, 180f, 0f));
        activeCharacter.transform.SetParent(ParentBefore);
        activeCharacter.ResetMovement();

        // Cleared here so that a later removal by WakeUp or by the placed event plays the music
        // normally.
        isLevelCleanup = false;

        if (Level != null)
        {
            Level.CleanUp -= OnLevelCleanup;
        }
        
    }

   

}
