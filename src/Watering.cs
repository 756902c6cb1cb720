using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The water stream under the spout of the watering can: a child of the can with a trigger
/// Collider2D (the can's wateringCollider). While its can pours, every IWaterable the stream
/// touches (seed, sand hill, plant, sand) is told WaterEnter when the water reaches it, WaterStay
/// on each physics step after, and WaterExit when the water leaves it or the can stops pouring.
/// </summary>
public class Watering : MonoBehaviour
{
    private WateringCan can;

    // the colliders inside the stream now, with the waterable each belongs to
    private readonly Dictionary<Collider2D, IWaterable> touching = new Dictionary<Collider2D, IWaterable>();

    // the waterables that have had WaterEnter and not yet WaterExit, with the frame of their last call
    private readonly Dictionary<IWaterable, int> watered = new Dictionary<IWaterable, int>();

    private WateringCan Can
    {
        get
        {
            if (can == null)
            {
                can = GetComponentInParent<WateringCan>();
            }
            return can;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        Touch(collision);
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        Touch(collision);
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        IWaterable waterable;
        if (!touching.TryGetValue(collision, out waterable))
        {
            return;
        }
        touching.Remove(collision);
        // A waterable with more colliders stays watered while one of them is in the stream.
        if (!touching.ContainsValue(waterable))
        {
            Leave(waterable);
        }
    }

    void OnDisable()
    {
        StopWatering();
        touching.Clear();
    }

    /// <summary>
    /// The can stops pouring: everything watered now gets WaterExit. What stays in the stream is
    /// watered again when the can pours again.
    /// </summary>
    public void StopWatering()
    {
        foreach (IWaterable waterable in new List<IWaterable>(watered.Keys))
        {
            Leave(waterable);
        }
    }

    private void Touch(Collider2D collision)
    {
        // The waterable is the collider's object or the nearest parent that is one.
        IWaterable waterable = collision.GetComponentInParent<IWaterable>();
        if (waterable == null)
        {
            return;
        }
        touching[collision] = waterable;

        if (Can == null || !Can.isWatering)
        {
            return;
        }

        int lastFrame;
        if (!watered.TryGetValue(waterable, out lastFrame))
        {
            watered[waterable] = Time.frameCount;
            waterable.WaterEnter();
        }
        else if (lastFrame != Time.frameCount)
        {
            // once a step, also when more than one of its colliders is in the stream
            watered[waterable] = Time.frameCount;
            waterable.WaterStay();
        }
    }

    private void Leave(IWaterable waterable)
    {
        if (!watered.Remove(waterable))
        {
            return;
        }
        // A waterable that was destroyed meanwhile (a washed away sand hill) is not told.
        Object waterableObject = waterable as Object;
        if (waterableObject != null)
        {
            waterable.WaterExit();
        }
    }
}
