// Stands in for Unity's UnityEngine.Events module: UnityAction and UnityEvent (runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>Runtime listeners are not serialized: a copy made by Instantiate starts without them.</summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		/// <summary>Removes every registration of that method on that target.</summary>
		public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c == call); }

		/// <summary>Calls the listeners registered when the invoke starts, in order.</summary>
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }
	}
}
