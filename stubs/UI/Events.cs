// Stand-in for UnityEngine.Events (UnityEvent, UnityAction), written for this project: only what src calls, with the
// inspector's wiring kept as persistent calls that Instantiate copies into the copy and runtime listeners that it does not.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>A call wired in the inspector: a public method (or property setter, "set_x") of the target, by name.</summary>
	[Serializable]
	sealed class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] internal List<Delegate> runtimeCalls = new List<Delegate>();

		List<Delegate> Calls { get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); } }

		/// <summary>Wires a call as the inspector does: the target's public method by name, called with the argument if given,
		/// else with the event's arguments (or none). Instantiate copies it and re-targets it into the copy.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			if (persistentCalls == null) persistentCalls = new List<PersistentCall>();
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		/// <summary>Removes the listeners added from code; the persistent (inspector) calls stay.</summary>
		public void RemoveAllListeners() { Calls.Clear(); }

		internal void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
		internal void RemoveCall(Delegate call) { Calls.RemoveAll(d => d.Equals(call)); }

		/// <summary>Runs the persistent calls, then the runtime listeners present when the invocation began.</summary>
		internal void InvokeAll(object[] args, Action<Delegate> callRuntime)
		{
			var runtime = Calls.ToArray();
			if (persistentCalls != null)
				foreach (var pc in persistentCalls.ToArray()) CallPersistent(pc, args);
			foreach (var d in runtime) callRuntime(d);
		}

		static void CallPersistent(PersistentCall pc, object[] eventArgs)
		{
			if (!Object.IsAlive(pc.target) || string.IsNullOrEmpty(pc.methodName)) return;
			var methods = pc.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == pc.methodName).ToList();
			object[] values = null;
			MethodInfo method = null;
			foreach (var candidate in pc.argument != null ? new[] { new[] { pc.argument } } : new[] { eventArgs, new object[0] })
			{
				method = methods.FirstOrDefault(m => Accepts(m.GetParameters(), candidate));
				if (method != null) { values = candidate; break; }
			}
			if (method == null)
			{
				Debug.LogError("UnityEvent: " + pc.target.GetType().Name + " has no public method " + pc.methodName + " for this call (target " + pc.target.name + ")");
				return;
			}
			var ps = method.GetParameters();
			var converted = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) converted[i] = Convert(values[i], ps[i].ParameterType);
			try { method.Invoke(pc.target, converted); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		static bool Accepts(ParameterInfo[] ps, object[] values)
		{
			if (ps.Length != values.Length) return false;
			for (int i = 0; i < ps.Length; i++)
			{
				var t = ps[i].ParameterType;
				var v = values[i];
				if (v == null) { if (t.IsValueType) return false; continue; }
				if (t.IsInstanceOfType(v)) continue;
				if (!(v is IConvertible) || !(t.IsPrimitive || t.IsEnum || t == typeof(string))) return false;
			}
			return true;
		}

		static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return Enum.ToObject(t, v);
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { InvokeAll(new object[0], d => ((UnityAction)d)()); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0)); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
	}
}
