// Stand-in for UnityEngine's 2D colliders (Collider2D, BoxCollider2D, PolygonCollider2D), written for this project: only what src calls.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[EngineData] internal bool isTriggerValue;
		[EngineData] internal Vector2 offsetValue;
		[EngineData] internal bool shapeSet;

		internal Collider2D() { PhysicsWorld2D.Add(this); }

		public bool isTrigger { get { return isTriggerValue; } set { isTriggerValue = value; } }
		public Vector2 offset { get { return offsetValue; } set { offsetValue = value; } }

		/// <summary>The Rigidbody2D on this object or the nearest parent, else null.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parentValue)
				{
					var rb = t.gameObjectValue.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>The world box around the shape (z: the object's z, no depth); empty while the collider is off.</summary>
		public Bounds bounds
		{
			get
			{
				if (!IsLive) return new Bounds(Vector3.zero, Vector3.zero);
				Geometry2D.Box(WorldShape(), out var min, out var max);
				return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
			}
		}

		/// <summary>True when the world point lies in the shape; always false while the collider is off.</summary>
		public bool OverlapPoint(Vector2 point) { return IsLive && Geometry2D.Contains(WorldShape(), point); }

		internal bool IsLive { get { return !destroyed && enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }

		internal virtual Shape2D WorldShape() { return Shape2D.Polygon(new Vector2[] { World(offsetValue) }); }
		internal Vector2 World(Vector2 local) { return transform.TransformPoint(new Vector3(local.x, local.y, 0f)); }
		internal virtual void FitTo(Vector2 spriteSize) { }

		// As when Unity adds a collider to a sprite: it takes the size of the sprite, unless a size was given.
		void Awake()
		{
			if (shapeSet) return;
			shapeSet = true;
			var sr = gameObjectValue.GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null) FitTo(sr.sprite.bounds.size);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[EngineData] internal Vector2 sizeValue = new Vector2(1f, 1f);

		public Vector2 size { get { return sizeValue; } set { sizeValue = value; shapeSet = true; } }

		internal override Shape2D WorldShape()
		{
			float hx = sizeValue.x / 2f, hy = sizeValue.y / 2f;
			var o = offsetValue;
			return Shape2D.Polygon(new[]
			{
				World(new Vector2(o.x - hx, o.y - hy)), World(new Vector2(o.x + hx, o.y - hy)),
				World(new Vector2(o.x + hx, o.y + hy)), World(new Vector2(o.x - hx, o.y + hy))
			});
		}
		internal override void FitTo(Vector2 spriteSize) { sizeValue = spriteSize; }
	}

	public class PolygonCollider2D : Collider2D
	{
		[EngineData] internal Vector2[] pointsValue = new Vector2[0];

		internal override Shape2D WorldShape() { return Shape2D.Polygon(pointsValue.Select(p => World(p + offsetValue)).ToArray()); }
		internal override void FitTo(Vector2 spriteSize)
		{
			float hx = spriteSize.x / 2f, hy = spriteSize.y / 2f;
			pointsValue = new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) };
		}
	}
}
