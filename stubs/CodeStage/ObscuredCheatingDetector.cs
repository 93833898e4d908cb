// Stands in for the anti-cheat plug-in's detector of altered obscured values: while enabled in the
// scene it raises detectionEvent (wired by the scene) whenever an ObscuredInt finds its memory changed.
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
	public class ObscuredCheatingDetector : MonoBehaviour
	{
		public UnityEvent detectionEvent = new UnityEvent();
		static ObscuredCheatingDetector running;

		void OnEnable() { running = this; }
		void OnDisable() { if (running == this) running = null; }

		internal static void Report()
		{
			if (running != null) running.detectionEvent.Invoke();
		}
	}
}
