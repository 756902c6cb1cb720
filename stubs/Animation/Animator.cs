// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour, written for this project: only what src calls, with the state graph described in code by the start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		int shortHash, fullHash;
		float normalized;

		internal AnimatorStateInfo(string layerName, string stateName, float normalizedTime)
		{
			shortHash = Animator.StringToHash(stateName);
			fullHash = Animator.StringToHash(layerName + "." + stateName);
			normalized = normalizedTime;
		}

		public int shortNameHash { get { return shortHash; } }
		public float normalizedTime { get { return normalized; } }
		/// <summary>True for the state's own name or its "Layer.State" path.</summary>
		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == shortHash || h == fullHash;
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		internal Animator owner;
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		[Serializable]
		internal class State
		{
			public string name;
			public float length;
			public string nextState;
			public List<StateMachineBehaviour> behaviours;
			// pristine copies the clones of other animators are made from (taken before the first use)
			public List<StateMachineBehaviour> templates;
		}

		[Serializable]
		internal class Transition
		{
			public string from, to, trigger, boolName, intName, floatName;
			public bool boolValue, floatGreater, onExitTime;
			public int intValue;
			public float floatValue;
		}

		[Serializable]
		internal class Layer
		{
			public string name;
			public float weight;
			public List<State> states = new List<State>();
			public List<Transition> transitions = new List<Transition>();
		}

		enum ParamType { Float, Int, Bool, Trigger }
		class Param { public string name; public ParamType type; public float f; public int i; public bool b; }
		class LayerRun { public int current = -1; public float time; public float weight; public bool enterPending; }

		static readonly List<Animator> live = new List<Animator>();

		static Animator()
		{
			Engine.lateFrame.Add(TickAll);
			Engine.OnReset += () => live.Clear();
		}

		[EngineData] internal List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", weight = 1f } };
		[EngineData] public bool keepAnimatorStateOnDisable;

		readonly Dictionary<string, Param> parameters = new Dictionary<string, Param>();
		readonly List<Param> parameterOrder = new List<Param>();
		List<LayerRun> run;
		bool initialized;

		public Animator() { live.Add(this); }

		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return initialized; } }
		public int layerCount { get { return layers.Count; } }

		public static int StringToHash(string name)
		{
			if (string.IsNullOrEmpty(name)) return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte by in Encoding.UTF8.GetBytes(name))
			{
				crc ^= by;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		// ---- scene setup (used by the start)

		/// <summary>Adds a layer (layer 0 is "Base Layer") and returns its index.</summary>
		public int AddLayer(string layerName, float weight = 1f)
		{
			layers.Add(new Layer { name = layerName, weight = weight });
			return layers.Count - 1;
		}

		/// <summary>Adds a state to a layer; the first state of a layer is its default state. The behaviours given are this animator's own instances (set their fields first).</summary>
		public void AddState(string stateName, int layer = 0, float length = 1f, bool loop = false, string nextState = null, params StateMachineBehaviour[] behaviours)
		{
			if (layer < 0 || layer >= layers.Count) throw new ArgumentOutOfRangeException(nameof(layer), "no layer " + layer + " on animator " + name);
			var list = (behaviours ?? new StateMachineBehaviour[0]).Where(b => !ReferenceEquals(b, null)).ToList();
			foreach (var b in list) if (ReferenceEquals(b.owner, null)) b.owner = this;
			layers[layer].states.Add(new State
			{
				name = stateName, length = length, nextState = nextState, behaviours = list,
				templates = list.Select(b => (StateMachineBehaviour)null).ToList()
			});
		}

		/// <summary>Adds a transition, checked in the order added (from "Any" first). All the conditions given must hold; a trigger is consumed when the transition is taken;
		/// onExitTime (or no condition at all) waits for normalizedTime 1. The layer defaults to the one holding the source state (the target's for "Any").</summary>
		public void AddTransition(string from, string to, string trigger = null, string boolName = null, bool boolValue = true, string intName = null, int intValue = 0,
			bool onExitTime = false, string floatName = null, float floatValue = 0f, bool floatGreater = true, int layer = -1)
		{
			if (layer < 0)
			{
				string key = from == "Any" ? to : from;
				layer = layers.FindIndex(l => l.states.Any(s => s.name == key));
				if (layer < 0) throw new ArgumentException("AddTransition: no state '" + key + "' on animator " + name);
			}
			bool anyCondition = trigger != null || boolName != null || intName != null || floatName != null;
			layers[layer].transitions.Add(new Transition
			{
				from = from, to = to, trigger = trigger, boolName = boolName, boolValue = boolValue, intName = intName, intValue = intValue,
				floatName = floatName, floatValue = floatValue, floatGreater = floatGreater, onExitTime = onExitTime || !anyCondition
			});
		}

		/// <summary>The current state per layer and every parameter, e.g. "state=Idle Legs=Walk | Speed=1 Walk=true Jump=trigger(off)".</summary>
		public string Describe()
		{
			var sb = new StringBuilder();
			if (!initialized) sb.Append(isActiveAndEnabled ? "(not started)" : "(not playing)");
			else
				for (int i = 0; i < layers.Count; i++)
				{
					if (i > 0) sb.Append(' ');
					sb.Append(i == 0 ? "state" : layers[i].name).Append('=').Append(CurrentStateName(i) ?? "-");
					var r = run[i];
					if (r.current >= 0) sb.Append('(').Append(NormalizedTime(layers[i].states[r.current], r).ToString("0.00", CultureInfo.InvariantCulture)).Append(')');
					if (i > 0) sb.Append("[w=").Append(r.weight.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
				}
			if (!enabledValue) sb.Append(" disabled");
			if (parameterOrder.Count > 0) sb.Append(" |");
			foreach (var p in parameterOrder)
			{
				sb.Append(' ').Append(p.name).Append('=');
				switch (p.type)
				{
					case ParamType.Float: sb.Append(p.f.ToString("0.###", CultureInfo.InvariantCulture)); break;
					case ParamType.Int: sb.Append(p.i); break;
					case ParamType.Bool: sb.Append(p.b ? "true" : "false"); break;
					default: sb.Append(p.b ? "trigger(on)" : "trigger(off)"); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>The name of the layer's current state, or null when the animator is not playing.</summary>
		public string CurrentStateName(int layer = 0)
		{
			if (!initialized || layer < 0 || layer >= layers.Count) return null;
			SyncRun();
			int c = run[layer].current;
			return c < 0 ? null : layers[layer].states[c].name;
		}

		// ---- parameters

		public void SetTrigger(string name) { SetParam(name, ParamType.Trigger, p => p.b = true); }
		public void ResetTrigger(string name) { SetParam(name, ParamType.Trigger, p => p.b = false); }
		public void SetBool(string name, bool value) { SetParam(name, ParamType.Bool, p => p.b = value); }
		public void SetFloat(string name, float value) { SetParam(name, ParamType.Float, p => p.f = value); }
		public void SetInteger(string name, int value) { SetParam(name, ParamType.Int, p => p.i = value); }
		public bool GetBool(string name) { return Find(name)?.b ?? false; }
		public float GetFloat(string name) { return Find(name)?.f ?? 0f; }
		public int GetInteger(string name) { return Find(name)?.i ?? 0; }

		Param Find(string name) { return name != null && parameters.TryGetValue(name, out var p) ? p : null; }

		void SetParam(string name, ParamType type, Action<Param> set)
		{
			if (name == null) return;
			if (!EnsureInit()) { NotPlaying(); return; }
			var p = Find(name);
			// A name not seen before becomes a new parameter here, and a name set with another
			// type is retyped and cleared before the value is written. Unity instead needs every
			// parameter declared in the controller, and for an unknown name or a wrong type it
			// warns and changes nothing.
			if (p == null)
			{
				p = new Param { name = name, type = type };
				parameters[name] = p;
				parameterOrder.Add(p);
			}
			else if (p.type != type) { p.type = type; p.b = false; p.i = 0; p.f = 0f; }
			set(p);
		}

		void NotPlaying() { Debug.LogWarning("Animator is not playing an AnimatorController (" + name + ")"); }

		// ---- layers and states

		public int GetLayerIndex(string layerName) { return layers.FindIndex(l => l.name == layerName); }

		public float GetLayerWeight(int layerIndex)
		{
			if (!ValidLayer(layerIndex)) return 0f;
			if (!initialized) return layers[layerIndex].weight;
			SyncRun();
			return run[layerIndex].weight;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if (!ValidLayer(layerIndex)) return;
			if (!EnsureInit()) { NotPlaying(); return; }
			run[layerIndex].weight = weight;
		}

		bool ValidLayer(int layerIndex)
		{
			if (layerIndex >= 0 && layerIndex < layers.Count) return true;
			Debug.LogError("Invalid Layer Index '" + layerIndex + "' (" + name + ")");
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!ValidLayer(layerIndex) || !EnsureInit()) return default(AnimatorStateInfo);
			var r = run[layerIndex];
			return r.current < 0 ? default(AnimatorStateInfo) : Info(layerIndex, r.current);
		}

		AnimatorStateInfo Info(int layer, int state)
		{
			var s = layers[layer].states[state];
			return new AnimatorStateInfo(layers[layer].name, s.name, NormalizedTime(s, run[layer]));
		}

		static float NormalizedTime(State s, LayerRun r) { return s.length > 0f ? r.time / s.length : 1f; }

		/// <summary>Unity's -1 layer plays the first state of that name (or "Layer.State" path) in any layer.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (layer >= layers.Count || layer < -1) { ValidLayer(layer); return; }
			if (!EnsureInit()) { NotPlaying(); return; }
			int found = -1, foundLayer = -1;
			for (int li = 0; li < layers.Count; li++)
			{
				if (layer >= 0 && li != layer) continue;
				found = layers[li].states.FindIndex(s => s.name == stateName || layers[li].name + "." + s.name == stateName);
				if (found >= 0) { foundLayer = li; break; }
			}
			if (found < 0) { Debug.LogWarning("Animator.GotoState: State could not be found (" + stateName + " on " + name + ")"); return; }
			var r = run[foundLayer];
			bool timeGiven = !float.IsNegativeInfinity(normalizedTime);
			if (r.current == found && !timeGiven) return;
			float time = timeGiven ? normalizedTime * layers[foundLayer].states[found].length : 0f;
			if (r.enterPending) { r.current = found; r.time = time; return; }
			// The exit and enter callbacks run and the state changes within this call. Unity
			// applies Play at the animator's next update, so it still reports the old state for
			// the rest of the frame.
			ChangeState(foundLayer, found, time);
		}

		/// <summary>
		/// Does nothing. In Unity this leaves the animator's playback mode for recorded frames,
		/// which this stub does not have.
		/// </summary>
		public void StopPlayback() { }

		/// <summary>Back to the default states with no parameters set; the default states are entered on the next animator update.</summary>
		public void Rebind()
		{
			parameters.Clear();
			parameterOrder.Clear();
			initialized = false;
			run = null;
			EnsureInit();
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			EnsureBehaviours();
			foreach (var l in layers)
				foreach (var s in l.states)
					foreach (var b in s.behaviours)
						if (b is T t && !ReferenceEquals(t, null)) return t;
			return null;
		}

		// ---- runtime

		void OnEnable() { EnsureInit(); }

		void OnDisable()
		{
			if (keepAnimatorStateOnDisable) return;
			parameters.Clear();
			parameterOrder.Clear();
			initialized = false;
			run = null;
		}

		bool EnsureInit()
		{
			if (initialized) { SyncRun(); return true; }
			if (destroyed || gameObjectValue == null || !enabledValue || !gameObjectValue.activeInHierarchy) return false;
			initialized = true;
			run = new List<LayerRun>();
			SyncRun();
			return true;
		}

		// layers or states added after the start get their run data here
		void SyncRun()
		{
			while (run.Count < layers.Count) run.Add(new LayerRun { weight = layers[run.Count].weight });
			for (int i = 0; i < layers.Count; i++)
				if (run[i].current < 0 && layers[i].states.Count > 0) { run[i].current = 0; run[i].time = 0f; run[i].enterPending = true; }
		}

		// gives this animator its own behaviour instances (a copy made by Instantiate still points at the original's)
		void EnsureBehaviours()
		{
			Dictionary<StateMachineBehaviour, StateMachineBehaviour> made = null;
			foreach (var l in layers)
				foreach (var s in l.states)
					for (int i = 0; i < s.behaviours.Count; i++)
					{
						var b = s.behaviours[i];
						if (ReferenceEquals(b, null)) continue;
						if (ReferenceEquals(b.owner, null)) b.owner = this;
						if (ReferenceEquals(b.owner, this))
						{
							if (ReferenceEquals(s.templates[i], null)) s.templates[i] = Copy(b);
							continue;
						}
						made = made ?? new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
						if (!made.TryGetValue(b, out var mine))
						{
							var source = s.templates[i] ?? b;
							if (ReferenceEquals(s.templates[i], null)) s.templates[i] = Copy(b);
							mine = Copy(source);
							mine.owner = this;
							made[b] = mine;
						}
						s.behaviours[i] = mine;
					}
		}

		static StateMachineBehaviour Copy(StateMachineBehaviour b)
		{
			var c = Object.Instantiate(b);
			c.name = b.name;
			return c;
		}

		static void TickAll()
		{
			foreach (var a in live.ToList())
			{
				if (a.destroyed || a.gameObjectValue == null) { live.Remove(a); continue; }
				if (!a.isEnabledNow || !a.gameObjectValue.activeInHierarchy) continue;
				a.Tick(Time.deltaTime);
			}
		}

		void Tick(float dt)
		{
			if (!EnsureInit()) return;
			EnsureBehaviours();
			var myRun = run;
			for (int li = 0; li < layers.Count; li++)
			{
				if (!Same(myRun)) return;
				var r = run[li];
				if (r.current < 0) continue;
				if (r.enterPending)
				{
					r.enterPending = false;
					Call(li, r.current, 0);
					if (!Same(myRun)) return;
				}
				r.time += dt * speed;
				var layer = layers[li];
				var state = layer.states[r.current];
				float nt = NormalizedTime(state, r);
				int target = -1;
				foreach (var t in layer.transitions.Where(t => t.from == "Any").Concat(layer.transitions.Where(t => t.from != "Any" && t.from == state.name)))
				{
					int to = layer.states.FindIndex(s => s.name == t.to);
					if (to < 0) continue;
					if (t.from == "Any" && to == r.current && t.trigger == null) continue;
					if (!Holds(t, nt)) continue;
					if (t.trigger != null) Find(t.trigger).b = false;
					target = to;
					break;
				}
				if (target < 0 && state.nextState != null && nt >= 1f)
				{
					target = layer.states.FindIndex(s => s.name == state.nextState);
					if (target < 0) Debug.LogWarning("Animator: next state '" + state.nextState + "' not found on " + name);
				}
				if (target >= 0)
				{
					// The switch is instant, with no blending. In Unity a transition can blend the
					// two states over its duration and can use an exit time other than 1.
					ChangeState(li, target, 0f);
					if (!Same(myRun) || r.enterPending) continue;
				}
				if (r.current >= 0) Call(li, r.current, 1);
			}
		}

		bool Same(List<LayerRun> myRun) { return initialized && ReferenceEquals(run, myRun) && !destroyed; }

		bool Holds(Transition t, float nt)
		{
			if (t.onExitTime && nt < 1f) return false;
			if (t.trigger != null) { var p = Find(t.trigger); if (p == null || !p.b) return false; }
			if (t.boolName != null && GetBool(t.boolName) != t.boolValue) return false;
			if (t.intName != null && GetInteger(t.intName) != t.intValue) return false;
			if (t.floatName != null && (t.floatGreater ? !(GetFloat(t.floatName) > t.floatValue) : !(GetFloat(t.floatName) < t.floatValue))) return false;
			return true;
		}

		void ChangeState(int li, int to, float time)
		{
			var myRun = run;
			var r = run[li];
			int from = r.current;
			if (from >= 0) Call(li, from, 2);
			// an exit callback may have moved the layer itself (Play) or stopped the animator
			if (!Same(myRun) || r.current != from) return;
			r.current = to;
			r.time = time;
			Call(li, to, 0);
		}

		// kind: 0 enter, 1 update, 2 exit
		void Call(int li, int stateIndex, int kind)
		{
			EnsureBehaviours();
			var myRun = run;
			var state = layers[li].states[stateIndex];
			foreach (var b in state.behaviours.ToList())
			{
				if (!Same(myRun) || run[li].current != stateIndex) return;
				if (ReferenceEquals(b, null) || b.destroyed) continue;
				var info = Info(li, stateIndex);
				try
				{
					if (kind == 0) b.OnStateEnter(this, info, li);
					else if (kind == 1) b.OnStateUpdate(this, info, li);
					else b.OnStateExit(this, info, li);
				}
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
