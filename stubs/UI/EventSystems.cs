// Stand-in for UnityEngine.EventSystems (UIBehaviour, EventSystem, PointerEventData and the pointer/drag handler interfaces),
// written for this project: only what src calls; the touches themselves come from UIInput.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem detached;
		GameObject selected;

		static EventSystem() { Engine.OnReset += () => { systems.Clear(); detached = null; }; }
		protected EventSystem() { }

		/// <summary>The first enabled EventSystem; when the scene has none, a detached one (so UI input still has a selection).</summary>
		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => !IsAlive(s));
				// When no EventSystem is enabled this returns a detached instance, unlike Unity,
				// which returns null.
				return systems.Count > 0 ? systems[0] : detached ?? (detached = new EventSystem());
			}
			set
			{
				if (value == null || !systems.Remove(value)) return;
				systems.Insert(0, value);
			}
		}

		public GameObject currentSelectedGameObject { get { return selected; } }
		public bool IsPointerOverGameObject() { return UIInput.Raycast(Input.mousePosition) != null; }
		/// <summary>
		/// Only stores the object; unlike Unity, no deselect or select events reach the old and new
		/// selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { this.selected = selected; }

		protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped here, while Unity keeps it on the event data.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public InputButton button { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		internal GameObject pointerClick;
		public override string ToString() { return "PointerEventData position " + position + " delta " + delta + " press " + pointerPress + " drag " + pointerDrag; }
	}
}
