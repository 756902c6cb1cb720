// Stand-in for UnityEngine.Resources and TextAsset, written for this project: assets that the start registers by path,
// else the data files of src/Resources (copied next to the build): .txt/.csv/.json as a TextAsset, a .json file as a
// ScriptableObject's fields (names of art and sound become blank placeholders of that name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static Resources() { Engine.OnReset += () => { loaded.Clear(); }; }

		/// <summary>The start registers assets built in code (prefabs, configs) under their Resources path.</summary>
		public static void Register(string path, Object asset) { registered[path] = asset; }
		public static void ClearRegistered() { registered.Clear(); loaded.Clear(); }

		public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out var r) && type.IsInstanceOfType(r)) return r;
			var key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out var l)) return l;
			// Only files with these four extensions are found, and each is read as text, while
			// Unity's Resources.Load finds any imported asset type in a Resources folder.
			string file = new[] { ".json", ".txt", ".csv", ".bytes" }.Select(e => Path.Combine(Folder, path + e)).FirstOrDefault(File.Exists);
			if (file == null) return null;
			Object result = null;
			string text = File.ReadAllText(file);
			if (type == typeof(TextAsset) || type == typeof(Object)) result = new TextAsset(text);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
			{
				var so = ScriptableObject.CreateInstance(type);
				Json.Populate(so, JsonDocument.Parse(text).RootElement);
				result = so;
			}
			if (result == null) return null;
			result.name = Path.GetFileName(path);
			loaded[key] = result;
			return result;
		}
	}

	/// <summary>Fills an object's fields from JSON, as Unity fills a ScriptableObject from its asset.</summary>
	public static class Json
	{
		public static void Populate(object target, JsonElement json)
		{
			for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (json.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType));
		}

		static object Read(JsonElement v, Type type)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type == typeof(int)) return v.GetInt32();
			if (type == typeof(float)) return (float)v.GetDouble();
			if (type == typeof(double)) return v.GetDouble();
			if (type == typeof(long)) return v.GetInt64();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			if (typeof(Object).IsAssignableFrom(type))
			{
				var name = v.GetString();
				var asset = Resources.Load(name, type);
				if (asset != null) return asset;
				if (type == typeof(Sprite)) return Sprite.Placeholder(name);
				if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
				return null;
			}
			if (type.IsArray)
			{
				var items = v.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToList();
				var arr = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in v.EnumerateArray()) list.Add(Read(e, type.GetGenericArguments()[0]));
				return list;
			}
			var obj = Activator.CreateInstance(type, true);
			Populate(obj, v);
			return obj;
		}
	}
}
