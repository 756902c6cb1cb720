using UnityEngine;

/// <summary>
/// The shovel of the content bar. Carried into a sand hill with its child "ShovelArea" it builds
/// the hill up: the hill grows while the area is inside it and tells the shovel through
/// OnModulating. The sand tells it on every physics step that it is over the sand (OnOverSand).
/// Let go while building, or lying where a hill is placed or grows, the
/// hill takes it in front of itself (SandHill.SetShovelParented), so the shovel neither hides
/// behind the hill nor goes on building it alone; picked up again, the hill lets it go.
/// </summary>
public class Shovel : PLaceableItem
{
    // the hill the shovel builds now, and the hill that holds it in front of itself
    private SandHill modulatingHill;
    private SandHill holdingHill;

    void Awake()
    {
        // The trigger messages between the shovel and the sand or the hills need a body on one
        // side; a kinematic one moves only with the finger.
        this.GetOrAddComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Called by the sand on every physics step while the shovel is over it.
    /// </summary>
    public void OnOverSand()
    {
    }

    /// <summary>
    /// The hill starts (true) or stops (false) growing under the shovel's area.
    /// </summary>
    public void OnModulating(bool on, SandHill hill)
    {
        if (on)
        {
            modulatingHill = hill;
        }
        else if (modulatingHill == hill)
        {
            modulatingHill = null;
        }
    }

    /// <summary>
    /// Asked by a hill that was placed or grew over the shovel's position: a shovel that lies
    /// there is taken in front of the hill. A carried shovel is building and stays in the hand.
    /// </summary>
    public void CheckForSandhillIssue(SandHill hill)
    {
        if (IsDragging || hill == holdingHill)
        {
            return;
        }
        TakeInFrontOf(hill);
    }

    /// <summary>
    /// The hill has put the shovel under its place in front of itself (true), or given it back to
    /// the level (false), when the hill is washed away or the shovel is picked up.
    /// </summary>
    public void OnSandHillRemovesShovel(bool removed)
    {
        if (!removed)
        {
            holdingHill = null;
            return;
        }

        if (holdingHill == null)
        {
            holdingHill = GetComponentInParent<SandHill>();
        }
        bool wasMoving = IsDragging || FallingRoutine != null;
        CancelAction();

        // The shovel stands on the hill's place for it.
        if (transform.parent != null)
        {
            PivotPoint = transform.parent.position;
        }
        SetPlaced(true);
        if (GetComponent<PivotPoint>() != null)
        {
            GetComponent<PivotPoint>().SetDirty();
        }
        if (wasMoving)
        {
            PlaceInScene();
        }
    }

    /// <summary>
    /// Picked up from a hill that holds it, the hill lets it go first.
    /// </summary>
    public override void OnDrag(Vector2 position)
    {
        if (!IsDragging && holdingHill != null)
        {
            holdingHill.SetShovelParented(false, null);
            holdingHill = null;
        }
        base.OnDrag(position);
    }

    /// <summary>
    /// Let go while building a hill, the shovel goes in front of that hill instead of falling
    /// behind it.
    /// </summary>
    public override void OnPointerUp(Vector2 position)
    {
        if (IsDragging && modulatingHill != null && !PlacableRect.Contains(position))
        {
            TakeInFrontOf(modulatingHill);
        }
        base.OnPointerUp(position);
    }

    private void TakeInFrontOf(SandHill hill)
    {
        if (holdingHill != null)
        {
            holdingHill.SetShovelParented(false, null);
        }
        holdingHill = hill;
        hill.SetShovelParented(true, this);
    }
}
