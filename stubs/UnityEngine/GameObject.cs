// Stands in for the Unity engine's GameObject: components, activation down the hierarchy, tags,
// layers, SendMessage and the scene an object belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal Scene sceneOfRoot;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, typeof(Transform)) { }

		internal GameObject(string name, Type transformType)
		{
			objectName = name;
			sceneOfRoot = SceneManager.creationScene;
			components.Add(NewComponent(transformType));
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) EngineHost.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the component (and those it requires); Awake and OnEnable run when the object is active.</summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(transform)) transform.ReplaceWith((Transform)NewComponent(type));
				return transform;
			}
			var c = AddRaw(type);
			if (activeInHierarchy) EngineHost.Wake(c);
			return c;
		}

		internal Component AddRaw(Type type)
		{
			var c = NewComponent(type);
			components.Add(c);
			if (c is MonoBehaviour mb) { EngineHost.behaviours.Add(mb); EngineHost.startQueue.Add(mb); }
			return c;
		}

		private Component NewComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			return c;
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		/// <summary>Components on this object and its descendants, depth first; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>());
			foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
		}

		/// <summary>Calls the method of that name on every MonoBehaviour of the object (not when inactive);
		/// an error is logged when none has it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed && EngineHost.Send(mb, methodName, value, true)) received = true;
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active object with the tag, or null.</summary>
		public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
	}
}
