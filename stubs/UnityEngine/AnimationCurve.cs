// Stands in for the Unity engine's AnimationCurve and Keyframe: keys with tangents and Unity's
// evaluation (cubic Hermite between neighbouring keys, clamped outside them).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private Keyframe[] sortedKeys = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>A copy of the keys, sorted by time.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])sortedKeys.Clone(); }
			set { sortedKeys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(sortedKeys, (a, b) => a.time.CompareTo(b.time)); }
		}

		/// <summary>Between two keys: Hermite with the left key's out-tangent and the right key's in-tangent,
		/// both scaled by the key interval (a step when either is infinite); outside the keys, the first
		/// or last value.</summary>
		public float Evaluate(float time)
		{
			if (sortedKeys.Length == 0) return 0;
			if (time <= sortedKeys[0].time) return sortedKeys[0].value;
			if (time >= sortedKeys[sortedKeys.Length - 1].time) return sortedKeys[sortedKeys.Length - 1].value;
			int i = 1;
			while (sortedKeys[i].time < time) i++;
			Keyframe a = sortedKeys[i - 1], b = sortedKeys[i];
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
