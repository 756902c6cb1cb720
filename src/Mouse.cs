/*
 * Lets an animal be fed by dropping an eatable element on it, and keeps a food tutorial showing
 * the food currently chosen in the in-game content bar. Start and the tutorial's
 * OnPrepareNextTutorial event refresh the tutorial sprite, and afterwards the food UI's own change
 * event keeps refreshing it. OnDestroy drops both subscriptions.
 */
using UnityEngine;

public class Mouse : Element
{
    public ItemConfig itemConfigForFood;
    public AudioClip Clip;
    private Interaction interaction;

    [SerializeField]
    private TutorialConfig.TutorialType tutorialType = TutorialConfig.TutorialType.Citty_Mouse_Lounge_Food;

    public void PlaySound()
    {

    }

    // Use this for initialization
    void Start()
    {
        interaction = GetComponent<Interaction>();
        UpdateTutorialFoodSpriteId();
        if (Tutorial != null)
            Tutorial.OnPrepareNextTutorial += UpdateTutorialFoodSpriteId;
    }

    private FoodUI foodUi;

    public override void OnClick(Vector2 position)
    {
        base.OnClick(position);

        // Clicks are forwarded to an Interaction component on the same object, when there is one.
        if (interaction != null)
        {
            interaction.OnClick(position);
        }
    }

    public override void OnDrop(Element element)
    {
        if (element is IamEatable)
        {
            // The tutorial manager is looked for on this object first, with a warning when it is
            // absent there, then among the parents; if one is found, the tutorial step is marked
            // used and the tutorial object is hidden.
            var tutorialManager = GetComponent<TutorialManager>();
            if (tutorialManager == null)
            {
                Debug.LogWarning("no tutorial manager for " + element.name + " , can't save tutorial completed");
            }
            if (tutorialManager == null)
            {
                tutorialManager = GetComponentInParent<TutorialManager>();
            }
            if (tutorialManager != null)
            {//with respect to lounge tutorial, don't allow to feed animals from level 1 or 2 ...
                tutorialManager.UseTutorialElement(tutorialType);
                this.Tutorial.gameObject.SetActive(false);
            }

            ((IamEatable)element).BeginEat();
            // Eating starts on the dropped element and the animal's Eat animation is triggered,
            // whether or not a tutorial manager was found.
            GetComponent<Animator>().SetTrigger("Eat");

        }

        base.OnDrop(element);
    }

    private void OnDestroy()
    {

        if (Tutorial != null)
            Tutorial.OnPrepareNextTutorial -= UpdateTutorialFoodSpriteId;

        if (foodUi != null)
            foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialFoodSpriteId;
    }

    private void UpdateTutorialFoodSpriteId()
    {
        try
        {
            // This method is itself the handler for the food UI event, so unsubscribing from the
            // previous food UI first keeps handlers from piling up on each refresh.
            if (foodUi != null)
                foodUi.OnPostClickOrItemSpriteChanged -= UpdateTutorialFoodSpriteId;

            //new api
            foodUi = Singleton<UIManager>.Instance.InGameUI.ContentBar.GetItemUi(itemConfigForFood).transform.GetChild(0).GetComponent<FoodUI>();

            // The food UI is the first child of the content bar item for itemConfigForFood; any
            // exception along that lookup chain is caught below and ends the update without a
            // change.
            if (foodUi == null)
            {
                return;
            }

            var activeFoodId = foodUi.ActiveFood;

            foodUi.OnPostClickOrItemSpriteChanged += UpdateTutorialFoodSpriteId;

            // Tells the tutorial which food sprite to show for this tutorial type.
            Tutorial.SetSpriteId(tutorialType, activeFoodId);

        }
        catch
        {

        }
    }
}
