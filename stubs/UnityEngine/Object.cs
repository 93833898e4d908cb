// Stands in for the Unity engine's UnityEngine.Object: names, Unity's "destroyed is null" equality,
// Destroy, DontDestroyOnLoad and Instantiate (a deep copy of a GameObject tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Gives every engine object a name and Unity's rule that a destroyed object is null. Destroy
	/// goes to the host's end-of-frame queue. Instantiate copies a GameObject tree: fields are
	/// copied by reflection, and references into the tree are pointed at the new objects.
	/// </summary>
	public class Object
	{
		internal string objectName;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.objectName : objectName; }
			set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

		public override bool Equals(object other) { return other is Object o ? this == o : other is null && destroyed; }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) EngineHost.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null)
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else
				go.sceneOfRoot = SceneManagement.SceneManager.dontDestroyScene;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }

		/// <summary>Copies the whole tree of the original GameObject (the game instantiates no other
		/// object): new objects and components with their fields copied, references into the tree pointed
		/// at the copies; then Awake/OnEnable as for new objects.</summary>
		private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			var root = CopyTree(srcGo, map, pairs);
			foreach (var (s, d) in pairs)
				for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
					CopyFields(t, s, d, map, 0);
			root.objectName = srcGo.objectName + "(Clone)";
			root.transform.SetParent(parent, false);
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation; }
			root.SetActive(srcGo.activeSelf);
			return root;
		}

		private static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.objectName, src.transform.GetType()) { active = false, tag = src.tag, layer = src.layer };
			Transform st = src.transform, dt = go.transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			map[src] = go;
			map[st] = dt;
			pairs.Add((st, dt));
			foreach (var c in src.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var n = go.AddRaw(c.GetType());
					if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
					map[c] = n;
					pairs.Add((c, n));
				}
			foreach (var child in st.children)
			{
				var cg = CopyTree(child.gameObject, map, pairs);
				cg.active = child.gameObject.active;
				cg.transform.SetParent(dt, false);
			}
			return go;
		}

		private static void CopyFields(Type t, object s, object d, Dictionary<object, object> map, int depth)
		{
			// Copies every instance field except [NonSerialized] ones and delegates, so private
			// fields without [SerializeField] and fields such as a Dictionary are copied too.
			// Unity would give such fields their initial values in the clone, whereas here a
			// dictionary ends up shared with the original.
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(d, Map(f.GetValue(s), map, depth));
		}

		/// <summary>A field value for the copy: tree objects become their copies, arrays and lists are
		/// made anew, [Serializable] plain classes are copied by value (as Unity serializes them).</summary>
		private static object Map(object v, Dictionary<object, object> map, int depth)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a && a.Rank == 1)
			{
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map, depth), i);
				return n;
			}
			var type = v?.GetType();
			if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(type);
				foreach (var x in l) n.Add(Map(x, map, depth));
				return n;
			}
			if (type != null && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
				&& !(v is Delegate) && depth < 10)
			{
				var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				for (var t = type; t != null && t != typeof(object); t = t.BaseType) CopyFields(t, v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
