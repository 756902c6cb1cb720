// Stand-in for UnityEngine.Physics2D and RaycastHit2D, written for this project: point and ray queries over the live 2D colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal Collider2D colliderValue;
		internal float distanceValue;

		public Collider2D collider { get { return colliderValue; } }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;

		static Physics2D()
		{
			Engine.OnReset += () => { gravity = new Vector2(0f, -9.81f); queriesHitTriggers = true; queriesStartInColliders = true; };
		}

		static IEnumerable<Collider2D> Candidates(int layerMask)
		{
			return PhysicsWorld2D.LiveColliders().Where(c => (layerMask & (1 << c.gameObjectValue.layer)) != 0 && (queriesHitTriggers || !c.isTriggerValue));
		}

		// results ordered by z, nearest the camera (lowest z) first; equal z keeps creation order
		static Collider2D[] ByZ(IEnumerable<Collider2D> found) { return found.OrderBy(c => c.transform.position.z).ToArray(); }

		/// <summary>Every collider (on, active, triggers too) that holds the world point, lowest z first — what is under a touch.</summary>
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return ByZ(Candidates(layerMask).Where(c => Geometry2D.Contains(c.WorldShape(), point)));
		}

		/// <summary>Hits along the ray, nearest first. A direction with no length in x/y (e.g. Vector3.forward) only finds the colliders holding the origin.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			bool still = direction.sqrMagnitude < 1e-12f;
			var dir = still ? Vector2.zero : direction.normalized;
			foreach (var c in Candidates(layerMask))
			{
				var shape = c.WorldShape();
				if (still || !Geometry2D.Ray(shape, origin, dir, distance, out var d))
				{
					if (still && queriesStartInColliders && Geometry2D.Contains(shape, origin)) hits.Add(new RaycastHit2D { colliderValue = c });
					continue;
				}
				if (d == 0f && !queriesStartInColliders) continue;
				hits.Add(new RaycastHit2D { colliderValue = c, distanceValue = d });
			}
			return hits.OrderBy(h => h.distanceValue).ToArray();
		}
	}

	/// <summary>The live colliders and bodies: each frame it moves the dynamic bodies and sends the trigger messages.</summary>
	internal static class PhysicsWorld2D
	{
		sealed class Contact
		{
			public Collider2D a, b;
			public bool Is(Collider2D x, Collider2D y) { return (ReferenceEquals(a, x) && ReferenceEquals(b, y)) || (ReferenceEquals(a, y) && ReferenceEquals(b, x)); }
		}

		static readonly List<Collider2D> colliders = new List<Collider2D>();
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static List<Contact> contacts = new List<Contact>();

		static PhysicsWorld2D()
		{
			Engine.perFrame.Add(Step);
			Engine.OnReset += () => { colliders.Clear(); bodies.Clear(); contacts.Clear(); };
		}

		internal static void Add(Collider2D c) { colliders.Add(c); }
		internal static void Add(Rigidbody2D rb) { bodies.Add(rb); }

		internal static List<Collider2D> LiveColliders()
		{
			colliders.RemoveAll(c => c.destroyed);
			return colliders.Where(c => c.IsLive).ToList();
		}

		static void Step()
		{
			bodies.RemoveAll(b => b.destroyed || b.gameObjectValue == null);
			foreach (var rb in bodies.ToList()) if (!rb.destroyed) rb.Simulate(Engine.FrameTime);
			UpdateTriggers();
		}

		static void UpdateTriggers()
		{
			var live = LiveColliders();
			var shapes = new Shape2D[live.Count];
			var mins = new Vector2[live.Count];
			var maxs = new Vector2[live.Count];
			var bodyOf = new Rigidbody2D[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				shapes[i] = live[i].WorldShape();
				Geometry2D.Box(shapes[i], out mins[i], out maxs[i]);
				bodyOf[i] = live[i].attachedRigidbody;
			}
			var now = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					if (!live[i].isTriggerValue && !live[j].isTriggerValue) continue;
					if (bodyOf[i] == null && bodyOf[j] == null) continue;
					if (ReferenceEquals(bodyOf[i], bodyOf[j])) continue;
					if (!Geometry2D.BoxesOverlap(mins[i], maxs[i], mins[j], maxs[j])) continue;
					if (Geometry2D.Overlap(shapes[i], shapes[j])) now.Add(new Contact { a = live[i], b = live[j] });
				}
			var before = contacts;
			contacts = now;
			foreach (var old in before)
				if (!now.Any(c => c.Is(old.a, old.b))) Notify(old, "OnTriggerExit2D");
			foreach (var c in now)
				Notify(c, before.Any(o => o.Is(c.a, c.b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
		}

		static void Notify(Contact c, string message)
		{
			SendTo(c.a, message, c.b);
			SendTo(c.b, message, c.a);
		}

		// to the scripts on the collider's object and on its body's object, as Unity does
		static void SendTo(Collider2D self, string message, Collider2D other)
		{
			var go = self.gameObjectValue;
			if (go == null) return;
			SendToObject(go, message, other);
			var rb = self.destroyed ? null : self.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObjectValue, go)) SendToObject(rb.gameObjectValue, message, other);
		}

		static void SendToObject(GameObject go, string message, Collider2D other)
		{
			foreach (var comp in go.components.ToList())
				if (comp is MonoBehaviour mb && !mb.destroyed && mb.isActiveAndEnabled) Engine.Send(mb, message, other);
		}
	}
}
