// Stand-in for UnityEngine.RectTransform and RectTransformUtility, written for this project: only what src calls.
// The rect follows from sizeDelta and the anchors inside the parent's rect; anchoredPosition is the pivot's offset from the
// anchors' reference point and is kept in step with the Transform's localPosition, so position/TransformPoint stay right.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		static readonly Vector2 Half = new Vector2(0.5f, 0.5f);
		Vector2 anchorMinValue = Half, anchorMaxValue = Half, pivotValue = Half;
		Vector2 sizeDeltaValue = new Vector2(100f, 100f), anchoredPositionValue;
		Vector3 writtenLocal;

		internal RectTransform() { }

		public Vector2 anchorMin { get { return anchorMinValue; } set { Change(() => anchorMinValue = value); } }
		public Vector2 anchorMax { get { return anchorMaxValue; } set { Change(() => anchorMaxValue = value); } }
		public Vector2 pivot { get { return pivotValue; } set { Change(() => pivotValue = value); } }
		public Vector2 sizeDelta { get { return sizeDeltaValue; } set { Change(() => sizeDeltaValue = value); } }
		public Vector2 anchoredPosition
		{
			get { Sync(); return anchoredPositionValue; }
			set { Sync(); anchoredPositionValue = value; Push(); }
		}

		/// <summary>The rectangle in local space, relative to the pivot.</summary>
		public Rect rect
		{
			get
			{
				var size = Vector2.Scale(ParentRect().size, anchorMaxValue - anchorMinValue) + sizeDeltaValue;
				return new Rect(-pivotValue.x * size.x, -pivotValue.y * size.y, size.x, size.y);
			}
		}

		/// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
			var r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		// ---- keeping anchoredPosition and localPosition in step

		Rect ParentRect() { return parentValue is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }

		Vector2 AnchorReference()
		{
			var pr = ParentRect();
			var a = anchorMinValue + Vector2.Scale(anchorMaxValue - anchorMinValue, pivotValue);
			return pr.min + Vector2.Scale(pr.size, a);
		}

		static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

		/// <summary>Takes over a localPosition (or position) set through Transform since the last look.</summary>
		void Sync() { if (!Same(localPosition, writtenLocal)) Pull(); }
		void Pull()
		{
			var l = localPosition;
			anchoredPositionValue = new Vector2(l.x, l.y) - AnchorReference();
			writtenLocal = l;
		}
		/// <summary>Places the pivot at the anchors' reference point plus anchoredPosition.</summary>
		void Push()
		{
			Sync();
			var r = AnchorReference() + anchoredPositionValue;
			var l = new Vector3(r.x, r.y, localPosition.z);
			localPosition = l;
			writtenLocal = l;
		}

		List<RectTransform> Tree()
		{
			var list = new List<RectTransform>();
			void Walk(Transform t)
			{
				if (t is RectTransform r) list.Add(r);
				foreach (var c in t.children) Walk(c);
			}
			Walk(this);
			return list;
		}

		/// <summary>A change of this rect moves and resizes the children that hang on it, keeping their anchoredPositions.</summary>
		void Change(Action set)
		{
			var tree = Tree();
			foreach (var t in tree) t.Sync();
			set();
			foreach (var t in tree) t.Push();
		}

		internal override void OnParentChanged() { foreach (var t in Tree()) t.Push(); }

		internal override void CopyRectTo(Transform copy)
		{
			var r = copy as RectTransform;
			if (r == null) return;
			Sync();
			r.anchorMinValue = anchorMinValue;
			r.anchorMaxValue = anchorMaxValue;
			r.pivotValue = pivotValue;
			r.sizeDeltaValue = sizeDeltaValue;
			r.anchoredPositionValue = anchoredPositionValue;
			r.writtenLocal = r.localPosition;
		}

		/// <summary>A root screen-space canvas is sized to the screen and placed by its Canvas.</summary>
		internal void DriveAsScreenCanvas(Vector2 size, Vector3 worldPosition, Quaternion worldRotation, float scale)
		{
			var ps = parentValue == null ? Vector3.one : parentValue.lossyScale;
			var ls = new Vector3(ps.x == 0 ? 0 : scale / ps.x, ps.y == 0 ? 0 : scale / ps.y, ps.z == 0 ? 0 : scale / ps.z);
			if (sizeDeltaValue == size && anchorMinValue == Vector2.zero && anchorMaxValue == Vector2.zero && pivotValue == Half
				&& localScale == ls && position == worldPosition && rotation == worldRotation) return;
			var tree = Tree();
			foreach (var t in tree) t.Sync();
			anchorMinValue = anchorMaxValue = Vector2.zero;
			pivotValue = Half;
			sizeDeltaValue = size;
			localScale = ls;
			rotation = worldRotation;
			position = worldPosition;
			Pull();
			foreach (var t in tree.Skip(1)) t.Push();
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Where the screen point's ray meets the rect's plane. With no camera (a ScreenSpaceOverlay canvas)
		/// world space is in screen pixels; with a camera the point goes through Camera.ScreenToWorldPoint.</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			if (rect == null) return false;
			var origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			var dir = Vector3.forward;
			var normal = rect.rotation * new Vector3(0f, 0f, -1f);
			float denom = Vector3.Dot(dir, normal);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - origin, normal) / denom;
			worldPoint = origin + dir * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
		{
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}
}
