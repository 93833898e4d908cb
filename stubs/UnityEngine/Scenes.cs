// Stands in for the Unity engine's UnityEngine.SceneManagement. No scene files: a scene name maps to
// builder code registered with EngineHost.RegisterScene; an unknown name loads an empty scene.
// Loads happen at the start of the next frame (async ones reach 0.9 first, then wait for
// allowSceneActivation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;

		public string name { get; internal set; }

		public bool IsValid() { return handle != 0; }
	}

	public static class SceneManager
	{
		/// <summary>The active scene's name after EngineHost.Reset.</summary>
		public const string StartSceneName = "Main";

		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<Scene> loaded = new List<Scene>();
		internal static readonly Scene dontDestroyScene = new Scene { handle = -1, name = "DontDestroyOnLoad" };
		internal static Scene creationScene;
		private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
		private static Scene active;
		private static int handles;

		static SceneManager() { EngineHost.Touch(); }

		internal static void Reset()
		{
			builders.Clear(); loaded.Clear(); pending.Clear();
			active = creationScene = new Scene { handle = ++handles, name = StartSceneName };
			loaded.Add(active);
		}

		public static Scene GetActiveScene() { return active; }

		/// <summary>The loaded scene of that name, or an invalid one.</summary>
		public static Scene GetSceneByName(string name) { return loaded.FirstOrDefault(s => s.name == name); }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName).progress = 0.9f; }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation { activate = () => Load(sceneName, mode) };
			pending.Add(op);
			return op;
		}

		/// <summary>Destroys the scene's objects at once; the operation is done.</summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			int handle = GetSceneByName(sceneName).handle;
			foreach (var go in Roots(g => g.sceneOfRoot.handle == handle)) EngineHost.DestroyNow(go);
			loaded.RemoveAll(s => s.handle == handle);
			return new AsyncOperation { isDone = true, progress = 1 };
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null) Debug.LogError("Gameobject is not a root in a scene");
			else go.sceneOfRoot = scene;
		}

		private static GameObject[] Roots(Func<GameObject, bool> match)
		{
			return EngineHost.objects.Where(g => g.transform.parent == null && match(g)).ToArray();
		}

		/// <summary>Each frame: a requested load first reaches 0.9, then runs once activation is allowed.</summary>
		internal static void Tick()
		{
			foreach (var op in pending.ToArray())
				if (op.progress < 0.9f) op.progress = 0.9f;
				else if (op.allowSceneActivation)
				{
					pending.Remove(op);
					op.activate();
					op.progress = 1;
					op.isDone = true;
				}
		}

		/// <summary>A single load destroys every root not kept by DontDestroyOnLoad, then builds the scene.</summary>
		private static void Load(string name, LoadSceneMode mode)
		{
			var scene = new Scene { handle = ++handles, name = name };
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in Roots(g => g.sceneOfRoot.handle != dontDestroyScene.handle)) EngineHost.DestroyNow(go);
				loaded.Clear();
				active = scene;
			}
			loaded.Add(scene);
			creationScene = scene;
			try { if (builders.TryGetValue(name, out var build)) build(); }
			finally { creationScene = active; }
		}
	}
}
