// Stands in for Unity's UnityEngine.Events module: UnityAction and UnityEvent (runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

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

	/// <summary>An event with one argument, for the widgets' value changes.</summary>
	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized]
		private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }

		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
	}
}
