// Stands in for the DOTween plug-in (namespace DG.Tweening): tweens that the engine stand-in's
// frames advance by Time.deltaTime (EngineHost.OnFrame), with the eases, loops and callbacks the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InSine, OutSine, OutQuad, InQuint, OutQuint, InOutBack }

	public enum LoopType { Yoyo }

	public enum PathType { CatmullRom }

	public delegate void TweenCallback();

	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// A running tween: waits its delay, then takes its start value from the target (OnStart),
	/// plays its loops (back and forth: Yoyo, the one loop type) and ends on its last value (OnComplete, once). A killed tween stops where it
	/// is and calls nothing more; so does one whose target object was destroyed.
	/// </summary>
	public class Tweener
	{
		private const float Epsilon = 1e-4f;
		private static readonly List<Tweener> running = new List<Tweener>();
		internal static System.Random random = new System.Random(1);

		static Tweener()
		{
			EngineHost.OnFrame += () => { foreach (var t in running.ToArray()) t.Update(Time.deltaTime); };
			EngineHost.OnReset += () => { running.Clear(); random = new System.Random(1); };
		}

		internal readonly object target;
		private readonly float duration;
		private readonly Func<Action<float>> startup;
		private Action<float> apply;
		private Ease ease = Ease.OutQuad;
		private float delay, time;
		private int loops = 1;
		private TweenCallback onStart, onComplete;
		private bool started, killed;

		/// <param name="startup">Reads the start value when the tween starts and gives the setter of an eased position (0 start, 1 end).</param>
		internal Tweener(object target, float duration, Func<Action<float>> startup)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
			running.Add(this);
		}

		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener SetDelay(float delay) { this.delay = delay; return this; }
		public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; return this; }
		public Tweener OnStart(TweenCallback action) { onStart = action; return this; }
		public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

		public void Kill()
		{
			killed = true;
			running.Remove(this);
		}

		internal static int KillTarget(object target)
		{
			var tweens = running.FindAll(t => t.target == target);
			tweens.ForEach(t => t.Kill());
			return tweens.Count;
		}

		private void Update(float deltaTime)
		{
			if (killed) return;
			if (target is UnityEngine.Object o && o == null) { Kill(); return; }
			time += deltaTime;
			if (time + Epsilon < delay) return;
			if (!started)
			{
				started = true;
				apply = startup();
				if (onStart != null) onStart();
				if (killed) return;
			}
			float t = time - delay;
			if (loops >= 0 && t + Epsilon >= loops * duration)
			{
				Kill();
				apply(Eased(loops % 2 == 0 ? 0f : 1f));
				if (onComplete != null) onComplete();
				return;
			}
			int loop = (int)(t / duration);
			float p = t / duration - loop;
			apply(Eased(loop % 2 == 1 ? 1f - p : p));
		}

		private float Eased(float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: return 1f - MathF.Pow(1f - t, 5f);
				case Ease.InOutBack:
					const float s = 1.70158f * 1.525f;
					float u = 2f * t;
					if (u < 1f) return u * u * ((s + 1f) * u - s) / 2f;
					u -= 2f;
					return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
				default: return t * (2f - t); // OutQuad, DOTween's default ease
			}
		}
	}

	public static class DOTween
	{
		/// <summary>A tween of a plain value handed to the setter each frame, from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return new Tweener(null, duration, () => p => setter(startValue + (endValue - startValue) * p));
		}
	}
}
