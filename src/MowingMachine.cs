/*
 * Drives a draggable mower item. Pressing it starts its PlayAudio sound and the Animator's
 * "dragdrop" flag and remembers the shown sprite. Each drag step picks a left, down or diagonal
 * look from the base class's dir, and release stops the sound and restores the sprite. While its
 * trigger overlaps anything with an IMowing component, it crushes it with Leafs and AudioDelete,
 * and fully grown placed Tomato, Mais and Aubergine seeds first light one FillElements entry each.
 * Once every entry is active, a level confirmation plays; three seconds later the entries are
 * cleared and a confirmation particle is spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MowingMachine : PLaceableItem {


    public ParticleSystem Leafs;
    Animator animator;
    /// <summary>
    /// Fetched on first access and cached; without an Animator it stays null, so GetComponent is
    /// retried on each access and callers skip the flag.
    /// </summary>
    public Animator Animator
    {
        get
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public Sprite Left, Down, Digonal;

    /// <summary>
    /// particles and FillElements share the seed index chosen in OnTriggerStay2D: 0 Tomato, 1 Mais,
    /// 2 Aubergine.
    /// </summary>
    public List<ParticleSystem> particles = new List<ParticleSystem>();
    public List<GameObject> FillElements = new List<GameObject>();
    /// <summary>
    /// Child objects shown only for their drag direction; while LeftSprites is empty, the sprite's
    /// flipX mirrors the single left sprite instead.
    /// </summary>
    public List<GameObject> LeftSprites = new List<GameObject>();
    public List<GameObject> DownSprites = new List<GameObject>();

    public AudioClip AudioStart;
    public AudioClip AudioDrive;
    public AudioClip AudioDrop;
    public AudioClip AudioDelete;


    /// <summary>
    /// True while no confirmation is pending; cleared when one starts and set again in
    /// FinishConfirmation, so overlap frames in those three seconds do not retrigger it.
    /// </summary>
    private bool finishConfirmation = true;

    public bool FlipGameObject;

    private Sprite lastSprite;

    void SetSprite(Sprite sprite)
    {
        // A null sprite leaves the shown one.
        if (sprite!=null)
            Sprite.sprite = sprite;
    }

    /// <summary>
    /// Absolute x scale, so the negative scale AdjustScaling uses for mirroring never yields a
    /// negative factor.
    /// </summary>
    public override float OffsetScaleFactor
    {
        get
        {
            return Mathf.Abs(transform.localScale.x);
        }

        set
        {
            base.OffsetScaleFactor = value;
        }
    }

    public float Angel;
    public float AnimatingScaling;
    PlayAudio audioPlay;

    protected override void Update()
    {
        base.Update();
    }

    protected override SortingLayerInfo GetBaseLayer()
    {
        return base.GetBaseLayer();
    }

    protected override void AdjustScaling()
    {
        // Mirrors the whole object: dir.x > 0 gives a negative x scale, dir.x <= 0 a positive one.
        // Example: AspectRatio 1.5, AnimatingScaling 2, dir.x 0.3 gives (-3, 2, 1).
        if (FlipGameObject)
        {
            int flipX = 1;

            if(dir.x > 0)
            {
                flipX = -1;
            }
            else if(dir.x < 0)
            {
                flipX = 1;
            }            
            transform.localScale = new Vector3(flipX*AspectRatio * AnimatingScaling, 1 * AnimatingScaling, 1);


        }
        else
        {
            base.AdjustScaling();
        }
        
    }

    public override void OnDrag(Vector2 position)
    {
        // A dir.x of exactly 0 keeps the current flip.
        if (dir.x > 0)
        {
            if(LeftSprites.Count == 0)
            {
                Sprite.flipX = true;
            }     
        }        
        else if (dir.x < 0)
        {
            if (LeftSprites.Count == 0)
            {
                Sprite.flipX = false;
            }            
        }


        // Both components above 0.01 in magnitude give Digonal; otherwise the larger axis wins and
        // ties go to Left. Examples: (0.3, 0.3) Digonal, (0, -1) Down, (0.5, 0.005) Left. The
        // diagonal case leaves the direction child objects as they were.
        if (Mathf.Abs(dir.x) > 0.01f && Mathf.Abs(dir.y) > 0.01f)
        {            
            SetSprite(Digonal);            
        }
        else if (Mathf.Abs(dir.y)> Mathf.Abs(dir.x))
        {
            SetSprite(Down);
            if(DownSprites.Count > 0)
            {
                foreach(GameObject go in DownSprites)
                {
                    go.SetActive(true);
                }
            }
            if(LeftSprites.Count > 0)
            {
                foreach(GameObject go in LeftSprites)
                {
                    go.SetActive(false);
                }
            }
        }
        else
        {
            
            SetSprite(Left);
            if (DownSprites.Count > 0)
            {
                foreach (GameObject go in DownSprites)
                {
                    go.SetActive(false);
                }
            }
            if (LeftSprites.Count > 0)
            {
                foreach (GameObject go in LeftSprites)
                {
                    go.SetActive(true);
                }
            }
        }
        base.OnDrag(position);

    }

    public override void OnPointerUp(Vector2 position)
    {
        GetComponent<PlayAudio>().AudioStop();

        if (Animator != null)
        {
            Animator.SetBool("dragdrop", false);
        }        
        // lastSprite holds the sprite shown before the drag (OnPointerDown).
        SetSprite(lastSprite);
        base.OnPointerUp(position);
    }

    public override void OnPointerDown(Vector2 position)
    {
        GetComponent<PlayAudio>().AudioPlay();
        // Remembered so OnPointerUp can restore it after the drag sprites.
        lastSprite = Sprite.sprite;

        if (Animator != null)
        {
            Animator.SetBool("dragdrop", true);
        }
        base.OnPointerDown(position);
    }
    

    /// <summary>
    /// Gets or adds PlayAudio, then plays clip or stops; a play request without a clip only logs a
    /// warning and leaves current playback running.
    /// </summary>
    void PlayAudio(bool play, AudioClip clip = null, bool loop = false)
    {
        Debug.Log("PlayAudio play:" + play + " clip: '" + clip + "' ,  loop: '" + loop + "'");

        audioPlay = GetComponent<PlayAudio>();
        if (audioPlay == null)
        {
            audioPlay = gameObject.AddComponent<PlayAudio>();
        }

        if (play)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayAudio failed, given clip is null");
                return;
            }
            audioPlay.Loop = loop;
            audioPlay.AudioClip = clip;
            audioPlay.AudioPlay();
        }
        else
        {
            audioPlay.AudioStop();
        }        

    }

    /// <summary>
    /// Stopping first keeps at most one delayed drive loop waiting; start by name is needed because
    /// StopCoroutine with a string only stops coroutines started that way.
    /// </summary>
    void PrepareLoopSound(bool on, float delay = 0)
    {
        StopCoroutine("StartMachineLoopSoundCoroutine");
        if (on)
        {
            StartCoroutine("StartMachineLoopSoundCoroutine", delay);
        }
    }

    IEnumerator StartMachineLoopSoundCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayAudio(true, AudioDrive, true);
    }


    protected override void FinishFallDown()
    {
        base.FinishFallDown();
    }

    /// <summary>
    /// Runs on each physics step of an overlap, so Crush is called for as long as the overlap
    /// lasts; Normal, unplaced or not-yet-max seeds light nothing but are still crushed.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.GetComponent<IMowing>() != null)
        {
            if (collision.GetComponent<Seed>() != null)
            {
                var seed = collision.GetComponent<Seed>();
                if (seed.IsPlaced)
                {

                    Seed.SeedType seedType = collision.GetComponent<Seed>().MySeedType;

                    int index = -1;
                    if (collision.GetComponent<Seed>().IsMax)
                    {
                        switch (seedType)
                        {
                            case Seed.SeedType.Normal:
                                break;
                            case Seed.SeedType.Tomato:
                                index = 0;
                                CutCropedSeed(index);
                                break;
                            case Seed.SeedType.Aubergine:
                                index = 2;
                                CutCropedSeed(index);
                                break;
                            case Seed.SeedType.Mais:
                                index = 1;
                                CutCropedSeed(index);
                                break;
                            default:
                                break;
                        }

                    }


                }
            }
            collision.GetComponent<IMowing>().Crush(Leafs, AudioDelete);
        }
    }

    /// <summary>
    /// index must lie within FillElements, and within particles when that list is non-empty.
    /// Completion counts activeInHierarchy, so an entry under an inactive parent counts as
    /// unfilled.
    /// </summary>
    void CutCropedSeed(int index)
    {
        if (particles.Count > 0)
        {
            particles[index].gameObject.SetActive(true);
            particles[index].Play();

        }

        FillElements[index].gameObject.SetActive(true);
        bool finished = true;
        foreach (GameObject go in FillElements)
        {
            if (go.gameObject.activeInHierarchy == false)
            {
                finished = false;
            }
        }


        // confirmation all!!!!!

        if (finished && finishConfirmation)
        {
            finishConfirmation = false;
            Level.ConfirmationEffect();
            Invoke("FinishConfirmation", 3.0f);
        }


    }

    ParticleSystem confirmationParticle;

    /// <summary>
    /// Invoked three seconds after completion; hiding every entry restarts collection from empty.
    /// </summary>
    void FinishConfirmation()
    {
        foreach(GameObject go in FillElements)
        {
            go.gameObject.SetActive(false);
        }

        // confirmationParticle is only set once and is destroyed after 0.8s, after which Unity's
        // overloaded null check treats it as null again so a later celebration spawns a new one.
        if (confirmationParticle == null)
        {
            confirmationParticle = Instantiate(Level.GetConfirmationParticle(), transform);
            confirmationParticle.transform.position = transform.position;
            confirmationParticle.Play();
            Destroy(confirmationParticle.gameObject, 0.8f);
        }
        finishConfirmation = true;


    }

    private void OnTriggerExit2D(Collider2D collision)
    {

    }


    public Collider2D MowningArea;

    public float minAngle;

    public float OffsetAngle;

    protected override void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(PivotPoint, 0.5f);

        for (int i = 0; i < 8; i++)
        {
        }
        base.OnDrawGizmos();
        
    }

    }
