// Stands in for the anti-cheat plug-in's detector of altered obscured values: once the scene has
// started it with a callback, every ObscuredInt that finds its memory changed reports to that callback.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action detected;

		static ObscuredCheatingDetector() { EngineHost.OnReset += () => detected = null; }

		public static void StartDetection(Action callback) { detected = callback; }

		internal static void Report()
		{
			if (detected != null) detected();
		}
	}
}
