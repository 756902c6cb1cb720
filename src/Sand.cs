/*
 * Sand area that sprouts prefab objects where an active watering can's collider touches it, and
 * notifies shovels passing over it. Each physics frame that a watering can stays in the trigger, a
 * random roll gives a small chance to test the lower-left corner of the watering collider's bounds
 * against the child colliders gathered in Start. On a hit, a small prefab is spawned at that point
 * unless a Plant is already there; once maxObjects exist, the oldest object is destroyed instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Sand : MonoBehaviour, IWaterable
{

    public GameObject Prefab;

    WateringCan watering;

    public List<Collider2D> Colliders = new List<Collider2D>();

    public int maxObjects = 20;

    public Queue<GameObject> createdObjects = new Queue<GameObject>();

    void Start()
    {

        Colliders = transform.GetComponentsInChildren<Collider2D>().ToList();
    }

    public void WaterEnter()
    {

    }

    public void WaterExit()
    {

    }

    public void WaterStay()
    {

    }

    void OnTriggerStay2D(Collider2D collision)
    {

        // The can is cached from the first matching collider and cleared only when a WateringCan
        // leaves; a collider with only Watering passes this test but leaves the cache null.
        if (collision.GetComponent<Watering>() != null || collision.GetComponent<WateringCan>() != null)
        {
            if (watering == null)
            {
                watering = collision.GetComponent<WateringCan>();
            }

            if (watering != null && watering.isWatering)
            {
                int value = UnityEngine.Random.Range(0, 101);

                // Only 99 and 100 out of 0..100 pass, so roughly 2 in 101 frames of watering try
                // to sprout.
                if (value > 98)
                {
                    var min = watering.wateringCollider.GetComponent<Collider2D>().bounds.min;

                    // Each overlapping child collider acts on its own, so several overlapping
                    // children can spawn several objects at one point in the same frame.
                    foreach (var collider in Colliders)
                    {
                        if (collider.OverlapPoint(min))
                        {
                            // At the cap, this pass only removes the oldest object; a later
                            // successful roll can spawn again.
                            if (createdObjects.Count >= maxObjects)
                            {
                                GameObject item = createdObjects.Dequeue();

                                if (item != null)
                                {
                                    Destroy(item.gameObject);
                                }
                            }
                            else
                            {
                                var createdObj = CreateObject(min);

                                if (createdObj != null)
                                {
                                    createdObjects.Enqueue(createdObj);
                                }
                            }
                        }
                    }
                }
            }
        }

        Shovel shovel = collision.GetComponent<Shovel>();

        if (shovel != null)
        {
            shovel.OnOverSand();
        }
    }

    GameObject CreateObject(Vector2 pos)
    {
        // A Plant hit anywhere along the cast from this point cancels the spawn.
        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector3.forward);

        foreach (var hit in hits)
        {
            if (hit.collider.GetComponent<Plant>() != null)
            {
                return null;
            }
        }

        GameObject obj = Instantiate(Prefab, transform);
        // Scale is fixed at 0.3 in x and y, with z set to 0.
        obj.transform.localScale = new Vector3(0.3f, 0.3f, 0);

        obj.transform.position = pos;

        return obj;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<WateringCan>() != null)
        {
            watering = null;
        }
    }
}
