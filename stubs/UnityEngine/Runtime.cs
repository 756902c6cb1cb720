// Stand-in for UnityEngine's Time, Debug, Application, PlayerPrefs, Resources, Screen and the inspector attributes,
// written for this project: only what src calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; frameCount++; }
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); Engine.Errors.Add(Convert.ToString(message)); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); Engine.Errors.Add(exception.ToString()); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, German = 15, Unknown = 42 }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				// The path comes from GAME_DATA_DIR or a gamedata folder under the working
				// directory and is created on each read, while Unity uses a fixed per-application
				// folder.
				if (string.IsNullOrEmpty(dir)) dir = Path.GetFullPath("gamedata");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// The platform is fixed at LinuxPlayer whatever system runs it.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>The addresses opened so far, in order; the stand-in prints them instead of opening a browser.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		public static void OpenURL(string url) { OpenedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static string loadedFrom;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != File)
				{
					loadedFrom = File;
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(loadedFrom))
						foreach (var line in System.IO.File.ReadAllLines(loadedFrom))
						{
							int i = line.IndexOf('\t');
							if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
						}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
		public static void Save() { System.IO.File.WriteAllLines(File, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value))); }
		/// <summary>
		/// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue; }
	}

	public static class Screen
	{
		/// <summary>
		/// Both values are settable here, starting at 2048 by 1536, while Unity's Screen.width and
		/// height are read-only reports of the display.
		/// </summary>
		public static int width { get; set; } = 2048;
		public static int height { get; set; } = 1536;
	}

	// ---- inspector attributes (no effect at run time)
	public class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
