/*
 * Runs a bush that the player trims with scissors. It has two modes. When Elements is set, each
 * child BushElement times its own scissors contact and reports back through OnElementDisable. When
 * Elements is null, the bush times the contact itself in OnTriggerStay2D and hides SpecialElement
 * pieces as that time grows. When the remaining count reaches zero, a motive is shown, a
 * confirmation particle and sound play, and Reset is invoked five seconds later. If cutting pauses
 * before that, ResetAftereSeconds restores the bush after five seconds unless cutting resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bush : Element
{
    public Transform Motives;
    public Transform Elements;
    public ParticleSystem Leafs;
    public AudioClip BushWigle;

    public int MaxHits;

    public bool isCutting;

    /// <summary>
    /// Number of uncut elements. Start sets it from Elements.childCount, OnElementDisable lowers
    /// it, and Rebuild restores it to elements.Count.
    /// </summary>
    [SerializeField] private int currentElements;
    private GameObject activeMotive;
    public Scissors Prefab;

    private Scissors ActiveScissors;

    /// <summary>
    /// Set when the count reaches zero. It stops OnCuttinStop from scheduling a reset, and in
    /// element-less mode it keeps completion from firing again. Only Rebuild clears it.
    /// </summary>
    private bool cuttingIsFinish;

    /// <summary>
    /// True while no scissors are cutting. ResetAftereSeconds polls it to tell whether cutting has
    /// resumed.
    /// </summary>
    public bool cuttinPause = true;

    public bool ParticleOnPointerDown;

    public Transform SpecialElement;

    /// <summary>
    /// Filled once in Awake and used by Rebuild to bring every element back.
    /// </summary>
    private List<BushElement> elements = new List<BushElement>();
    public Transform MidPoint;
    public AudioClip bushMotiveCompleteAudio;

    private float lastAnimTime;
    private float waitTime;

    public ParticleSystem ConfirmationParticle;
    public GameObject Original;

    /// <summary>
    /// This is called on every contact frame, both by BushElement and by this bush's own trigger.
    /// Because isCutting stays true until Rebuild, only the first call after a rebuild picks a
    /// motive.
    /// </summary>
    public void OnCuttinStarted()
    {
        if (!isCutting)
        {
            isCutting = true;
            SetMotive();
        }

        CuttinStarted();
    }

    private void SetMotive()
    {
        // This maps to an index from 0 to childCount-1. For example, 3 children give Range(1,4),
        // which returns 1–3, minus 1 gives 0–2. Motives needs at least one child.
        int rand = UnityEngine.Random.Range(1, Motives.childCount + 1) - 1;
   
        activeMotive = Motives.GetChild(rand).gameObject;
        activeMotive.SetActive(true);
    }

    public void OnCuttinStop()
    {
        cuttinPause = true;
        if (ParticleOnPointerDown)
        {
            Leafs.gameObject.SetActive(false);
        }    
        if (GetComponent<Animator>().GetBool("shaping"))
        {
            GetComponent<Animator>().SetBool("shaping", false);
        }
        // A finished bush is reset by the timed Invoke in OnElementDisable instead, so no idle
        // timer is started here.
        if (!cuttingIsFinish)
        {
            // The coroutine is started by name so it can also be stopped by name from
            // OnElementDisable.
            StartCoroutine("ResetAftereSeconds");    
        }
    }

    /// <summary>
    /// Counts up to five seconds of frame time. If cuttinPause turns false during that time, the
    /// loop exits with reset false and nothing is restored.
    /// </summary>
    IEnumerator ResetAftereSeconds()
    {
        float time = 0;
        bool reset = true;
        while (time < 5)
        {
            if (!cuttinPause)
            {
                StopCoroutine("ResetAftereSeconds");
                reset = false;
                break;
            }
            time += Time.deltaTime;
            yield return null;
        }

        if (reset)
        {
            PlayRebuildSound();
            Reset();
        }
    }

    public void CuttinStarted()
    {
        // Only the switch from paused to cutting turns the leaf particles on. Repeated per-frame
        // calls change nothing.
        if (cuttinPause)
        {
            cuttinPause = false;
            if (ParticleOnPointerDown)
            {
                Leafs.gameObject.SetActive(true);
            }      
        }
    }


    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Runs every ten seconds through InvokeRepeating. It plays only while the bush is idle,
    /// meaning paused and not yet cut.
    /// </summary>
    private void RandomBushAnim()
    {
        if (cuttinPause && !isCutting)
        {
            GetComponent<Animator>().SetTrigger("Random");
            GetComponent<PlayAudio>().AudioPlay();
        }
        
    }

    private void Awake()
    {
        if (Elements != null)
        {
            // GetComponentsInChildren without arguments skips inactive objects, so only elements
            // that are active at Awake are collected.
            var childs = Elements.GetComponentsInChildren<BushElement>();
            foreach (var child in childs)
            {
                elements.Add(child);
            }
        }
    }


    public override void OnPointerDown(Vector2 position)
    {
        CreateScissor(position);
        base.OnPointerDown(position);
    }

    /// <summary>
    /// Only one scissors instance exists at a time. The pointer-down is forwarded to it so the new
    /// scissors takes over the current press.
    /// </summary>
    private void CreateScissor(Vector2 pos)
    {
        if (ActiveScissors == null)
        {
            ActiveScissors = Instantiate(Prefab, GameManager.Instance.LevelManger.ActiveLevel.transform);
            ActiveScissors.transform.position = pos;


            ActiveScissors.bush = this;
          
            InputHandler.Instance.RaisePointerDown(ActiveScissors.gameObject.GetComponent<IInputHandle>(), pos);
            if (Elements != null)
            {
                GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }


    void Start()
    {
        if (Elements == null)
        {
            return;
        }

        // Every direct child of Elements must carry a BushElement. Each child receives the shared
        // MaxHits, a back-reference, and the leaf prefab.
        currentElements = Elements.childCount;
        foreach (Transform child in Elements)
        {
            var be = child.gameObject.GetComponent<BushElement>();
            be.MaxHits = MaxHits;
            be.bush = this;
            be.LeafsPrefab = Leafs;
            
            
        }
        if (Level != null)
        {
            Level.CleanUp += DisableRandomAnim;
            Level.StartLevel += EnableRandomAnim;
            // If this level is already the active one, the random animation starts at once.
            if (GameManager.Instance != null && Level == GameManager.Instance.LevelManger.ActiveLevel)
            {
                EnableRandomAnim();
            }
        }
    }

    private void EnableRandomAnim()
    {
        // The first call comes after one second, then one every ten seconds.
        InvokeRepeating("RandomBushAnim", 1, 10);
    }

    private void DisableRandomAnim()
    {
        CancelInvoke("RandomBushAnim");
    }

    /// <summary>
    /// Each call means one element was cut. In element-less mode it is called once, when contact
    /// time passes MaxHits. On reaching zero it either fires the motive animator's Finish trigger
    /// or makes sure a motive is visible.
    /// </summary>
    public void OnElementDisable()
    {
        currentElements--;
        if (currentElements <= 0)
        {
            if (Motives.GetComponent<Animator>() != null)
            {
                Motives.GetComponent<Animator>().SetTrigger("Finish");
            }
            else if (activeMotive == null)
            {
                SetMotive();
            }
            else if (!activeMotive.activeInHierarchy)
            {
                SetMotive();
            }

            cuttingIsFinish = true;
            if (ConfirmationParticle == null)
            {
                // The particle is created once, under the bush and rotated -90° on x, and is
                // reused on later completions. On that first creation any pending idle reset is
                // also stopped.
                ConfirmationParticle = Instantiate(Level.GetConfirmationParticle(), transform.position,
                    Quaternion.Euler(-90, 0, 0), transform);

                StopCoroutine("ResetAftereSeconds");
            }

            ConfirmationParticle.gameObject.SetActive(true);
            Singleton<AudioEffectManager>.Instance.PlayAudioEffect(bushMotiveCompleteAudio, false, true);
            Level.ConfirmationEffect();
            // The rebuild sound is timed to start half a second before Reset runs.
            Invoke("Reset", 5f);
            Invoke("PlayRebuildSound", 4.5f);
        }
    }

    private void PlayRebuildSound()
    {
        PlayAudio au = this.GetOrAddComponent<PlayAudio>();
        au.AudioClip = BushWigle;
        au.AudioPlay();
    }

    /// <summary>
    /// Always plays the new_motive trigger and its audio. In special-element mode it also restores
    /// every hidden piece, hides the motive, clears the contact timer, and shows the leaves for
    /// half a second. Restoring BushElements is left to Rebuild.
    /// </summary>
    private void Reset()
    {
        GetComponent<Animator>().SetTrigger("new_motive");
        GetComponent<PlayAudio>().AudioPlay();
        if (SpecialElement != null)
        {
            foreach (Transform child in SpecialElement)
            {
                child.gameObject.SetActive(true);
            }

            if (activeMotive != null)
            {
                activeMotive.SetActive(false);
            }

            elapsedTime = 0;

            activeMotive = null;
           
            
            
            if (Leafs != null)
            {
                Leafs.gameObject.SetActive(true);
                Invoke("DisableLeafs", 0.5f);
                
            }
        }
    }

    void DisableLeafs()
    {
        Leafs.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the bush to its uncut state. Every collected element is reactivated and reset, the
    /// counter is restored, all motives are hidden, and the flags are cleared so the next cut picks
    /// a fresh motive.
    /// </summary>
    public void Rebuild()
    {
        if (ConfirmationParticle != null)
        {
            ConfirmationParticle.gameObject.SetActive(false);
        }
        cuttingIsFinish = false;
        isCutting = false;
        currentElements = elements.Count;
        foreach (var element in elements)
        {
            element.gameObject.SetActive(true);
            element.Reset();
        }

        foreach (Transform child in Motives.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void StartParticles()
    {
        // This needs Elements to be set. Only children that carry a ParticleSystem are shown and
        // played.
        for (int i = 0; i < Elements.transform.childCount; i++)
        {
            var child = Elements.transform.GetChild(i);
            if (child.GetComponent<ParticleSystem>() != null)
            {
                child.gameObject.SetActive(true);
                child.GetComponent<ParticleSystem>().Play();
            }
        }
    }

    public void FinishRebuild()
    {
        for (int i = 0; i < Elements.transform.childCount; i++)
        {
            var child = Elements.transform.GetChild(i);
            if (child.GetComponent<ParticleSystem>() != null)
            {

                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Seconds of scissors contact in element-less mode, measured against MaxHits.
    /// </summary>
    private float elapsedTime;
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (Elements == null)
        {
            Scissors scissors = collision.GetComponent<Scissors>();

            if (scissors != null)
            {
                OnCuttinStarted();
               
                    if (!GetComponent<Animator>().GetBool("shaping")){
                        GetComponent<Animator>().SetBool("shaping", true);
                    }

                    // MaxHits is split evenly across the special pieces. For example, MaxHits 6
                    // with 3 pieces gives 2 s per piece. With none hidden, amount is 0, so a piece
                    // goes as soon as elapsedTime passes 0. With one hidden, the next goes after 2
                    // s, and with two hidden, after 4 s.
                    var segmentDuration = (float)MaxHits / SpecialElement.childCount;
                    List<GameObject> activeSpecialElements = new List<GameObject>();
                    foreach (Transform special in SpecialElement)
                    {
                        if (special.gameObject.activeInHierarchy)
                        {
                            activeSpecialElements.Add(special.gameObject);
                        }
                    }

                    // The number of pieces already hidden, which sets the next time threshold.
                    int amount = (SpecialElement.childCount - activeSpecialElements.Count);
                    if (elapsedTime > segmentDuration * amount && activeSpecialElements.Count > 0)
                    {
                   
                        // At most one random visible piece is hidden per frame.
                        RemoveRandom(activeSpecialElements[UnityEngine.Random.Range(0, activeSpecialElements.Count)]);
                    }

                    elapsedTime += Time.deltaTime;

                    // The completion runs once, on the frame the contact time passes MaxHits.
                    if (elapsedTime > MaxHits && !cuttingIsFinish)
                    {
                        OnElementDisable();
                        
                    }
                

                
                
            }
        }
    }

    private void RemoveRandom(GameObject element)
    {
        element.SetActive(false);
    }
}
