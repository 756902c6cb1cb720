// Stand-in for UnityEngine.UI's Selectable, Button, Scrollbar and ScrollRect, written for this project: only what src calls.
// A Button invokes onClick on a click (IPointerClickHandler) when it is active, enabled and interactable, CanvasGroups included.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		[EngineData] internal bool interactableValue = true;
		[EngineData] internal Graphic targetGraphicValue;

		/// <summary>The Graphic the selectable tints; when none was set, the Graphic on the same object (as the editor sets it).</summary>
		public Graphic targetGraphic
		{
			get { if (targetGraphicValue == null && gameObjectValue != null) targetGraphicValue = GetComponent<Graphic>(); return targetGraphicValue; }
			set { targetGraphicValue = value; }
		}
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

		/// <summary>interactable, and no enabled CanvasGroup above forbids interaction.</summary>
		public virtual bool IsInteractable() { return interactableValue && CanvasGroup.Allow(transform, g => g.interactable); }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObjectValue, eventData);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[EngineData] internal ButtonClickedEvent onClickValue = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return onClickValue; } set { onClickValue = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			onClickValue.Invoke();
		}
	}

	public class Scrollbar : Selectable { }

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[EngineData] internal RectTransform contentValue;
		[EngineData] internal RectTransform viewportValue;

		public RectTransform content { get { return contentValue; } set { contentValue = value; } }

		RectTransform View { get { return viewportValue != null ? viewportValue : transform as RectTransform; } }

		/// <summary>The content rect's vertical extent in the view's local space.</summary>
		void ContentY(out float min, out float max)
		{
			var corners = new Vector3[4];
			contentValue.GetWorldCorners(corners);
			float a = View.InverseTransformPoint(corners[0]).y, b = View.InverseTransformPoint(corners[2]).y;
			min = Mathf.Min(a, b);
			max = Mathf.Max(a, b);
		}

		/// <summary>0 when the content's bottom shows at the view's bottom, 1 when its top shows at the view's top.</summary>
		public float verticalNormalizedPosition
		{
			get
			{
				if (contentValue == null) return 0f;
				var view = View.rect;
				ContentY(out var min, out var max);
				float hidden = max - min - view.height;
				if (hidden <= 0.0001f) return view.yMin > min + 0.0001f ? 1f : 0f;
				return (view.yMin - min) / hidden;
			}
			set
			{
				if (contentValue == null) return;
				var view = View.rect;
				ContentY(out var min, out var max);
				float hidden = max - min - view.height;
				float delta = view.yMin - value * hidden - min;
				if (Mathf.Abs(delta) < 0.0001f) return;
				var v = View;
				contentValue.position += v.TransformPoint(new Vector3(0f, delta, 0f)) - v.TransformPoint(Vector3.zero);
			}
		}
	}
}
