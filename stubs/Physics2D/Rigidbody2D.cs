// Stand-in for UnityEngine.Rigidbody2D, written for this project: only what src calls (gravityScale, AddForce), plus the body type for the start;
// a dynamic body moves under gravity and its velocity each frame (plain Euler steps, no collision response).
namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class Rigidbody2D : Component
	{
		[EngineData] internal RigidbodyType2D bodyTypeValue = RigidbodyType2D.Dynamic;
		[EngineData] internal float gravityScaleValue = 1f;
		internal Vector2 velocityValue;
		const float mass = 1f;

		public Rigidbody2D() { PhysicsWorld2D.Add(this); }

		/// <summary>Dynamic (the default) falls under gravity; a kinematic body moves only by its velocity; a static one stays.</summary>
		public RigidbodyType2D bodyType { get { return bodyTypeValue; } set { bodyTypeValue = value; if (value == RigidbodyType2D.Static) velocityValue = Vector2.zero; } }
		public bool isKinematic { get { return bodyTypeValue == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public float gravityScale { get { return gravityScaleValue; } set { gravityScaleValue = value; } }

		/// <summary>An impulse changes the velocity at once; a force acts over one frame. Only dynamic bodies respond.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyTypeValue != RigidbodyType2D.Dynamic) return;
			velocityValue += force / mass * (mode == ForceMode2D.Impulse ? 1f : Engine.FrameTime);
		}

		internal void Simulate(float dt)
		{
			if (!gameObjectValue.activeInHierarchy)
			{
				// a body taken out of the world comes back at rest
				velocityValue = Vector2.zero;
				return;
			}
			if (bodyTypeValue == RigidbodyType2D.Static) return;
			if (bodyTypeValue == RigidbodyType2D.Dynamic) velocityValue += Physics2D.gravity * gravityScaleValue * dt;
			if (velocityValue.sqrMagnitude > 0f)
			{
				var p = transform.position;
				transform.position = new Vector3(p.x + velocityValue.x * dt, p.y + velocityValue.y * dt, p.z);
			}
		}
	}
}
