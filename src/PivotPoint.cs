/*
 * Keeps a bounding box for one sprite or a group of child sprites and maps a normalized pivot
 * inside it to a world point. SetDirty only flags the box, and the next Update recomputes it, so
 * Position reads the bounds from the last recalculation. Writing Position moves the transform so
 * the pivot lands on the given point, then recomputes the bounds at once. The IPivotPoint property
 * forwards to Position.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PivotPoint : MonoBehaviour, IPivotPoint
{
	public Pivot Point = new Pivot();
	public Bounds bounds;
	Vector2 center, size;
	public SpriteRenderer SpriteRenderer;
	float xMin, xMax, yMin, yMax;
	public bool NegativY = false;

	private bool isDirty;


	public void SetDirty()
	{
		isDirty = true;
	}

	void Update()
	{
		if (isDirty)
		{
			CalculateBounds();
		}
	}

	/// <summary>
	/// With no SpriteRenderer assigned, builds the union of all renderer bounds in this hierarchy,
	/// this object's own included; Max and Min throw if the hierarchy holds no SpriteRenderer at
	/// all.
	/// </summary>
	void CalculateBounds()
	{
		if (SpriteRenderer == null)
		{
			xMax = transform.GetComponentsInChildren<SpriteRenderer>().Select(x => x.bounds.max.x).Max();
			yMax = transform.GetComponentsInChildren<SpriteRenderer>().Select(x => x.bounds.max.y).Max();

			yMin = transform.GetComponentsInChildren<SpriteRenderer>().Select(x => x.bounds.min.y).Min();
			xMin = transform.GetComponentsInChildren<SpriteRenderer>().Select(x => x.bounds.min.x).Min();

			size = new Vector2(xMax - xMin, yMax - yMin);
			center = new Vector2(xMin + size.x * 0.5f, yMin + size.y * 0.5f);
			bounds = new Bounds(center, size);
		}
		else
		{
			bounds = SpriteRenderer.bounds;
		}


		isDirty = false;
	}

	private Bounds GetBoundsFromChild(Transform child)
	{
		if (child.GetComponent<SpriteRenderer>() != null)
		{
			return child.GetComponent<SpriteRenderer>().bounds;
		}
		else if (child.GetComponent<Collider2D>() != null)
		{
			return child.GetComponent<Collider2D>().bounds;
		}

		return new Bounds();
	}



	public Vector2 Position
	{
		get
		{
			// Interpolates across the box: with min.x 2, max.x 6 and Point.X 0.25, the pivot X is
			// 3.
			float resultX = Mathf.Lerp(bounds.min.x, bounds.max.x, Point.X);
			float resultY = 0;

			if (NegativY == true)
			{
				resultY = -100;
			}
			else
			{
				resultY = Mathf.Lerp(bounds.min.y, bounds.max.y, Point.Y);
			}

			return new Vector2(resultX, resultY);
		}
		set
		{
			float x = Mathf.Lerp(bounds.min.x, bounds.max.x, Point.X);
			float y = Mathf.Lerp(bounds.min.y, bounds.max.y, Point.Y);

			Debug.Log("NEWPOST: " + new Vector2(x, y) + "GetX: " + x + " GetY: " + y);

			// Shifts by the gap between the target and the current pivot: with the pivot at (3,1),
			// the transform at (0,0) and a target of (5,1), the transform moves to (2,0).
			transform.position = value + transform.position.XY() - new Vector2(x, y);
			CalculateBounds();
			Debug.Log("NCalcPosition: " + transform.position);
		}
	}

	Vector2 IPivotPoint.PivotPoint { get => Position; set => Position = value; }

	[System.Serializable]
	public class Pivot
	{

		[Range(0, 1)]
		public float X;
		[Range(0, 1)]
		public float Y;
		public Vector2 Get()
		{
			return new Vector2(X, Y);
		}
	}
}
