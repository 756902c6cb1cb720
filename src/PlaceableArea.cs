/*
 * Computes one world-space box that encloses the bounds of every Collider2D on this object and its
 * children, and stores it in bounds. It runs in edit mode as well. With no collider present, Max
 * and Min throw.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PlaceableArea : MonoBehaviour
{
    public Bounds bounds;

    Vector2 center;
    Vector2 size;

    float xMin;
    float xMax;
    float yMin;
    float yMax;

    void Start()
    {
        CalculateBounds();
    }

    public void CalculateBounds()
    {
        xMax = transform.GetComponentsInChildren<Collider2D>().Select(x => x.bounds.max.x).Max();
        yMax = transform.GetComponentsInChildren<Collider2D>().Select(x => x.bounds.max.y).Max();

        yMin = transform.GetComponentsInChildren<Collider2D>().Select(x => x.bounds.min.y).Min();
        xMin = transform.GetComponentsInChildren<Collider2D>().Select(x => x.bounds.min.x).Min();

        size = new Vector2(xMax - xMin, yMax - yMin);

        // Example: xMin -2 and xMax 4 give a width of 6 and a center x of 1.
        center = new Vector2(xMin + (size.x * 0.5f), yMin + (size.y * 0.5f));

        bounds = new Bounds(center, size);
    }

    void OnDrawGizmos()
    {
    }
}
