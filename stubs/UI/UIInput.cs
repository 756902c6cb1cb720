// Stand-in for Unity's UI input module and graphic raycaster, written for this project: the start and the tests hand it
// touches on UI objects; it finds what lies under a screen point and calls the pointer and drag handlers as Unity's
// EventSystem does (on the object or the first parent that has an active handler; an exception is logged, not thrown).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class UIInput
	{
		static PointerEventData touch;
		static UIInput() { Engine.OnReset += () => touch = null; }

		// ---- raycast

		/// <summary>The objects of the active, raycastTarget Graphics (in a canvas, not cut off by a CanvasGroup's blocksRaycasts)
		/// whose rect contains the screen point, topmost first: overlay canvases over the others, then higher sortingOrder,
		/// then later in the hierarchy.</summary>
		public static List<GameObject> RaycastAll(Vector2 screenPosition)
		{
			Canvas.UpdateScreenCanvases();
			var order = DrawOrder();
			var hits = new List<(GameObject go, int overlay, int sorting, int depth)>();
			foreach (Graphic g in Engine.FindAll(typeof(Graphic), false))
			{
				if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
				var canvas = g.canvas;
				if (canvas == null) continue;
				var rt = g.transform as RectTransform;
				if (rt == null || !CanvasGroup.Allow(rt, cg => cg.blocksRaycasts)) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(rt, screenPosition, canvas.EventCamera())) continue;
				var root = canvas.rootCanvas;
				int overlay = root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null) ? 1 : 0;
				hits.Add((g.gameObjectValue, overlay, canvas.SortingCanvas().sortingOrder, order.TryGetValue(rt, out var d) ? d : 0));
			}
			return hits.OrderByDescending(h => h.overlay).ThenByDescending(h => h.sorting).ThenByDescending(h => h.depth).Select(h => h.go).Distinct().ToList();
		}

		/// <summary>The topmost UI object under the screen point, or null.</summary>
		public static GameObject Raycast(Vector2 screenPosition) { return RaycastAll(screenPosition).FirstOrDefault(); }

		static Dictionary<Transform, int> DrawOrder()
		{
			var order = new Dictionary<Transform, int>();
			foreach (var go in Engine.AllGameObjects())
				if (go.transform.parent == null)
					foreach (var t in go.transform.SelfAndDescendants(false))
						order[t] = order.Count;
			return order;
		}

		/// <summary>The screen point at the centre of the object's rect (or of its position, for a non-UI object).</summary>
		public static Vector2 ScreenPoint(GameObject target)
		{
			Canvas.UpdateScreenCanvases();
			if (target.transform is RectTransform rt)
			{
				var canvas = target.GetComponentInParent<Canvas>();
				var world = rt.TransformPoint(rt.rect.center);
				return RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.EventCamera() : null, world);
			}
			var cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
		}

		// ---- taps

		/// <summary>A touch down and up on the object at its centre: OnPointerDown, OnPointerUp and OnPointerClick, each on the
		/// object or its first parent with the handler (a Button's onClick goes through its OnPointerClick).
		/// False when the object is inactive or nothing there handles the touch.</summary>
		public static bool Tap(GameObject target) { return target != null && Tap(target, ScreenPoint(target)); }
		public static bool Tap(GameObject target, Vector2 screenPosition)
		{
			if (target == null || !target.activeInHierarchy) return false;
			var data = PointerDown(target, screenPosition);
			bool handled = data.pointerPress != null || data.pointerClick != null;
			PointerUp(target, screenPosition);
			if (data.eligibleForClick && data.pointerClick != null) Execute<IPointerClickHandler>(data.pointerClick, h => h.OnPointerClick(data));
			touch = null;
			return handled;
		}

		/// <summary>The finger goes down on the object: the current selection is dropped unless the object selects it again,
		/// and OnPointerDown reaches the object or its first parent with the handler.</summary>
		public static PointerEventData PointerDown(GameObject target, Vector2? screenPosition = null)
		{
			var pos = screenPosition ?? ScreenPoint(target);
			var data = touch = NewData(pos);
			data.eligibleForClick = true;
			var es = EventSystem.current;
			if (GetEventHandler<Selectable>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
			var pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			data.pointerClick = GetEventHandler<IPointerClickHandler>(target);
			data.pointerPress = pressed ?? data.pointerClick;
			data.pointerDrag = GetEventHandler<IDragHandler>(target);
			return data;
		}

		/// <summary>The finger lifts: OnPointerUp on the object that took the press.</summary>
		public static PointerEventData PointerUp(GameObject target, Vector2? screenPosition = null)
		{
			var pos = screenPosition ?? ScreenPoint(target);
			var data = touch ?? NewData(pos);
			Move(data, pos);
			if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
			return data;
		}

		// ---- drags

		/// <summary>The finger goes down on the object and starts to drag: OnPointerDown, then OnBeginDrag on the object or its
		/// first parent with an IDragHandler; a press taken by another object is released there (and no click follows).</summary>
		public static PointerEventData BeginDrag(GameObject target, Vector2 screenPosition)
		{
			var data = PointerDown(target, screenPosition);
			if (data.pointerDrag == null) return data;
			data.dragging = true;
			Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
			if (data.pointerPress != data.pointerDrag)
			{
				if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				data.eligibleForClick = false;
				data.pointerPress = null;
			}
			return data;
		}

		/// <summary>The dragging finger moves to the screen point: OnDrag with the delta (a drag begins first if none runs).</summary>
		public static PointerEventData Drag(GameObject target, Vector2 screenPosition)
		{
			var data = touch;
			if (data == null || !data.dragging) data = BeginDrag(target, screenPosition);
			Move(data, screenPosition);
			if (data.pointerDrag != null) Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			return data;
		}

		/// <summary>The dragging finger lifts at the screen point: OnPointerUp, a click if the press still counts and the finger
		/// is over the same clickable object, then OnEndDrag.</summary>
		public static PointerEventData EndDrag(GameObject target, Vector2 screenPosition)
		{
			var data = touch ?? BeginDrag(target, screenPosition);
			Move(data, screenPosition);
			if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
			if (data.eligibleForClick && data.pointerClick != null && GetEventHandler<IPointerClickHandler>(Raycast(screenPosition)) == data.pointerClick)
				Execute<IPointerClickHandler>(data.pointerClick, h => h.OnPointerClick(data));
			if (data.dragging && data.pointerDrag != null) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			data.dragging = false;
			data.pointerPress = null;
			data.pointerDrag = null;
			touch = null;
			return data;
		}

		// ---- delivery, as ExecuteEvents does

		static PointerEventData NewData(Vector2 pos)
		{
			return new PointerEventData(EventSystem.current) { position = pos, button = PointerEventData.InputButton.Left };
		}

		static void Move(PointerEventData data, Vector2 pos)
		{
			data.delta = pos - data.position;
			data.position = pos;
		}

		static List<T> Handlers<T>(GameObject go)
		{
			if (go == null) return new List<T>();
			return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
		}

		/// <summary>The object itself or its first parent with an active component of type T.</summary>
		internal static GameObject GetEventHandler<T>(GameObject go)
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
				if (Handlers<T>(t.gameObjectValue).Count > 0) return t.gameObjectValue;
			return null;
		}

		static bool Execute<T>(GameObject go, Action<T> call)
		{
			var handlers = Handlers<T>(go);
			foreach (var h in handlers)
			{
				try { call(h); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
		{
			var handler = GetEventHandler<T>(go);
			if (handler != null) Execute(handler, call);
			return handler;
		}
	}
}
