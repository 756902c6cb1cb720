using System.Collections;
using UnityEngine;

/// <summary>
/// The present a visitor brings along. While the visitor carries it, it follows the anchor the
/// visitor holds it by; when the visitor puts it down it drops to the level's gift place and stays
/// there as the level's gift, which the level removes on cleanup.
/// </summary>
public class Gift : Element
{
    /// <summary>
    /// Acceleration of the drop, in world units per second squared.
    /// </summary>
    private const float DROP_GRAVITY = 20f;

    private GameObject transportAnchor;
    private IEnumerator dropRoutine;

    /// <summary>
    /// The object the gift is carried by; the gift keeps to its position until it is dropped.
    /// </summary>
    public GameObject TransportAnchor
    {
        get { return transportAnchor; }
        set
        {
            transportAnchor = value;
            FollowAnchor();
        }
    }

    private void LateUpdate()
    {
        FollowAnchor();
    }

    /// <summary>
    /// Lets go of the anchor and drops the gift onto the target; the gift becomes the level's gift.
    /// Without a target it stays where it was let go.
    /// </summary>
    public void DropDown(Transform target)
    {
        transportAnchor = null;

        if (Level != null)
        {
            Level.Gift = this;
        }

        if (dropRoutine != null)
        {
            StopCoroutine(dropRoutine);
            dropRoutine = null;
        }

        if (target == null)
        {
            return;
        }

        dropRoutine = DropRoutine(new Vector3(target.position.x, target.position.y, transform.position.z));
        StartCoroutine(dropRoutine);
    }

    private void FollowAnchor()
    {
        if (transportAnchor == null)
        {
            return;
        }

        // Only x and y follow the anchor; z stays with the gift for its own draw order.
        Vector3 anchor = transportAnchor.transform.position;
        transform.position = new Vector3(anchor.x, anchor.y, transform.position.z);
    }

    private IEnumerator DropRoutine(Vector3 target)
    {
        float speed = 0f;
        while (transform.position != target)
        {
            speed += DROP_GRAVITY * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            yield return null;
        }

        dropRoutine = null;
    }
}
