using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of every object in a level that takes touches: the InputHandler sends it pointer down and
/// up, taps and drags, and the elements dropped on it.
/// Subclasses declare their own Awake and Start, so nothing here relies on them: the sprite, the
/// level and the tutorial bubble are looked up on first use.
/// </summary>
public class Element : MonoBehaviour, IInputHandle
{
    [Tooltip("raised on every tap on the element")]
    public UnityEvent ClickAction = new UnityEvent();

    [Tooltip("offset from the position to the point the element stands on")]
    public Vector3 OffsetPivotPoint;

    [SerializeField]
    private SpriteRenderer sprite;

    [Tooltip("the tutorial bubble of this element, leave empty to take the one in the children")]
    [SerializeField]
    private CharacterTutorial tutorial;

    [SerializeField]
    private bool disableInput;

    private Level level;
    private bool tutorialSearched;
    private int sortingOrder;

    /// <summary>
    /// The level above the element in the hierarchy (inactive levels too), unless one was set.
    /// Null when the element is in no level.
    /// </summary>
    public Level Level
    {
        get
        {
            if (level == null)
            {
                for (Transform parent = transform; parent != null; parent = parent.parent)
                {
                    Level found = parent.GetComponent<Level>();
                    if (found != null)
                    {
                        level = found;
                        break;
                    }
                }
            }
            return level;
        }
        set
        {
            level = value;
        }
    }

    /// <summary>
    /// The element's own sprite renderer.
    /// </summary>
    public SpriteRenderer Sprite
    {
        get
        {
            if (sprite == null)
            {
                sprite = GetComponent<SpriteRenderer>();
            }
            return sprite;
        }
    }

    /// <summary>
    /// The tutorial bubble over the element, or null when it has none.
    /// </summary>
    public CharacterTutorial Tutorial
    {
        get
        {
            if (tutorial == null && !tutorialSearched)
            {
                tutorialSearched = true;
                tutorial = GetComponentInChildren<CharacterTutorial>(true);
            }
            return tutorial;
        }
    }

    /// <summary>
    /// While true the InputHandler passes over the element, as if it were not there.
    /// </summary>
    public bool DisableInput
    {
        get { return disableInput; }
        set { disableInput = value; }
    }

    /// <summary>
    /// The parent the element goes back to when it is picked up (the level it belongs to).
    /// </summary>
    public Transform baseParent { get; set; }

    /// <summary>
    /// The world point the element stands on; setting it moves the element there.
    /// </summary>
    public Vector3 PivotPoint
    {
        get
        {
            return transform.position + OffsetPivotPoint;
        }
        set
        {
            Vector3 pivot = PivotPoint;
            transform.position += new Vector3(value.x - pivot.x, value.y - pivot.y, 0f);
        }
    }

    /// <summary>
    /// The order the SortingComponent gave the element.
    /// </summary>
    public int SortingOrder
    {
        get { return sortingOrder; }
        set { sortingOrder = value; }
    }

    public virtual void OnPointerDown(Vector2 position)
    {
    }

    public virtual void OnPointerUp(Vector2 position)
    {
    }

    /// <summary>
    /// A tap on the element.
    /// </summary>
    public virtual void OnClick(Vector2 position)
    {
        if (ClickAction != null)
        {
            ClickAction.Invoke();
        }
    }

    public virtual void OnDrag(Vector2 position)
    {
    }

    public virtual void OnDragEnd(Vector2 position)
    {
    }

    /// <summary>
    /// Another element was dragged onto this one and let go.
    /// </summary>
    public virtual void OnDrop(Element element)
    {
    }

    /// <summary>
    /// Stops whatever the element does with the touch.
    /// </summary>
    public virtual void CancelAction()
    {
    }

    /// <summary>
    /// Tells the tutorial that the step of this element's TutorialElement is done.
    /// </summary>
    public void SetTutorialElementUsed()
    {
        TutorialElement tutorialElement = GetComponent<TutorialElement>();
        if (tutorialElement != null)
        {
            tutorialElement.ElementIsUsed();
        }
    }

    protected virtual void Update()
    {
    }
}
