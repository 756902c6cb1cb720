using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Extension methods that the game's scripts use without importing a namespace.
/// </summary>
public static class Extensions
{
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T existing = component.GetComponent<T>();
        return existing != null ? existing : component.gameObject.AddComponent<T>();
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source.ToList())
        {
            action(item);
        }
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
    {
        int index = 0;
        foreach (T item in source.ToList())
        {
            action(item, index++);
        }
    }

    /// <summary>
    /// The world-space area that an orthographic camera shows.
    /// </summary>
    public static Bounds OrthographicBounds(this Camera camera)
    {
        float height = camera.orthographicSize * 2f;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
    }

    public static Vector2 XY(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    public static Vector3 XYZ(this Vector2 vector)
    {
        return new Vector3(vector.x, vector.y, 0f);
    }

    /// <summary>
    /// World-space rectangle of a RectTransform: x/y the bottom-left corner, width/height the world size.
    /// </summary>
    public static Rect GetWorldRect(this RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }

    /// <summary>
    /// A new random order of the elements (Fisher-Yates).
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        List<T> list = source.ToList();
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
        return list;
    }

    /// <summary>
    /// "#RRGGBB" or "#RRGGBBAA" as a Color.
    /// </summary>
    public static Color ToColor(this string hex)
    {
        string digits = hex.TrimStart('#');
        float Channel(int i) => i + 2 <= digits.Length ? int.Parse(digits.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(Channel(0), Channel(2), Channel(4), Channel(6));
    }
}
