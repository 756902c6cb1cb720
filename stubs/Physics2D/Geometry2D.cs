// Stand-in helper for UnityEngine's 2D physics shapes, written for this project: world shapes (polygons) and the point, overlap and ray tests on them.
using System;

namespace UnityEngine
{
	/// <summary>A collider's shape in world space: a polygon (points, any winding, may be concave).</summary>
	internal struct Shape2D
	{
		public Vector2[] points;
		public static Shape2D Polygon(Vector2[] points) { return new Shape2D { points = points }; }
	}

	internal static class Geometry2D
	{
		const float Eps = 1e-5f;

		public static void Box(Shape2D s, out Vector2 min, out Vector2 max)
		{
			if (s.points.Length == 0) { min = max = Vector2.zero; return; }
			min = max = s.points[0];
			foreach (var p in s.points)
			{
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}

		public static bool BoxesOverlap(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
		{
			return minA.x <= maxB.x + Eps && minB.x <= maxA.x + Eps && minA.y <= maxB.y + Eps && minB.y <= maxA.y + Eps;
		}

		public static bool Contains(Shape2D s, Vector2 p)
		{
			var pts = s.points;
			int n = pts.Length;
			if (n == 0) return false;
			bool inside = false;
			for (int i = 0, j = n - 1; i < n; j = i++)
			{
				Vector2 a = pts[j], b = pts[i];
				if (SegmentDistanceSq(p, a, b) <= Eps * Eps) return true;
				if ((b.y > p.y) != (a.y > p.y) && p.x < (a.x - b.x) * (p.y - b.y) / (a.y - b.y) + b.x) inside = !inside;
			}
			return inside;
		}

		public static bool Overlap(Shape2D a, Shape2D b)
		{
			if (a.points.Length == 0 || b.points.Length == 0) return false;
			foreach (var p in a.points) if (Contains(b, p)) return true;
			foreach (var p in b.points) if (Contains(a, p)) return true;
			for (int i = 0, j = a.points.Length - 1; i < a.points.Length; j = i++)
				for (int k = 0, l = b.points.Length - 1; k < b.points.Length; l = k++)
					if (SegmentsCross(a.points[j], a.points[i], b.points[l], b.points[k])) return true;
			return false;
		}

		public static float SegmentDistanceSq(Vector2 p, Vector2 a, Vector2 b)
		{
			var ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len <= 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
			return (p - (a + ab * t)).sqrMagnitude;
		}

		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
			if (((d1 > Eps && d2 < -Eps) || (d1 < -Eps && d2 > Eps)) && ((d3 > Eps && d4 < -Eps) || (d3 < -Eps && d4 > Eps))) return true;
			// touching or collinear
			return SegmentDistanceSq(c, a, b) <= Eps * Eps || SegmentDistanceSq(d, a, b) <= Eps * Eps
				|| SegmentDistanceSq(a, c, d) <= Eps * Eps || SegmentDistanceSq(b, c, d) <= Eps * Eps;
		}

		/// <summary>Distance along a ray (direction of length 1) to the shape; 0 when the origin is inside; false when missed within maxDistance.</summary>
		public static bool Ray(Shape2D s, Vector2 origin, Vector2 dir, float maxDistance, out float distance)
		{
			distance = 0f;
			if (Contains(s, origin)) return true;
			float best = float.PositiveInfinity;
			var pts = s.points;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
			{
				Vector2 a = pts[j], e = pts[i] - pts[j];
				float den = Cross(dir, e);
				if (Math.Abs(den) < 1e-9f) continue;
				float t = Cross(a - origin, e) / den, u = Cross(a - origin, dir) / den;
				if (t >= 0f && u >= -Eps && u <= 1f + Eps && t < best) best = t;
			}
			if (best > maxDistance) return false;
			distance = best;
			return true;
		}
	}
}
