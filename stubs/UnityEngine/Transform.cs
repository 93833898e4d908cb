// Stands in for the Unity engine's Transform and RectTransform: parent, ordered children and
// positions. Kept simple: the world position is the parent's world position plus the local one
// (parent rotation and scale do not move children); world rotation adds the angles to the parent's.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : Quaternion.Euler(parentT.rotation.eulerAngles + localRotation.eulerAngles); }
			set { localRotation = parentT == null ? value : Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles); }
		}

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves the object under p (last child); activation follows the new parent.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; }
			if (was != go.activeInHierarchy) EngineHost.Activation(go, !was);
		}

		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		/// <summary>Puts another transform in this one's place (AddComponent&lt;RectTransform&gt;).</summary>
		internal void ReplaceWith(Transform n)
		{
			n.localPosition = localPosition; n.localRotation = localRotation; n.localScale = localScale;
			n.parentT = parentT;
			n.children = children;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
			foreach (var c in children) c.parentT = n;
			go.components[0] = n;
			destroyed = true;
		}
	}

	/// <summary>Anchors are taken as centred: the anchored position is the local position's x/y.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
	}
}
