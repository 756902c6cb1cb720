using UnityEngine;

/// <summary>
/// Sits beside the PathCreator of a level's MoveablePath. It gives the path's points in world
/// space, the stops a character walks along one by one, and finds the point nearest to a position.
/// </summary>
public class FindNearestPointOnPath : MonoBehaviour
{
    private PathCreator pathCreator;

    /// <summary>
    /// The path's points in world space, in the order of the path; empty without a PathCreator.
    /// </summary>
    public Vector3[] Points
    {
        get
        {
            if (pathCreator == null)
            {
                pathCreator = GetComponent<PathCreator>();
            }

            if (pathCreator == null)
            {
                return new Vector3[0];
            }

            VertexPath path = pathCreator.path;
            Vector3[] points = new Vector3[path.NumPoints];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = path.GetPoint(i);
            }
            return points;
        }
    }

    /// <summary>
    /// Index of the path point nearest to the position on the screen plane (x and y), the first
    /// one on a tie; -1 when the path has no points.
    /// </summary>
    public int FindNearestPoint(Vector3 position)
    {
        Vector3[] points = Points;
        int nearest = -1;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < points.Length; i++)
        {
            float distance = Vector2.Distance(position, points[i]);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = i;
            }
        }
        return nearest;
    }
}
