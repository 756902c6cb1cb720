using UnityEngine;

/// <summary>
/// The watering can of the content bar. While the child carries it over the scene it pours: its
/// Watering child (wateringCollider) waters every IWaterable under the spout. Let go, it falls to
/// the ground like any item.
/// Seeds also grow faster while the can itself is over them, and the sand sprouts things where the
/// stream ends (Seed, Sand).
/// </summary>
public class WateringCan : PLaceableItem
{
    [Tooltip("the water stream under the spout: a child with a trigger Collider2D and the Watering component")]
    public GameObject wateringCollider;

    /// <summary>
    /// True while the can pours.
    /// </summary>
    [HideInInspector]
    public bool isWatering;

    void Awake()
    {
        // The trigger messages between the can and what it waters need a body on one side; a
        // kinematic one moves only with the finger.
        this.GetOrAddComponent<Rigidbody2D>().isKinematic = true;
    }

    /// <summary>
    /// Carried over the scene the can pours; over the content bar it does not.
    /// </summary>
    public override void OnDrag(Vector2 position)
    {
        base.OnDrag(position);
        SetWatering(IsDragging && !PlacableRect.Contains(position));
    }

    public override void OnPointerUp(Vector2 position)
    {
        SetWatering(false);
        base.OnPointerUp(position);
    }

    public override void CancelAction()
    {
        SetWatering(false);
        base.CancelAction();
    }

    void OnDisable()
    {
        SetWatering(false);
    }

    private void SetWatering(bool on)
    {
        if (isWatering == on)
        {
            return;
        }
        isWatering = on;

        if (!on && wateringCollider != null)
        {
            Watering watering = wateringCollider.GetComponent<Watering>();
            if (watering != null)
            {
                watering.StopWatering();
            }
        }
    }
}
