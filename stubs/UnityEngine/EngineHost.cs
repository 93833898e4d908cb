// Stands in for the Unity engine's player loop: the host entry that the example and the tests call.
// It keeps the objects, calls their messages by name (found by reflection on the runtime type,
// private ones too, the most derived first) and runs frames on a simulated clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>One simulated frame, in seconds.</summary>
		public const float DeltaTime = 0.02f;

		/// <summary>Raised by Reset after the engine's own state is cleared; other stand-ins clear theirs.
		/// Handlers stay subscribed across resets.</summary>
		internal static event Action OnReset;

		/// <summary>Raised every frame after Update, coroutines and invokes, before LateUpdate.</summary>
		internal static event Action OnFrame;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static double now;
		internal static int frame;
		private static string tempDataPath;

		// The engine starts reset (the settings classes touch it first); the temp data folder goes at exit.
		static EngineHost()
		{
			Reset();
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(tempDataPath, true); } catch (IOException) { } };
		}

		internal static void Touch() { }

		/// <summary>A fresh engine: objects gone without messages, no coroutines or invokes, time 0,
		/// prefs cleared in a new temp persistentDataPath, settings back to their defaults.</summary>
		public static void Reset()
		{
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); startQueue.Clear(); destroyQueue.Clear();
			routines.Clear(); invokes.Clear(); urlMap.Clear();
			now = 0; frame = 0;
			Input.Reset(); Debug.Reset(); Screen.Reset(); SystemInfo.Reset(); QualitySettings.Reset(); LayerMask.Reset();
			SceneManager.Reset();
			if (tempDataPath != null && Directory.Exists(tempDataPath)) Directory.Delete(tempDataPath, true);
			tempDataPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tempDataPath);
			Application.Reset(tempDataPath);
			OnReset?.Invoke();
		}

		/// <summary>One frame: time, scene loads, Start, FixedUpdate, Update, coroutines, invokes, OnFrame,
		/// LateUpdate, end-of-frame coroutines, destroys; then the pressed keys are released.</summary>
		public static void Frame()
		{
			frame++;
			now = frame * 0.02; // frame * DeltaTime, without float drift
			Input.BeginFrame();
			SceneManager.Tick();
			RunStarts();
			SendAll("FixedUpdate", true);
			SendAll("Update", true);
			RunRoutines(false);
			RunInvokes();
			OnFrame?.Invoke();
			SendAll("LateUpdate", true);
			RunRoutines(true);
			var destroys = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (var d in destroys) DestroyNow(d);
			Input.EndFrame();
		}

		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>Runs frames until that much simulated time has passed.</summary>
		public static void RunSeconds(float seconds)
		{
			double end = now + seconds;
			while (now < end - 1e-6) Frame();
		}

		public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

		/// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.Press(key); }

		/// <summary>The app goes to the background (true) or comes back: OnApplicationPause(paused) to every enabled script.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		/// <summary>The app quits: OnApplicationQuit to every enabled script.</summary>
		public static void Quit() { Broadcast("OnApplicationQuit"); }

		/// <summary>Makes WWW requests to URLs starting with fromPrefix go to toPrefix instead.</summary>
		public static void MapUrl(string fromPrefix, string toPrefix) { urlMap[fromPrefix] = toPrefix; }

		/// <summary>Sends a message to every enabled MonoBehaviour on an active object (PUN's callbacks).</summary>
		internal static void Broadcast(string message, object value = null) { SendAll(message, false, value); }

		internal static readonly Dictionary<string, string> urlMap = new Dictionary<string, string>();

		internal static string MappedUrl(string url)
		{
			foreach (var m in urlMap)
				if (url.StartsWith(m.Key, StringComparison.Ordinal)) return m.Value + url.Substring(m.Key.Length);
			return url;
		}

		private static void SendAll(string message, bool startedOnly, object value = null)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.isActiveAndEnabled && (mb.started || !startedOnly)) Send(mb, message, value, value != null);
		}

		private static void RunStarts()
		{
			for (bool ran = true; ran;)
			{
				ran = false;
				foreach (var mb in startQueue.ToArray())
					if (mb.destroyed) startQueue.Remove(mb);
					else if (mb.isActiveAndEnabled)
					{
						startQueue.Remove(mb);
						mb.started = ran = true;
						if (Call(mb, "Start", null, false) is System.Collections.IEnumerator e) StartRoutine(mb, e);
					}
			}
		}

		/// <summary>The object became active (on) or inactive in the hierarchy: Awake (once) and OnEnable,
		/// or OnDisable and its coroutines stopped, for it and its active children.</summary>
		internal static void Activation(GameObject go, bool on)
		{
			foreach (var c in go.components.ToArray())
				if (c.destroyed) continue;
				else if (on) Wake(c);
				else if (c is MonoBehaviour mb)
				{
					if (mb.enabledFlag) Send(mb, "OnDisable");
					StopRoutines(mb, r => true);
				}
			foreach (var child in go.transform.children.ToArray())
				if (child.go.active) Activation(child.go, on);
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb)) { c.awoken = true; return; }
			if (!c.awoken) { c.awoken = true; Send(mb, "Awake"); }
			if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnEnable");
		}

		/// <summary>Destroys at once: a GameObject with OnDisable where active and enabled, then OnDestroy
		/// (where Awake ran), children with their object; an asset is just gone. (The game destroys no
		/// single component.)</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Activation(go, false);
				DestroyTree(go);
				go.transform.parentT?.children.Remove(go.transform);
			}
			else obj.destroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) Finish(c);
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.go);
			go.destroyed = true;
			objects.Remove(go);
		}

		private static void Finish(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopRoutines(mb, r => true);
				invokes.RemoveAll(i => i.owner == (object)mb);
				if (mb.awoken) Send(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		private static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>Calls the named method if the behaviour has one; false when it has none.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object value = null, bool hasValue = false)
		{
			if (Find(mb.GetType(), name, hasValue) == null) return false;
			Call(mb, name, value, hasValue);
			return true;
		}

		/// <summary>Calls the named method (an exception is logged, as Unity does) and returns its result.</summary>
		internal static object Call(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			var m = Find(mb.GetType(), name, hasValue);
			if (m == null) return null;
			var ps = m.GetParameters();
			try { return m.Invoke(mb, ps.Length == 0 ? null : new[] { hasValue ? value : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		/// <summary>The method on the most derived type that has one of that name: one taking the value
		/// when given, else one without parameters.</summary>
		private static MethodInfo Find(Type type, string name, bool hasValue)
		{
			if (methods.TryGetValue((type, name, hasValue), out var found)) return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToList();
				found = all.FirstOrDefault(m => m.GetParameters().Length == (hasValue ? 1 : 0)) ?? all.FirstOrDefault();
			}
			return methods[(type, name, hasValue)] = found;
		}
	}

	public static class Time
	{
		public static float time { get { return (float)EngineHost.now; } }
		public static float deltaTime { get { return EngineHost.DeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)EngineHost.now; } }
		public static int frameCount { get { return EngineHost.frame; } }
	}
}
