// Stands in for the Unity engine's coroutines and Invoke timers: YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, Coroutine, AsyncOperation, and the scheduler that EngineHost runs each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it has ended.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	/// <summary>A scene load or unload in progress.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Action activate;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static partial class EngineHost
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public int frame;
		}

		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in routines.ToArray())
				if (c.owner == (object)owner && match(c)) { c.done = true; routines.Remove(c); }
		}

		/// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
		private static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done)
			{
				c.done = true;
				routines.Remove(c);
				foreach (var p in routines.ToArray())
					if (p.wait == c && !p.done) Step(p);
				return;
			}
			object y = c.routine.Current;
			c.frame = frame;
			c.wait = y is IEnumerator e2 ? StartRoutine(c.owner, e2) : y;
			if (y is WaitForSeconds w) c.until = now + w.seconds;
		}

		private static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForEndOfFrame _: return false;
				case WaitForSeconds _: return c.frame < frame && now >= c.until - 1e-6;
				case Coroutine inner: return inner.done;
				case AsyncOperation op: return op.isDone;
				default: return c.frame < frame;
			}
		}

		/// <summary>The frame's coroutine pass, or the end-of-frame pass.</summary>
		private static void RunRoutines(bool endOfFrame)
		{
			foreach (var c in routines.ToArray())
				if (!c.done && (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c))) Step(c);
		}

		private static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
				if (i.frame < frame && now >= i.due - 1e-6 && invokes.Remove(i) && !i.owner.destroyed
					&& !Send(i.owner, i.method))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
		}
	}
}
