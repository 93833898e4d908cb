using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine, and helpers to build objects as the host does.</summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		ResetEngine();
	}

	/// <summary>A new run of the game: a fresh engine.</summary>
	protected static void ResetEngine()
	{
		EngineHost.Reset();
		// The game's static events and instances would still hold the last test's handlers and objects:
		// those went without OnDisable.
		foreach (var t in typeof(TinyArmies.DebugController).Assembly.GetTypes())
			foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if ((typeof(System.Delegate).IsAssignableFrom(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType)) && !t.ContainsGenericParameters && !f.IsInitOnly && !f.IsLiteral)
					f.SetValue(null, null);
	}

	/// <summary>Adds a component to a new object, with its private serialized fields set first (Awake sees them).</summary>
	protected static T Make<T>(string name = null, bool active = true, params (string field, object value)[] fields) where T : Component
	{
		var go = new GameObject(name ?? typeof(T).Name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		foreach (var (field, value) in fields) Set(c, field, value);
		go.SetActive(active);
		return c;
	}

	/// <summary>A new object under the parent, on the layer.</summary>
	protected static GameObject Child(Component parent, string name, int layer = 0)
	{
		var go = new GameObject(name) { layer = layer };
		go.transform.SetParent(parent.transform);
		return go;
	}

	/// <summary>A port nothing listens on, for a server stand-in started by the test.</summary>
	protected static int FreePort()
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	protected static void Set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new KeyNotFoundException(field);
	}

	protected static object Get(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (f != null) return f.GetValue(target);
		}
		throw new KeyNotFoundException(field);
	}
}
