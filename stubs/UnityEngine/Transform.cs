// Stand-in for UnityEngine.Transform, written for this project: the hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public void Rotate(Vector3 axis, float angle) { localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis); }

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentValue) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentValue?.children.Remove(this);
			parentValue = newParent;
			newParent?.children.Add(this);
			// This stub moves an unparented object into the scene that SceneForNewObject gives:
			// the one being built, else the active one, created as Untitled if there is none.
			// Unity keeps an unparented object in the scene it was already in.
			if (newParent == null) gameObjectValue.sceneValue = SceneManager_Active();
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScaleValue = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			Engine.Refresh(gameObjectValue);
			OnParentChanged();
		}
		static SceneManagement.Scene SceneManager_Active() { return SceneManagement.SceneManager.SceneForNewObject(); }
		internal virtual void OnParentChanged() { }
		internal virtual void CopyRectTo(Transform copy) { }
		internal void ReplaceOf(Transform old)
		{
			localPositionValue = old.localPositionValue; localRotationValue = old.localRotationValue; localScaleValue = old.localScaleValue;
			parentValue = old.parentValue;
			if (parentValue != null) parentValue.children[parentValue.children.IndexOf(old)] = this;
			foreach (var c in old.children) { c.parentValue = this; children.Add(c); }
			old.destroyed = true;
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub; in Unity, SetSiblingIndex on a root
			// object reorders it among its scene's root objects.
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public string GetPath() { return parentValue == null ? name : parentValue.GetPath() + "/" + name; }

		internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !gameObjectValue.activeInHierarchy) yield break;
			yield return this;
			foreach (var c in children.ToList())
				foreach (var d in c.SelfAndDescendants(includeInactive))
					yield return d;
		}

		public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return SelfAndDescendants(includeInactive).SelectMany(t => t.gameObjectValue.GetComponents<T>()).ToArray();
		}
		public new T GetComponentInParent<T>()
		{
			for (var t = this; t != null; t = t.parentValue)
			{
				if (!t.gameObjectValue.activeInHierarchy) continue;
				var c = t.gameObjectValue.GetComponent<T>();
				if (c != null && !c.Equals(null)) return c;
			}
			return default(T);
		}
	}
}
