// Stand-in for UnityEngine.Canvas, RenderMode and CanvasGroup, written for this project: only what src calls. A root
// screen-space canvas sizes and places its RectTransform to cover the screen (in pixels for ScreenSpaceOverlay, in front of
// its camera for ScreenSpaceCamera), when enabled, when its settings change and every frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[EngineData] internal RenderMode renderModeValue;
		[EngineData] internal Camera worldCameraValue;
		[EngineData] internal int sortingOrderValue;
		[EngineData] internal string sortingLayerNameValue = "Default";
		[EngineData] internal bool overrideSortingValue;
		[EngineData] internal float planeDistanceValue = 100f;
		[EngineData] internal float scaleFactorValue = 1f;

		static readonly List<Canvas> enabledCanvases = new List<Canvas>();
		static Canvas()
		{
			Engine.lateFrame.Add(UpdateScreenCanvases);
			Engine.OnReset += () => enabledCanvases.Clear();
		}

		public RenderMode renderMode { get { return renderModeValue; } set { renderModeValue = value; Drive(); } }
		public Camera worldCamera { get { return worldCameraValue; } set { worldCameraValue = value; Drive(); } }
		public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }
		public string sortingLayerName { get { return sortingLayerNameValue; } set { sortingLayerNameValue = SortingLayer.IDToName(SortingLayer.NameToID(value)); } }

		public bool isRootCanvas { get { return ParentCanvas() == null; } }
		public Canvas rootCanvas
		{
			get
			{
				var c = this;
				for (var p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p;
				return c;
			}
		}

		Canvas ParentCanvas()
		{
			for (var t = transform?.parent; t != null; t = t.parent)
			{
				var c = t.GetComponent<Canvas>();
				if (c != null && c.isActiveAndEnabled) return c;
			}
			return null;
		}

		/// <summary>The canvas whose sortingOrder places this one: the nearest root or overrideSorting canvas.</summary>
		internal Canvas SortingCanvas()
		{
			var c = this;
			while (!c.overrideSortingValue && c.ParentCanvas() is Canvas p) c = p;
			return c;
		}

		/// <summary>The camera that maps screen points onto this canvas; null when screen space is world space (overlay).</summary>
		internal Camera EventCamera()
		{
			var root = rootCanvas;
			if (root.renderModeValue == RenderMode.ScreenSpaceOverlay) return null;
			if (root.renderModeValue == RenderMode.ScreenSpaceCamera) return root.worldCameraValue;
			return root.worldCameraValue != null ? root.worldCameraValue : Camera.main;
		}

		void OnEnable() { if (!enabledCanvases.Contains(this)) enabledCanvases.Add(this); Drive(); }
		void OnDisable() { enabledCanvases.Remove(this); }

		internal static void UpdateScreenCanvases()
		{
			foreach (var c in enabledCanvases.ToList())
				if (IsAlive(c) && c.isActiveAndEnabled) c.Drive();
		}

		void Drive()
		{
			if (!IsAlive(this) || gameObjectValue == null || renderModeValue == RenderMode.WorldSpace || !isRootCanvas) return;
			var rt = transform as RectTransform;
			if (rt == null) return;
			float s = scaleFactorValue > 0f ? scaleFactorValue : 1f;
			var size = new Vector2(Screen.width / s, Screen.height / s);
			var cam = renderModeValue == RenderMode.ScreenSpaceCamera ? worldCameraValue : null;
			if (cam == null)
				rt.DriveAsScreenCanvas(size, new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), Quaternion.identity, s);
			else
			{
				var ct = cam.transform;
				rt.DriveAsScreenCanvas(size, ct.position + ct.forward * planeDistanceValue, ct.rotation, 2f * cam.orthographicSize / Screen.height * s);
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[EngineData] internal float alphaValue = 1f;
		[EngineData] internal bool interactableValue = true;
		[EngineData] internal bool blocksRaycastsValue = true;
		[EngineData] internal bool ignoreParentGroupsValue;

		public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
		public bool blocksRaycasts { get { return blocksRaycastsValue; } set { blocksRaycastsValue = value; } }

		/// <summary>Whether the enabled CanvasGroups on the object and above it all allow the thing asked, up to one that ignores its parents.</summary>
		internal static bool Allow(Transform t, System.Func<CanvasGroup, bool> allows)
		{
			for (; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var g in t.gameObjectValue.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!allows(g)) return false;
					if (g.ignoreParentGroupsValue) stop = true;
				}
				if (stop) return true;
			}
			return true;
		}
	}
}
