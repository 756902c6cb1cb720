using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial bubble over a character or an animal: it shows the icon of the first step of its
/// tutorial manager that is not used yet, and moves on to the next step when that one is used.
/// </summary>
public class CharacterTutorial : MonoBehaviour
{
    [Tooltip("the bubble that is shown while a step waits")]
    public GameObject Bubble;
    [Tooltip("shows the icon of the waiting step inside the bubble")]
    public SpriteRenderer Icon;

    public TutorialManager activeTutorialManager;

    /// <summary>
    /// Raised before the next step is shown, so listeners can set the sprite ids first.
    /// </summary>
    public event Action OnPrepareNextTutorial;

    private List<TutorialManager.CharacterTutorialElement> elements = new List<TutorialManager.CharacterTutorialElement>();
    private Dictionary<TutorialConfig.TutorialType, int> spriteIds = new Dictionary<TutorialConfig.TutorialType, int>();
    private TutorialManager.CharacterTutorialElement activeElement;
    private bool isRunning;
    private bool isStopped;

    /// <summary>
    /// Without a Set call the bubble takes the steps of the tutorial manager above it; a Reset
    /// before this keeps the bubble hidden.
    /// </summary>
    private void Start()
    {
        if (activeTutorialManager == null)
        {
            TutorialManager manager = GetComponentInParent<TutorialManager>();
            if (manager != null)
            {
                Bind(manager.CharacterTutorialElements, manager);
                if (!isStopped)
                {
                    StartTutorials();
                }
                return;
            }
        }

        if (!isRunning)
        {
            ShowBubble(false);
        }
    }

    /// <summary>
    /// Takes the steps and the manager that keeps their state, then shows the first open step.
    /// </summary>
    public void Set(List<TutorialManager.CharacterTutorialElement> tutorialElements, TutorialManager manager)
    {
        Bind(tutorialElements, manager);
        StartTutorials();
    }

    private void Bind(List<TutorialManager.CharacterTutorialElement> tutorialElements, TutorialManager manager)
    {
        if (activeTutorialManager != null)
        {
            activeTutorialManager.OnTutorialElementUsed -= OnTutorialElementUsed;
        }

        activeTutorialManager = manager;
        elements = tutorialElements != null ? tutorialElements : new List<TutorialManager.CharacterTutorialElement>();

        if (activeTutorialManager != null)
        {
            activeTutorialManager.OnTutorialElementUsed += OnTutorialElementUsed;
        }
    }

    /// <summary>
    /// Shows the first step that is not used yet; when every step is used the bubble stays hidden.
    /// </summary>
    public void StartTutorials()
    {
        isRunning = true;
        isStopped = false;
        activeElement = null;

        if (activeTutorialManager != null)
        {
            foreach (TutorialManager.CharacterTutorialElement element in elements)
            {
                if (element != null && element.Type != TutorialConfig.TutorialType.Nothing && !activeTutorialManager.IsUsed(element.Type))
                {
                    activeElement = element;
                    break;
                }
            }
        }

        if (activeElement == null)
        {
            ShowBubble(false);
            return;
        }

        if (OnPrepareNextTutorial != null)
        {
            OnPrepareNextTutorial();
        }

        // A listener may have reset the bubble meanwhile.
        if (activeElement == null)
        {
            return;
        }

        UpdateIcon();
        ShowBubble(true);
    }

    /// <summary>
    /// Hides the bubble until StartTutorials is called again.
    /// </summary>
    public void Reset()
    {
        isRunning = false;
        isStopped = true;
        activeElement = null;
        ShowBubble(false);
    }

    /// <summary>
    /// Selects which icon of the step is shown, e.g. the food the bar slot shows now.
    /// </summary>
    public void SetSpriteId(TutorialConfig.TutorialType type, int spriteId)
    {
        spriteIds[type] = spriteId;

        if (activeElement != null && activeElement.Type == type)
        {
            UpdateIcon();
        }
    }

    private void OnTutorialElementUsed(TutorialConfig.TutorialType type)
    {
        if (isRunning)
        {
            StartTutorials();
        }
    }

    /// <summary>
    /// An id outside the icon list shows the first icon.
    /// </summary>
    private void UpdateIcon()
    {
        if (Icon == null || activeElement == null || activeElement.Sprites.Count == 0)
        {
            return;
        }

        int spriteId;
        if (!spriteIds.TryGetValue(activeElement.Type, out spriteId) || spriteId < 0 || spriteId >= activeElement.Sprites.Count)
        {
            spriteId = 0;
        }

        Icon.sprite = activeElement.Sprites[spriteId];
    }

    private void ShowBubble(bool show)
    {
        if (Bubble != null)
        {
            Bubble.SetActive(show);
        }
    }

    private void OnDestroy()
    {
        if (activeTutorialManager != null)
        {
            activeTutorialManager.OnTutorialElementUsed -= OnTutorialElementUsed;
        }
    }
}
