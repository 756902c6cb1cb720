using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An element that the player can pick up and drag (a character, an item, the scissors).
/// Let go, it falls straight down to the next free spot of its level (Level.FindFreeSpot) and is
/// placed there. Seats and machines pin it with SetPlaced(true); picking it up again unplaces it,
/// which they hear through OnPlacedChanged.
/// </summary>
public class PlaceableElement : Element
{
    /// <summary>
    /// Downward acceleration of a fall, in world units per second squared.
    /// </summary>
    private const float FALL_GRAVITY = 20f;

    /// <summary>
    /// Raised with the new state when the element is placed or picked up again.
    /// </summary>
    public event Action<bool> OnPlacedChanged;

    [Tooltip("scale of the element, 0 = take the scale it has when first moved")]
    [SerializeField]
    private float offsetScaleFactor;

    /// <summary>
    /// The running fall, null while the element does not fall.
    /// </summary>
    protected IEnumerator FallingRoutine;

    /// <summary>
    /// The last movement of the drag, in world units.
    /// </summary>
    protected Vector2 dir;

    private bool isDragging;
    private Vector3 grabOffset;
    private Vector2 lastDragPosition;
    private Vector3 positionBeforeDrag;

    public bool IsPlaced { get; protected set; }

    public virtual bool IsDragging
    {
        get { return isDragging; }
        set { isDragging = value; }
    }

    public virtual float OffsetScaleFactor
    {
        get
        {
            if (offsetScaleFactor <= 0f)
            {
                offsetScaleFactor = Mathf.Abs(transform.localScale.y);
            }
            return offsetScaleFactor;
        }
        set
        {
            offsetScaleFactor = value;
        }
    }

    /// <summary>
    /// Width to height of the element, applied to the x scale.
    /// </summary>
    public virtual float AspectRatio
    {
        get { return 1f; }
    }

    public virtual Bounds GetBounds()
    {
        if (Sprite != null)
        {
            return Sprite.bounds;
        }
        return new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>
    /// Moves the element and scales it for its new place.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        transform.position = position;
        AdjustScaling();
    }

    /// <summary>
    /// Placed: resting at its place (landed, or pinned by a seat). OnPlacedChanged is raised when
    /// the state changes and raiseEvent is true.
    /// </summary>
    public void SetPlaced(bool placed, bool raiseEvent = true)
    {
        bool changed = IsPlaced != placed;
        IsPlaced = placed;

        if (changed && raiseEvent && OnPlacedChanged != null)
        {
            OnPlacedChanged(placed);
        }
    }

    /// <summary>
    /// The variant part of the bar slot the element was created from; the items that have
    /// variants (food, drink, marble ...) take the selected one from it.
    /// </summary>
    public virtual void AddItemContext(IItemContext context)
    {
    }

    public override void OnPointerDown(Vector2 position)
    {
        base.OnPointerDown(position);

        if (IsDragging)
        {
            IsDragging = false;
        }
        StopFalling();
        grabOffset = transform.position - new Vector3(position.x, position.y, transform.position.z);
        lastDragPosition = position;

        if (Tutorial != null)
        {
            Tutorial.Reset();
        }
    }

    /// <summary>
    /// The first call picks the element up: it leaves its place and goes back to its base parent.
    /// Every call moves it with the finger.
    /// </summary>
    public override void OnDrag(Vector2 position)
    {
        base.OnDrag(position);

        if (!IsDragging)
        {
            positionBeforeDrag = transform.position;
            StopFalling();
            SetPlaced(false);

            if (baseParent != null && transform.parent != baseParent)
            {
                transform.SetParent(baseParent, true);
            }

            IsDragging = true;
        }

        dir = position - lastDragPosition;
        lastDragPosition = position;
        SetPosition(new Vector3(position.x, position.y, transform.position.z) + grabOffset);
    }

    /// <summary>
    /// Let go after a drag, the element is placed (PlaceCharacter); a seat that took it in OnDrop
    /// has cancelled the drag already.
    /// </summary>
    public override void OnPointerUp(Vector2 position)
    {
        base.OnPointerUp(position);

        if (IsDragging)
        {
            IsDragging = false;
            PlaceCharacter(position);
        }

        EnableTutorialOnPointerUp();
    }

    public override void CancelAction()
    {
        if (IsDragging)
        {
            IsDragging = false;
        }
        StopFalling();

        base.CancelAction();
    }

    /// <summary>
    /// Lets the element fall down to the next free spot below it. Without a free spot it goes back
    /// to where it was picked up; outside a level it stays where it is.
    /// </summary>
    protected virtual void PlaceCharacter(Vector2 position)
    {
        Vector2 spot;
        if (Level == null)
        {
            SetPlaced(true);
            FinishFallDown();
            return;
        }

        if (!Level.FindFreeSpot(PivotPoint, out spot))
        {
            SetPosition(positionBeforeDrag);
            spot = PivotPoint;
        }

        Vector3 target = transform.position + new Vector3(0f, spot.y - PivotPoint.y, 0f);
        FallingRoutine = FallDownCoroutine(target);
        StartCoroutine(FallingRoutine);
    }

    protected virtual void BeginFallDown()
    {
    }

    /// <summary>
    /// Called every step of a fall with the distance still to fall.
    /// </summary>
    public virtual void FallDown(float distance)
    {
    }

    /// <summary>
    /// The element has landed and is placed.
    /// </summary>
    protected virtual void FinishFallDown()
    {
    }

    /// <summary>
    /// Shows the tutorial bubble again after the element was let go.
    /// </summary>
    protected virtual void EnableTutorialOnPointerUp()
    {
        if (Tutorial != null)
        {
            Tutorial.StartTutorials();
        }
    }

    /// <summary>
    /// Keeps the element's x scale at AspectRatio times its y scale; the sign of x (a flip) stays.
    /// </summary>
    protected virtual void AdjustScaling()
    {
        float sign = transform.localScale.x < 0f ? -1f : 1f;
        transform.localScale = new Vector3(sign * AspectRatio * OffsetScaleFactor, OffsetScaleFactor, transform.localScale.z);
    }

    /// <summary>
    /// The scale follows the element's place every frame, also while something else moves it.
    /// </summary>
    protected virtual void LateUpdate()
    {
        AdjustScaling();
    }

    protected virtual void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(PivotPoint, 0.1f);
    }

    private IEnumerator FallDownCoroutine(Vector3 target)
    {
        BeginFallDown();

        float speed = 0f;
        while (transform.position.y > target.y)
        {
            speed += FALL_GRAVITY * Time.deltaTime;
            float y = Mathf.Max(target.y, transform.position.y - speed * Time.deltaTime);
            SetPosition(new Vector3(transform.position.x, y, transform.position.z));
            FallDown(transform.position.y - target.y);
            yield return null;
        }

        FallingRoutine = null;
        SetPlaced(true);
        FinishFallDown();
    }

    private void StopFalling()
    {
        if (FallingRoutine != null)
        {
            StopCoroutine(FallingRoutine);
            FallingRoutine = null;
        }
    }
}
