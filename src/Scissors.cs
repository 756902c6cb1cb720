/*
 * A draggable pair of scissors that plays its sound and sets an animator bool while pressed.
 * StopScissering ends the cut and destroys the scissors on release, at drag end, or when they move
 * more than one unit from the assigned bush. GetComponentAttribute is a field attribute whose
 * constructor only writes a log line.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = false)]
public class GetComponentAttribute : Attribute
{
    /// <summary>
    /// The type argument is neither stored nor read.
    /// </summary>
    public GetComponentAttribute(Type type)
    {
        Debug.Log("Attribute is in use");
    }
}

public class Scissors : PlaceableElement
{
    public string AnimationName;
    private Animator animator;

    /// <summary>
    /// The component is looked up lazily and any exception is swallowed, leaving null, so callers
    /// check for null before using it.
    /// </summary>
    public Animator Animator
    {
        get
        {
            if (animator == null)
            {
                try
                {
                    animator = GetComponent<Animator>();
                }
                catch (Exception)
                {

                }
            }
            return animator;
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    public override void OnPointerDown(Vector2 position)
    {
        if (SoundHelper.SoundEnabled)
        {
            GetComponent<AudioSource>().Play();
        }
        if(Animator != null){
            // AnimationName names the animator bool that is true while cutting and set back to
            // false in StopScissering.
            Animator.SetBool(AnimationName, true);
        }

        base.OnPointerDown(position);
    }

    /// <summary>
    /// Failures while stopping the sound or in the base handler are swallowed so that
    /// StopScissering always runs.
    /// </summary>
    public override void OnPointerUp(Vector2 position)
    {
        try
        {
            GetComponent<AudioSource>().Stop();

            base.OnPointerUp(position);
        }
        catch (Exception)
        {

        }
        StopScissering();
    }
    protected override void Update()
    {
        // The bush's MidPoint wins over its PivotPoint, which wins over its transform. For
        // example, scissors at (0, 0) and a midpoint at (1.2, 0.5) are 1.3 apart, so cutting
        // stops.
        if (bush != null)
        {
            Vector3 pos = bush.transform.position;
            if (bush.GetComponent<PivotPoint>() != null)
            {
                pos = bush.GetComponent<PivotPoint>().Position;
            }
            if (bush.MidPoint != null)
            {
                pos = bush.MidPoint.position;
            }

            float distance = Vector2.Distance(transform.position, pos);

            if (distance > 1)
            {
                StopScissering();
            }
        }
        base.Update();
    }

    public override void OnDragEnd(Vector2 position)
    {
        base.OnDragEnd(position);
        StopScissering();
    }

    public Bush bush;

    /// <summary>
    /// The bush, if one is set, is told that cutting stopped. Every stop ends by destroying the
    /// scissors, so release, drag end and moving away each use them up.
    /// </summary>
    void StopScissering(){
        // The bush's collider is turned back on only when the bush has Elements.
        if (bush != null && bush.Elements != null){
            bush.GetComponent<BoxCollider2D>().enabled = true;
        }
        if (bush != null)
        {
            bush.OnCuttinStop();
        }
        if (Animator != null)
        {
            Animator.SetBool(AnimationName, false);
        }
        DestroyScissors();
    }

    void DestroyScissors()
    {
        try
        {
            Destroy(gameObject);
        }
        catch (Exception)
        {
        }
    }

    public override void OnDrag(Vector2 position)
    {
        base.OnDrag(position);
    }
}
