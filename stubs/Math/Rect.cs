// Stand-in for UnityEngine's Rect (maths), written for this project: only what src calls.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

		public float width { get => m_w; set => m_w = value; }
		public float height { get => m_h; set => m_h = value; }

		public Vector2 size { get => new Vector2(m_w, m_h); set { m_w = value.x; m_h = value.y; } }
		public Vector2 center
		{
			get => new Vector2(m_x + m_w * 0.5f, m_y + m_h * 0.5f);
			set { m_x = value.x - m_w * 0.5f; m_y = value.y - m_h * 0.5f; }
		}

		// Setting a min edge keeps the opposite edge where it was; setting a max edge changes the size.
		public float xMin { get => m_x; set { float r = xMax; m_x = value; m_w = r - value; } }
		public float yMin { get => m_y; set { float t = yMax; m_y = value; m_h = t - value; } }
		public float xMax { get => m_x + m_w; set => m_w = value - m_x; }
		public float yMax { get => m_y + m_h; set => m_h = value - m_y; }
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }

		public bool Contains(Vector2 point) =>
			point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

		public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
		public override bool Equals(object other) => other is Rect r && Equals(r);
		/// <summary>
		/// Unity XORs the field hashes, so its hash is the same on every run; HashCode.Combine is
		/// seeded per process, so this hash differs from Unity's and can change between runs.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(m_x, m_y, m_w, m_h);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture,
			"(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
	}
}
