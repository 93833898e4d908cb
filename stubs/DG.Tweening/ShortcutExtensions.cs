// Stands in for the DOTween plug-in's shortcut extension methods (namespace DG.Tweening) on the
// engine's transforms, UI graphics and sprites. Start values are read when a tween starts (after its delay).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () => { Vector3 a = target.localScale; return p => target.localScale = Lerp(a, endValue, p); });
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () => { Vector3 a = target.localPosition; return p => target.localPosition = Lerp(a, endValue, p); });
		}

		/// <summary>
		/// Moves the world position along a Catmull-Rom spline from the current position through
		/// every waypoint, at even speed (each segment gets time by its length along the curve).
		/// </summary>
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom)
		{
			return new Tweener(target, duration, () =>
			{
				var points = new Vector3[path.Length + 1];
				points[0] = target.position;
				path.CopyTo(points, 1);
				int n = path.Length;
				var lengths = new float[n];
				float total = 0f;
				for (int s = 0; s < n; s++)
				{
					Vector3 previous = points[s];
					for (int k = 1; k <= 16; k++)
					{
						Vector3 q = CatmullRom(points, s, k / 16f);
						lengths[s] += (q - previous).magnitude;
						previous = q;
					}
					total += lengths[s];
				}
				return p =>
				{
					float distance = p * total;
					int s = 0;
					while (s < n - 1 && distance > lengths[s]) distance -= lengths[s++];
					target.position = CatmullRom(points, s, lengths[s] > 0f ? distance / lengths[s] : 1f);
				};
			});
		}

		/// <summary>
		/// Shakes the local euler angles by up to strength per axis, vibrato times a second, the
		/// swing shrinking to nothing; randomness (0..180) takes up to that share of 180 off a swing.
		/// Ends on the rotation it started from.
		/// </summary>
		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f)
		{
			return new Tweener(target, duration, () =>
			{
				Vector3 start = target.localEulerAngles;
				int n = Math.Max(2, (int)(vibrato * duration));
				var swings = new Vector3[n + 1];
				for (int i = 1; i < n; i++)
				{
					float f = (i % 2 == 0 ? -1f : 1f) * (1f - (float)i / n);
					Func<float> r = () => f * (1f - randomness / 180f * (float)Tweener.random.NextDouble());
					swings[i] = new Vector3(strength.x * r(), strength.y * r(), strength.z * r());
				}
				return p =>
				{
					int i = Math.Min((int)(p * n), n - 1);
					target.localEulerAngles = start + Lerp(swings[i], swings[i + 1], p * n - i);
				};
			}).SetEase(Ease.Linear);
		}

		/// <summary>A single strength shakes every axis by it.</summary>
		public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato = 10, float randomness = 90f)
		{
			return target.DOShakeRotation(duration, new Vector3(strength, strength, strength), vibrato, randomness);
		}

		/// <summary>Kills the tweens of this component where they are; gives how many.</summary>
		public static int DOKill(this Component target)
		{
			return Tweener.KillTarget(target);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return new Tweener(target, duration, () => { Color a = target.color; return p => target.color = Lerp(a, endValue, p); });
		}

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return new Tweener(target, duration, () => { Color a = target.color; return p => target.color = Lerp(a, endValue, p); });
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.color.a;
				return p => { Color c = target.color; c.a = a + (endValue - a) * p; target.color = c; };
			});
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => { float a = target.fillAmount; return p => target.fillAmount = a + (endValue - a) * p; });
		}

		/// <summary>With snapping the value is rounded to whole units on every frame.</summary>
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.anchoredPosition.x;
				return p => { Vector2 v = target.anchoredPosition; v.x = Snap(a + (endValue - a) * p, snapping); target.anchoredPosition = v; };
			});
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float a = target.anchoredPosition.y;
				return p => { Vector2 v = target.anchoredPosition; v.y = Snap(a + (endValue - a) * p, snapping); target.anchoredPosition = v; };
			});
		}

		private static float Snap(float value, bool snapping)
		{
			return snapping ? MathF.Round(value) : value;
		}

		private static Vector3 Lerp(Vector3 a, Vector3 b, float p)
		{
			return a + (b - a) * p;
		}

		private static Color Lerp(Color a, Color b, float p)
		{
			return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
		}

		/// <summary>Point u (0..1) of segment s; the ends are extended by mirroring their neighbours.</summary>
		private static Vector3 CatmullRom(Vector3[] points, int s, float u)
		{
			Vector3 p1 = points[s], p2 = points[s + 1];
			if (u <= 0f) return p1;
			if (u >= 1f) return p2;
			Vector3 p0 = s > 0 ? points[s - 1] : 2f * p1 - p2;
			Vector3 p3 = s + 2 < points.Length ? points[s + 2] : 2f * p2 - p1;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * (p1 - p2) + p3 - p0) * (u * u * u));
		}
	}
}
