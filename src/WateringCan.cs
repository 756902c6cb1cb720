using UnityEngine;

/// <summary>
/// The watering can of the content bar. While the child carries it over the scene it tips over and
/// pours: the water particle plays, and its Watering child (wateringCollider) waters every
/// IWaterable under the spout. Let go, it stands up again and falls to the ground like any item.
/// Seeds also grow faster while the can itself is over them, and the sand sprouts things where the
/// stream ends (Seed, Sand).
/// </summary>
public class WateringCan : PLaceableItem
{
    [Tooltip("the water stream under the spout: a child with a trigger Collider2D and the Watering component")]
    public GameObject wateringCollider;

    [Tooltip("optional, the water drops shown while the can pours")]
    public ParticleSystem WaterParticle;

    [Tooltip("rotation of the tipped can around z, in degrees")]
    public float TipAngle = 35f;

    [Tooltip("degrees per second the can turns while it tips over and stands up again")]
    public float TipSpeed = 180f;

    [Tooltip("animator bool set while the can pours, empty for none")]
    public string AnimatorBoolWatering = "giessen";

    /// <summary>
    /// True while the can pours.
    /// </summary>
    [HideInInspector]
    public bool isWatering;

    private float tipped;
    private Animator animator;

    private Animator Animator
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

        if (WaterParticle != null)
        {
            if (on)
            {
                WaterParticle.Play();
            }
            else
            {
                WaterParticle.Stop();
            }
        }
        if (Animator != null && !string.IsNullOrEmpty(AnimatorBoolWatering))
        {
            Animator.SetBool(AnimatorBoolWatering, on);
        }
        PlayAudio playAudio = GetComponent<PlayAudio>();
        if (playAudio != null)
        {
            if (on)
            {
                playAudio.AudioPlay();
            }
            else
            {
                playAudio.AudioStop();
            }
        }
        if (!on && wateringCollider != null)
        {
            Watering watering = wateringCollider.GetComponent<Watering>();
            if (watering != null)
            {
                watering.StopWatering();
            }
        }
    }

    /// <summary>
    /// Tips the can over while it pours and stands it up again after.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        float target = isWatering ? TipAngle : 0f;
        if (tipped != target)
        {
            tipped = Mathf.MoveTowards(tipped, target, TipSpeed * Time.deltaTime);
            transform.localRotation = Quaternion.Euler(0f, 0f, tipped);
        }
    }
}
