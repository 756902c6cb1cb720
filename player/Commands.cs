/*
 * Turns one typed line into an action on the running game and returns a text report. Targets are
 * found among the active objects of every loaded scene. Each command feeds UI or Input events and
 * then steps the engine frame by frame. A missing argument, a bad number or an unknown object
 * raises ArgumentException, which Execute returns as the reply text. Show and Describe render the
 * hierarchy as indented lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The typed commands: tap, drag, wait, show, pause, resume. Touches on UI objects go through the stand-in's
	/// EventSystem; touches on world objects go through the engine's Input, which the game's own InputHandler reads.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// A drag moves in ten equal steps, from 10% to 100% of the way.
		/// </summary>
		const int DragSteps = 10;

		public static string Execute(string line)
		{
			var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// A blank line or one with only spaces gives an empty reply.
			if (parts.Length == 0) return "";
			try
			{
				switch (parts[0])
				{
					case "tap": return Tap(Find(Arg(parts, 1)));
					case "drag": return Drag(Find(Arg(parts, 1)), new Vector2(Number(Arg(parts, 2)), Number(Arg(parts, 3))));
					case "wait": Engine.Run(Number(Arg(parts, 1))); return "waited " + Arg(parts, 1) + " s, time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture);
					// The rest of the line is joined back with single spaces, so an object name
					// that contains spaces can still be found.
					case "show": return Show(parts.Length > 1 ? Find(string.Join(" ", parts.Skip(1))) : null);
					// The single step lets the pause or resume take effect before the reply.
					case "pause": Engine.Pause(true); Engine.Step(); return "paused";
					case "resume": Engine.Pause(false); Engine.Step(); return "resumed";
					default: return "unknown command: " + parts[0] + " (tap, drag, wait, show, pause, resume)";
				}
			}
			catch (ArgumentException e)
			{
				return e.Message;
			}
		}

		static string Arg(string[] parts, int i)
		{
			// For example, "drag Bar 1" gives "missing argument 3 of drag".
			if (i >= parts.Length) throw new ArgumentException("missing argument " + i + " of " + parts[0]);
			return parts[i];
		}

		static float Number(string s)
		{
			// Parsed with invariant culture, so "1.5" works and "1,5" is rejected.
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) throw new ArgumentException("not a number: " + s);
			return f;
		}

		static IEnumerable<GameObject> ActiveObjects()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
					foreach (var t in Descendants(root.transform))
						yield return t.gameObject;
		}

		static IEnumerable<Transform> Descendants(Transform t)
		{
			// Stops at an inactive object, so nothing below it is listed. Objects come in
			// depth-first order, each parent before its children.
			if (!t.gameObject.activeInHierarchy) yield break;
			yield return t;
			for (int i = 0; i < t.childCount; i++)
				foreach (var d in Descendants(t.GetChild(i))) yield return d;
		}

		/// <summary>An active object by its hierarchy path (or the end of it) or its name.</summary>
		public static GameObject Find(string nameOrPath)
		{
			// Exact path first, then any path ending in "/" plus the text, then the plain name.
			// Within each test the first object in scene and hierarchy order wins.
			var all = ActiveObjects().ToList();
			var found = all.FirstOrDefault(g => g.transform.GetPath() == nameOrPath)
				?? all.FirstOrDefault(g => g.transform.GetPath().EndsWith("/" + nameOrPath))
				?? all.FirstOrDefault(g => g.name == nameOrPath);
			if (found == null) throw new ArgumentException("no active object '" + nameOrPath + "'");
			return found;
		}

		static bool IsUi(GameObject go) { return go.transform is RectTransform; }

		static Vector2 ScreenPoint(Vector3 world)
		{
			var cam = Camera.main;
			// Without a main camera, the world x and y are used as the screen point.
			return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
		}

		public static string Tap(GameObject target)
		{
			if (IsUi(target))
			{
				UIInput.Tap(target);
				Engine.Step();
			}
			else
			{
				// A press and a release at the same point, then two frames.
				var p = ScreenPoint(target.transform.position);
				Input.Feed(p, true);
				Input.Feed(p, false);
				Engine.Step();
				Engine.Step();
			}
			return "tapped " + target.transform.GetPath();
		}

		public static string Drag(GameObject target, Vector2 worldTarget)
		{
			var path = target.transform.GetPath();
			if (IsUi(target))
			{
				// one finger: the UI gets the drag, and Input the same touch, so that an item the bar creates under the
				// finger (handed to the InputHandler) goes on with it
				var from = UIInput.ScreenPoint(target);
				var to = ScreenPoint(worldTarget);
				UIInput.BeginDrag(target, from);
				Input.Feed(from, true);
				Engine.Step();
				for (int i = 1; i <= DragSteps; i++)
				{
					var p = Vector2.Lerp(from, to, (float)i / DragSteps);
					UIInput.Drag(target, p);
					Input.Feed(p, true);
					Engine.Step();
				}
				UIInput.EndDrag(target, to);
				Input.Feed(to, false);
				while (Input.HasPendingInput) Engine.Step();
				Engine.Step();
			}
			else
			{
				var from = ScreenPoint(target.transform.position);
				var to = ScreenPoint(worldTarget);
				Input.Feed(from, true);
				for (int i = 1; i <= DragSteps; i++) Input.Feed(Vector2.Lerp(from, to, (float)i / DragSteps), true);
				Input.Feed(to, false);
				while (Input.HasPendingInput) Engine.Step();
				Engine.Step();
			}
			return "dragged " + path + " to (" + worldTarget.x.ToString(CultureInfo.InvariantCulture) + ", " + worldTarget.y.ToString(CultureInfo.InvariantCulture) + ")";
		}

		/// <summary>The screen's stand-in: the active objects below the object (or all), with what a player would see.</summary>
		public static string Show(GameObject root)
		{
			var sb = new StringBuilder();
			// With no object given, every root of every loaded scene is listed.
			var roots = root != null ? new[] { root.transform }
				: Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).SelectMany(s => s.GetRootGameObjects()).Select(g => g.transform).ToArray();
			foreach (var r in roots)
				foreach (var t in Descendants(r))
					sb.AppendLine(Describe(t, Depth(t) - Depth(r)));
			return sb.ToString().TrimEnd();
		}

		static int Depth(Transform t) { int d = 0; for (var p = t.parent; p != null; p = p.parent) d++; return d; }

		static string F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

		public static string Describe(Transform t, int depth)
		{
			var sb = new StringBuilder(new string(' ', depth * 2));
			sb.Append(t.name);
			var p = t.position;
			sb.Append(" (" + F(p.x) + ", " + F(p.y) + ")");
			var sr = t.GetComponent<SpriteRenderer>();
			// The color is shown only when it differs from white, and the CanvasGroup alpha only
			// when it is below 1.
			if (sr != null && sr.enabled) sb.Append(" sprite=" + (sr.sprite != null ? sr.sprite.name : "none") + (sr.color != Color.white ? " color=" + sr.color : ""));
			var renderer = t.GetComponent<Renderer>();
			if (renderer != null && renderer.enabled) sb.Append(" order=" + renderer.sortingLayerName + ":" + renderer.sortingOrder);
			var image = t.GetComponent<Image>();
			if (image != null && image.enabled && image.sprite != null) sb.Append(" image=" + image.sprite.name);
			var text = t.GetComponent<Text>();
			if (text != null && text.enabled) sb.Append(" text=\"" + text.text + "\"");
			var tmp = t.GetComponent<TMPro.TMP_Text>();
			if (tmp != null && tmp.enabled) sb.Append(" text=\"" + tmp.text + "\"");
			var group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha < 1f) sb.Append(" alpha=" + F(group.alpha));
			var animator = t.GetComponent<Animator>();
			if (animator != null && animator.enabled) sb.Append(" [" + animator.Describe() + "]");
			var playing = t.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray();
			if (playing.Length > 0) sb.Append(" playing=" + string.Join(",", playing));
			return sb.ToString();
		}
	}
}
