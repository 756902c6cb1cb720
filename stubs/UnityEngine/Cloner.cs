// Stand-in for Unity's Instantiate, written for this project: a deep copy of a hierarchy in which the serialised fields
// (public or [SerializeField]) are copied and references to objects inside the copied hierarchy point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3 position, Quaternion rotation, bool place)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObjectValue;
			if (sourceRoot == null) return CloneAsset(original);

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.Suspend();
			GameObject copyRoot;
			try
			{
				copyRoot = CopyTree(sourceRoot.transform, map).gameObjectValue;
				foreach (var kv in map.ToList())
					if (kv.Key is Component src && !(src is Transform)) CopyFields(src, (Component)kv.Value, map);
				copyRoot.name = sourceRoot.name + "(Clone)";
				var t = copyRoot.transform;
				if (place) { t.SetParent(parent, false); t.position = position; t.rotation = rotation; }
				else if (parent != null)
				{
					t.SetParent(parent, false);
					if (worldPositionStays) { t.position = sourceRoot.transform.position; t.rotation = sourceRoot.transform.rotation; }
				}
			}
			finally { Engine.Resume(null); }
			Engine.Refresh(copyRoot);
			return original is GameObject ? copyRoot : (Object)map[original];
		}

		static Transform CopyTree(Transform src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.GetType(), src.name, null);
			go.activeSelfValue = src.gameObjectValue.activeSelfValue;
			go.tag = src.gameObjectValue.tag;
			go.layer = src.gameObjectValue.layer;
			map[src.gameObjectValue] = go;
			var t = go.transform;
			map[src] = t;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			src.CopyRectTo(t);
			foreach (var c in src.gameObjectValue.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObjectValue = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.children.ToList())
			{
				var ct = CopyTree(child, map);
				ct.parentValue = t;
				t.children.Add(ct);
			}
			return t;
		}

		static Object CloneAsset(Object original)
		{
			if (original is Material material) return new Material(material) { name = original.name + "(Clone)" };
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
			CopyFields(original, copy, map);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (engineType ? f.IsDefined(typeof(EngineDataAttribute), false) : (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
						yield return f;
				}
			}
		}

		/// <summary>Unity's loader leaves no serialised list, array or [Serializable] class field null: a new component gets empty ones.</summary>
		internal static void FillSerializedDefaults(object target)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(target, Activator.CreateInstance(t));
			}
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray) return IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			// Unlike Unity, which skips interface fields and custom structs without
			// [Serializable], this stub counts both as serialised, so Instantiate copies them.
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsValueType && !type.IsGenericType) || type.IsDefined(typeof(SerializableAttribute), false) || type.IsInterface;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
			if (src is Behaviour b) ((Behaviour)dst).enabledValue = b.enabledValue;
		}

		static object CopyValue(object value, Type declared, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
			// A struct comes back as the same boxed value, so Object references inside it are not
			// remapped into the copy; Unity copies a serialised struct field by field and remaps
			// them.
			if (type.IsValueType) return value;
			if (value is Array arr)
			{
				var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), type.GetElementType(), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(CopyValue(item, type.GetGenericArguments()[0], map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false))
			{
				// The map gives one copy per instance, so two fields that shared an object still
				// share its copy, whereas Unity's plain serialisation copies such a class
				// separately at each field.
				if (map.TryGetValue(value, out var done)) return done;
				var copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, f.IsNotSerialized ? null : CopyValue(f.GetValue(value), f.FieldType, map));
				return copy;
			}
			return value;
		}
	}

	/// <summary>Marks a field of an engine stand-in that Instantiate copies, as Unity copies a component's serialised state.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	sealed class EngineDataAttribute : Attribute { }
}
