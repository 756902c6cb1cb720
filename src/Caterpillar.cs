/*
 * Runs a caterpillar that eats dropped food. It is tinted by the food's taste, grows fat after the
 * first meal, and turns into a flying butterfly after the second. FeedFinish and FinishFlying
 * carry the cycle forward and end it. The tutorial sprite id is kept in step with the food UI's
 * active food by re-subscribing to that UI's change event.
 */
using UnityEngine;

public class Caterpillar : Element
{
    public GameObject thinTop;

    public GameObject fatTop;
    public GameObject thinBottom;
    public GameObject fatBottom;

    public GameObject CaterpillarObject;
    public GameObject Buttlerfly;
    public SpriteRenderer ButterflyWing;

    public ParticleSystem Stars;

    public Animator Animator;

    private int feedNumber;

    public AudioClip Audioeat;
    public AudioClip AudioIdle;
    public AudioClip AudioMetamorphose;
    public AudioClip AudioFly;
    
    public Color DefaultColor;
    public Color Hot;

    public ItemConfig itemConfigForFood;
    private FoodUI foodUi ;

    private AudioSource au;

    private TutorialConfig.TutorialType tutorialType = TutorialConfig.TutorialType.Freddy_Caterpillar_Lounge;

    /// <summary>
    /// Setting the IsFat property refreshes the sprites, but writing isFat directly does not.
    /// </summary>
    [SerializeField]private bool isFat;
    public bool IsFat
    {
        get { return isFat; }
        set
        {
            isFat = value;
            UpdateSprites();
        }

        
    }

    private void UpdateSprites()
    {
        fatBottom.SetActive(isFat);
        fatTop.SetActive(isFat);
        thinTop.SetActive(!isFat);
        thinBottom.SetActive(!isFat);
    }

    private Vector3 butterFlyPosition;
    void Start()
    {
        SetColor(DefaultColor);
        UpdateTutorialFoodSpriteId();
        Tutorial.OnPrepareNextTutorial += UpdateTutorialFoodSpriteId;
    }

    private void OnDestroy()
    {
        if (Tutorial != null)
        {
            Tutorial.OnPrepareNextTutorial -= UpdateTutorialFoodSpriteId;
        }

        if (foodUi != null)
        {
            foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialFoodSpriteId;   
        }
    }

    private void UpdateTutorialFoodSpriteId()
    {
        // The old handler is removed before the lookup, so at most one subscription exists. Any
        // exception from the lookup chain is swallowed.
        try
        {
            if (foodUi != null)
            {
                foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialFoodSpriteId;    
            }
            foodUi = UIManager
                .Instance
                .InGameUI
                .ContentBar
                .GetItemUi(itemConfigForFood)
                .transform
                .GetChild(0)
                .GetComponent<FoodUI>();

            if (foodUi == null)
            {
                return;
            }

            var food = foodUi.ActiveFood;
            foodUi.OnPostClickOrItemSpriteChanged += UpdateTutorialFoodSpriteId;
            Tutorial.SetSpriteId(tutorialType, food);
        }
        catch (System.Exception e)
        {
            e.ToString();
        }   
    }

    public override void OnClick(Vector2 position)
    {
        // A tap is ignored while the RaupenhausAnim state is playing.
        if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("RaupenhausAnim"))
        {
            Animator.SetTrigger("tab");
            GetComponent<PlayAudio>().PlayClip(AudioIdle);
        }
        base.OnClick(position);
    }

    public override void OnDrop(Element element)
    {
        // Only IamEatable elements are eaten. A delicious taste sets the Hot colour, and any other
        // taste sets the default.
        if (element is IamEatable)
        {
            ((IamEatable) element).BeginEat();
            FoodType.FoodTaste taste = ((IamEatable) element).GetTaste();
            if (taste == FoodType.FoodTaste.delicious)
            {
                SetColor(Hot);
            }
            else
            {
                SetColor(DefaultColor);
            }
            FeedCatarpillar();

            
        } 
        base.OnDrop(element);
    }

    private void SetColor(Color color)
    {
        GetSprite(thinTop).color = color;
        GetSprite(fatTop).color = color;
        GetSprite(thinBottom).color = color;
        GetSprite(fatBottom).color = color;
        ButterflyWing.color = color;

    }

    private SpriteRenderer GetSprite(GameObject go)
    {
        return go.GetComponent<SpriteRenderer>();
    }

    public void FeedCatarpillar()
    {
        if (CaterpillarObject.activeInHierarchy)
        {
            TutorialManager tutorialManager = GetComponent<TutorialManager>();
            if (tutorialManager == null)
            {
                Debug.LogWarning("no tutorial manager for " + gameObject.name + " , can't save tutorial completed");
            }
            else
            {
                tutorialManager.UseTutorialElement(tutorialType, true);
            }
            // A meal counts only when the eating animation isn't already running. Both branches
            // fire the same trigger.
            if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("RaupeFressenAnim"))
            {
                feedNumber++;

                if (feedNumber == 2)
                {
                    Animator.SetTrigger("eat");
                }
                else
                {
                    Animator.SetTrigger("eat");
                }

                GetComponent<PlayAudio>().PlayClip(Audioeat);
            }
        }
    }

    /// <summary>
    /// Works from feedNumber. For example, the first meal gives 1, which makes it fat, and the
    /// second gives 2, which starts the butterfly.
    /// </summary>
    public void FeedFinish()
    {
        if (feedNumber == 2)
        {
            Stars.gameObject.SetActive(true);
            // The field is written directly because the caterpillar object is about to be hidden.
            // FinishFlying refreshes the sprites later.
            isFat = false;
            EnableButterfly();
        }
        else
        {
            IsFat = true;
        }
    }

    private void EnableButterfly()
    {
        // The butterfly's start position is stored so FinishFlying can put it back.
        butterFlyPosition = Buttlerfly.transform.position;
        CaterpillarObject.SetActive(false);
        Buttlerfly.SetActive(true);
        
        // The flight sound is chained to play after the metamorphosis sound ends.
        GetComponent<PlayAudio>().OnFinishCallBack += FinishSound;
        GetComponent<PlayAudio>().PlayClip(AudioMetamorphose);

        Animator animator = Buttlerfly.GetComponent<Animator>();
        // Random.Range with ints excludes the upper bound, so this picks 0 or 1.
        animator.SetInteger("Random", Random.Range(0, 2));
        animator.SetTrigger("Fly");
    }

    private void FinishSound()
    {
        // The handler removes itself so the flight sound starts only once, and then it loops.
        GetComponent<PlayAudio>().OnFinishCallBack -= FinishSound;
        GetComponent<PlayAudio>().PlayClip(AudioFly);
        GetComponent<AudioSource>().loop = true;
    }

    /// <summary>
    /// Puts everything back to a thin, uncoloured caterpillar, so feeding starts again from zero.
    /// </summary>
    public void FinishFlying()
    {
        Buttlerfly.transform.position = butterFlyPosition;
        GetComponent<PlayAudio>().OnFinishCallBack -= FinishSound;
        GetComponent<PlayAudio>().AudioStop();
        CaterpillarObject.SetActive(true);
        isFat = false;

        UpdateSprites();

        Buttlerfly.SetActive(false);
        Stars.gameObject.SetActive(false);
        feedNumber = 0;
        SetColor(DefaultColor);
    }
}
