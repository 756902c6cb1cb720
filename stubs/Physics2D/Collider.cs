// Stand-in for UnityEngine.Collider (3D), written for this project: only what src calls (the type and enabled; CloudGenerator looks one up).
namespace UnityEngine
{
	public class Collider : Component
	{
		[EngineData] internal bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
	}
}
