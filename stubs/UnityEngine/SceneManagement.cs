// Stand-in for UnityEngine.SceneManagement and AsyncOperation, written for this project: scenes that the start registers
// by build index and name (each built by code), loaded singly or additively, at once or over the next frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal Action work;
		internal int framesLeft = 1;
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		event Action<AsyncOperation> completedEvent;
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else completedEvent += value; }
			remove { completedEvent -= value; }
		}
		internal bool Step()
		{
			if (isDone || !allowSceneActivation || --framesLeft > 0) return isDone;
			work?.Invoke();
			isDone = true;
			completedEvent?.Invoke(this);
			return true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal int handle;
		internal Scene(int handle) { this.handle = handle; }
		internal SceneManager.Entry Entry { get { return SceneManager.EntryOf(handle); } }
		public string name { get { return Entry?.name; } }
		public int buildIndex { get { return Entry?.buildIndex ?? -1; } }
		public bool isLoaded { get { return Entry?.loaded ?? false; } }
		public GameObject[] GetRootGameObjects()
		{
			var h = handle;
			return Engine.AllGameObjects().Where(g => g.transform.parent == null && g.sceneValue.handle == h).ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
		public bool Equals(Scene other) { return handle == other.handle; }
		public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
		public override int GetHashCode() { return handle; }
		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
	}

	public static class SceneUtility
	{
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			return SceneManager.registered.TryGetValue(buildIndex, out var r) ? r.path : "";
		}
	}

	public static class SceneManager
	{
		internal class Registered { public string name; public string path; public Action build; }
		internal class Entry { public string name; public int buildIndex; public bool loaded; }

		internal static readonly SortedDictionary<int, Registered> registered = new SortedDictionary<int, Registered>();
		static readonly Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
		static readonly List<int> loadedOrder = new List<int>();
		static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static int nextHandle = 1;
		static int activeHandle;
		static int buildingHandle;
		internal static Scene dontDestroyScene;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { Engine.OnReset += Reset; Reset(); }
		static void Reset()
		{
			entries.Clear(); loadedOrder.Clear(); operations.Clear();
			activeHandle = 0; buildingHandle = 0;
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
			var dd = New("DontDestroyOnLoad", -1);
			dontDestroyScene = new Scene(dd.handle);
			loadedOrder.Remove(dd.handle);
		}

		/// <summary>The start registers each scene of the build by index and name with the code that builds its objects.</summary>
		public static void Register(int buildIndex, string name, Action build)
		{
			registered[buildIndex] = new Registered { name = name, path = "Assets/Scenes/" + name + ".unity", build = build };
		}
		public static void ClearRegistered() { registered.Clear(); }

		internal static Entry EntryOf(int handle) { return entries.TryGetValue(handle, out var e) ? e : null; }

		static Scene New(string name, int buildIndex)
		{
			var e = new Entry { name = name, buildIndex = buildIndex };
			int h = nextHandle++;
			entries[h] = e;
			loadedOrder.Add(h);
			return new Scene(h);
		}

		internal static Scene SceneForNewObject()
		{
			if (buildingHandle != 0) return new Scene(buildingHandle);
			if (activeHandle == 0) { var s = New("Untitled", -1); activeHandle = s.handle; entries[s.handle].loaded = true; }
			return new Scene(activeHandle);
		}

		public static int sceneCount { get { return loadedOrder.Count; } }
		/// <summary>
		/// With scenes registered at build indices 0 and 5, this stub gives 6, counting the gap;
		/// Unity gives the number of scenes in the build settings.
		/// </summary>
		public static int sceneCountInBuildSettings { get { return registered.Count == 0 ? 0 : registered.Keys.Max() + 1; } }
		public static Scene GetSceneAt(int index) { return new Scene(loadedOrder[index]); }
		public static Scene GetActiveScene() { return new Scene(activeHandle); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			var old = GetActiveScene();
			activeHandle = scene.handle;
			activeSceneChanged?.Invoke(old, scene);
			return true;
		}
		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			foreach (var h in loadedOrder) if (entries[h].buildIndex == buildIndex) return new Scene(h);
			return new Scene(0);
		}

		/// <summary>
		/// An unregistered build index, or a name through IndexOf, throws ArgumentException in this
		/// stub, even for LoadSceneAsync before any operation exists; Unity logs an error and loads
		/// nothing.
		/// </summary>
		static Registered Lookup(int buildIndex)
		{
			if (!registered.TryGetValue(buildIndex, out var r)) throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build");
			return r;
		}
		static int IndexOf(string name)
		{
			foreach (var kv in registered) if (kv.Value.name == name || kv.Value.path == name) return kv.Key;
			throw new ArgumentException("Scene '" + name + "' is not in the build");
		}

		static void LoadNow(int buildIndex, LoadSceneMode mode, Scene scene)
		{
			var r = Lookup(buildIndex);
			if (mode == LoadSceneMode.Single)
				foreach (var h in loadedOrder.ToList())
					if (h != scene.handle && h != dontDestroyScene.handle) UnloadNow(new Scene(h));
			int previous = buildingHandle;
			buildingHandle = scene.handle;
			Engine.Build(r.build, () => scene.GetRootGameObjects());
			buildingHandle = previous;
			entries[scene.handle].loaded = true;
			if (mode == LoadSceneMode.Single || activeHandle == 0 || EntryOf(activeHandle) == null || !EntryOf(activeHandle).loaded) SetActiveScene(scene);
			sceneLoaded?.Invoke(scene, mode);
		}

		static void UnloadNow(Scene scene)
		{
			if (!loadedOrder.Contains(scene.handle)) return;
			Engine.DestroyScene(scene);
			entries[scene.handle].loaded = false;
			loadedOrder.Remove(scene.handle);
			if (activeHandle == scene.handle) activeHandle = loadedOrder.FirstOrDefault(h => h != dontDestroyScene.handle);
			sceneUnloaded?.Invoke(scene);
		}

		static Scene Reserve(int buildIndex)
		{
			var r = Lookup(buildIndex);
			return New(r.name, buildIndex);
		}

		/// <summary>
		/// The scene is built, loaded and announced through sceneLoaded before this stub's call
		/// returns; in Unity, LoadScene completes only in the next frame.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadNow(sceneBuildIndex, mode, Reserve(sceneBuildIndex)); }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(IndexOf(sceneName), mode); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var scene = Reserve(sceneBuildIndex);
			loadedOrder.Remove(scene.handle);
			var op = new AsyncOperation { framesLeft = 2 };
			op.work = () => { loadedOrder.Add(scene.handle); LoadNow(sceneBuildIndex, mode, scene); };
			operations.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded) return null;
			var op = new AsyncOperation { framesLeft = 1 };
			op.work = () => UnloadNow(scene);
			operations.Add(op);
			return op;
		}

		internal static void StepOperations()
		{
			foreach (var op in operations.ToList())
				if (op.Step()) operations.Remove(op);
		}
	}
}
