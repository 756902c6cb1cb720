// Stand-in for the Unity player loop, written for this project: the live objects, messages by reflection in Unity's order,
// fixed-step frames, coroutines, Invoke and deferred Destroy. The start (player/) and the tests drive it through Engine.Step/Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Step advances game time by exactly this fixed amount, so every frame lasts the
		/// same; Unity's frame time varies with the real time each frame takes.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		internal class InvokeEntry { public string method; public float at; public float rate; }
		class PendingDestroy { public Object obj; public float at; }

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Behaviour> startQueue = new List<Behaviour>();
		static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
		static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		internal static readonly List<Action> perFrame = new List<Action>();
		internal static readonly List<Action> lateFrame = new List<Action>();
		static int suspended;

		/// <summary>Messages logged with LogError or LogException since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();
		public static event Action OnReset;

		public static void Reset()
		{
			foreach (var go in gameObjects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			gameObjects.Clear(); startQueue.Clear(); destroyQueue.Clear(); endOfFrame.Clear(); Errors.Clear();
			suspended = 0;
			Time.Reset();
			OnReset?.Invoke();
		}

		internal static void Register(GameObject go) { gameObjects.Add(go); }
		internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToList(); }

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (var go in AllGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToList())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		/// <summary>Builds objects without messages; Awake/OnEnable follow for the active ones when the outermost build ends.</summary>
		public static void Build(Action build, Func<IEnumerable<GameObject>> roots)
		{
			suspended++;
			try { build(); }
			finally { suspended--; }
			if (suspended == 0) foreach (var r in roots().ToList()) Refresh(r);
		}
		internal static void Suspend() { suspended++; }
		internal static void Resume(GameObject root) { suspended--; if (suspended == 0) Refresh(root); }

		/// <summary>Brings every behaviour below the object in line with its active and enabled state (Awake, OnEnable, OnDisable).</summary>
		public static void Refresh(GameObject go)
		{
			if (suspended > 0 || go == null) return;
			foreach (var t in go.transform.SelfAndDescendants(true).ToList())
				foreach (var c in t.gameObjectValue.components.ToList())
					Refresh(c);
		}

		internal static void Refresh(Component c)
		{
			if (suspended > 0 || c.destroyed) return;
			var b = c as Behaviour;
			if (b == null) return;
			bool active = c.gameObjectValue.activeInHierarchy;
			if (active && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
				if (b.destroyed) return;
				active = c.gameObjectValue.activeInHierarchy;
			}
			bool enable = active && b.enabledValue;
			if (enable && !b.isEnabledNow)
			{
				b.isEnabledNow = true;
				Send(b, "OnEnable");
				if (!b.started && !startQueue.Contains(b)) startQueue.Add(b);
			}
			else if (!enable && b.isEnabledNow)
			{
				b.isEnabledNow = false;
				Send(b, "OnDisable");
			}
			if (!active && b is MonoBehaviour mb) foreach (var co in mb.coroutines.ToList()) co.Stop();
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (methodCache.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				if (m != null) break;
			}
			methodCache[key] = m;
			return m;
		}

		/// <summary>Calls a message by name, as Unity does; an exception is logged and the frame goes on.</summary>
		public static object Send(object target, string name, params object[] args)
		{
			args = args ?? new object[] { null };
			var m = FindMethod(target.GetType(), name, args.Length);
			if (m == null && args.Length == 1 && args[0] == null) { m = FindMethod(target.GetType(), name, 0); args = new object[0]; }
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// ---- frames

		public static void Step()
		{
			// A frame here sends only Update and LateUpdate around starts, invokes, coroutines and
			// end-of-frame work; no FixedUpdate is ever sent, though Unity calls it on its fixed
			// timestep.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			RunStarts();
			foreach (var a in perFrame.ToList()) a();
			ForEachActive(b => { if (b is MonoBehaviour) Send(b, "Update"); });
			RunStarts();
			// Invokes and coroutines advance only for a behaviour that is enabled and has had
			// Start; Unity keeps running a disabled MonoBehaviour's coroutines and Invoke calls
			// while its GameObject stays active, but here they wait until it is enabled again.
			ForEachActive(b => { if (b is MonoBehaviour mb) { RunInvokes(mb); StepCoroutines(mb); } });
			foreach (var a in lateFrame.ToList()) a();
			ForEachActive(b => { if (b is MonoBehaviour) Send(b, "LateUpdate"); });
			var eof = endOfFrame.ToList();
			endOfFrame.Clear();
			foreach (var co in eof) co.Resume();
			RunDestroys();
			SceneManager.StepOperations();
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
			for (int i = 0; i < frames; i++) Step();
		}

		static void ForEachActive(Action<Behaviour> action)
		{
			foreach (var go in gameObjects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToList())
					if (c is Behaviour b && !b.destroyed && b.isEnabledNow && b.started && b.gameObjectValue.activeInHierarchy) action(b);
			}
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				var list = startQueue.ToList();
				startQueue.Clear();
				foreach (var b in list)
				{
					if (b.destroyed || b.started) continue;
					if (!b.isActiveAndEnabled) continue;
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			foreach (var inv in mb.invokes.ToList())
			{
				if (inv.at > Time.time + 0.0001f || !mb.invokes.Contains(inv)) continue;
				if (inv.rate > 0) inv.at += inv.rate; else mb.invokes.Remove(inv);
				Send(mb, inv.method);
			}
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine, methodName);
			if (!owner.gameObjectValue.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return co;
			}
			owner.coroutines.Add(co);
			co.Resume();
			return co;
		}

		static void StepCoroutines(MonoBehaviour mb)
		{
			foreach (var co in mb.coroutines.ToList())
				if (!co.done && co.Ready()) co.Resume();
		}

		internal static void WaitEndOfFrame(Coroutine co) { endOfFrame.Add(co); }

		// ---- destroy

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj == null) return;
			destroyQueue.Add(new PendingDestroy { obj = obj, at = Time.time + t });
		}

		static void RunDestroys()
		{
			foreach (var d in destroyQueue.ToList())
			{
				if (d.at > Time.time + 0.0001f) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform t) DestroyGameObject(t.gameObjectValue);
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			// As in Unity, the whole hierarchy gets its OnDisable and OnDestroy before any of it counts as destroyed.
			var all = go.transform.SelfAndDescendants(true).Reverse().ToList();
			foreach (var t in all)
				foreach (var c in t.gameObjectValue.components.ToList()) DestroyComponent(c, false);
			foreach (var t in all)
			{
				foreach (var c in t.gameObjectValue.components) { c.destroyed = true; startQueue.Remove(c as Behaviour); }
				t.gameObjectValue.destroyed = true;
				gameObjects.Remove(t.gameObjectValue);
			}
			go.transform.parentValue?.children.Remove(go.transform);
		}

		static void DestroyComponent(Component c, bool mark = true)
		{
			if (c.destroyed) return;
			if (c is Behaviour b)
			{
				if (b.isEnabledNow) { b.isEnabledNow = false; Send(b, "OnDisable"); }
				if (b is MonoBehaviour mb) { foreach (var co in mb.coroutines.ToList()) co.Stop(); mb.invokes.Clear(); }
				if (b.awoken) Send(b, "OnDestroy");
			}
			if (!mark) return;
			c.destroyed = true;
			startQueue.Remove(c as Behaviour);
		}

		/// <summary>Destroys every object of a scene at once (an unload).</summary>
		internal static void DestroyScene(Scene scene)
		{
			foreach (var go in gameObjects.Where(g => g.transform.parentValue == null && g.sceneValue == scene).ToList())
				DestroyGameObject(go);
		}

		internal static void ApplicationMessage(string name, object arg)
		{
			foreach (var go in gameObjects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components.ToList())
						if (c is MonoBehaviour mb && mb.isEnabledNow) Send(mb, name, arg);
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused) { ApplicationMessage("OnApplicationPause", paused); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float waitUntil;
		int yieldedFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner; root = routine; this.methodName = methodName;
			stack.Push(routine);
		}

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		internal bool Ready()
		{
			if (Time.frameCount <= yieldedFrame) return false;
			switch (waitingFor)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time + 0.0001f >= waitUntil;
				case WaitForEndOfFrame _: return false;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		internal void Resume()
		{
			if (done) return;
			waitingFor = null;
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitingFor = y;
				yieldedFrame = Time.frameCount;
				if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame) Engine.WaitEndOfFrame(this);
				else if (y is Coroutine || y is AsyncOperation) { if (waitingFor is Coroutine c ? c.done : ((AsyncOperation)y).isDone) continue; }
				return;
			}
			Stop();
		}
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
