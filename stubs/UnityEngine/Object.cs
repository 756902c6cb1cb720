// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject),
// written for this project: only what src calls, with Unity's messages, Instantiate and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		static int nextId;
		readonly int instanceId = ++nextId;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return IsAlive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !IsAlive(a), bNull = !IsAlive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
		public override int GetHashCode() { return instanceId; }

		public static void Destroy(Object obj, float t = 0f) { Engine.ScheduleDestroy(obj, t); }
		/// <summary>
		/// Unity accepts only a root GameObject, or a component on one, and warns otherwise. This
		/// stub instead moves the root of the target's hierarchy into the don't-destroy scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObjectValue;
			if (go != null) go.transform.root.gameObjectValue.MoveToScene(SceneManager.dontDestroyScene);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, Vector3.zero, Quaternion.identity, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation, true); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation, true); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type) { return Engine.FindAll(type, false).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T), false).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type, false).ToArray(); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal Scene sceneValue;
		public Transform transform { get; internal set; }
		/// <summary>
		/// Any string is accepted here, while Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) : this(typeof(Transform), name, components) { }
		internal GameObject(Type transformType, string name, Type[] components)
		{
			this.name = name;
			sceneValue = SceneManager.SceneForNewObject();
			Engine.Register(this);
			var transformKind = components?.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? transformType ?? typeof(Transform);
			transform = (Transform)AddComponentInternal(transformKind, false);
			if (components != null)
				foreach (var t in components)
					if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue) return false;
				var p = transform.parent;
				return p == null || p.gameObjectValue.activeInHierarchy;
			}
		}

		internal void MoveToScene(Scene s) { sceneValue = s; }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponentInternal(type, true); }
		internal Component AddComponentInternal(Type type, bool sendMessages)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponentInternal(rt, sendMessages);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectValue = this;
			if (c is Transform nt && transform != null)
			{
				// a RectTransform takes the place of the plain Transform
				if (transform.GetType() == type) return transform;
				nt.ReplaceOf(transform);
				components[components.IndexOf(transform)] = nt;
				transform = nt;
				return nt;
			}
			components.Add(c);
			Cloner.FillSerializedDefaults(c);
			if (sendMessages) Engine.Refresh(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public static GameObject Find(string name)
		{
			return Engine.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && (g.name == name || g.transform.GetPath() == name.TrimStart('/')));
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour) Engine.Send(c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectValue;
		/// <summary>
		/// Unity throws MissingReferenceException here, while this stub throws
		/// InvalidOperationException.
		/// </summary>
		public GameObject gameObject { get { if (destroyed) throw new InvalidOperationException("The " + GetType().Name + " has been destroyed but you are still trying to access it."); return gameObjectValue; } }
		/// <summary>
		/// There is no destroyed check here, so a destroyed component still returns its transform;
		/// Unity throws MissingReferenceException.
		/// </summary>
		public Transform transform { get { return gameObjectValue?.transform; } }
		public override string name { get { return gameObjectValue?.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; } }
		/// <summary>
		/// An undefined tag simply compares false here, while Unity reports an error for a tag that
		/// is not defined.
		/// </summary>
		public bool CompareTag(string t) { return gameObjectValue.tag == t; }

		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (awoken) Engine.Refresh(this);
			}
		}
		internal bool awoken;
		internal bool started;
		internal bool isEnabledNow;
		public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.InvokeEntry> invokes = new List<Engine.InvokeEntry>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.root == routine).ToList()) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }

		public void Invoke(string methodName, float time) { invokes.Add(new Engine.InvokeEntry { method = methodName, at = Time.time + time, rate = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new Engine.InvokeEntry { method = methodName, at = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
}
