/*
 * Logs reports of cheating from the anti-cheat library and passes each one to ReactOnCheating. The
 * three public On methods are entry points for outside callers. The two private handlers are
 * attached to ObscuredPrefs events in OnEnable and detached in OnDisable, so they fire only while
 * the component is enabled.
 */
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace TinyArmies
{
	public class CheatDetection : MonoBehaviour
	{
		public void OnObscuredTypeCheatingDetected()
		{
			Debug.LogWarning("Cheater: OnObscuredTypeCheatingDetected");
			ReactOnCheating();
		}

		public void OnSpeedHackDetected()
		{
			Debug.LogWarning("Cheater: HandleOnSpeedHackDetected");
			ReactOnCheating();
		}

		public void OnInjectionDetected()
		{
			Debug.LogWarning("Cheater: OnInjectionDetected");
			ReactOnCheating();
		}

		private void Awake()
		{
			// Unity runs Awake before OnEnable, so this key is set before the preference events
			// are subscribed.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = "CRYPTO_KEY_PLACEHOLDER";
		}

		// events subscriptions
		private void OnEnable()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onPossibleForeignSavesDetected += HandleOnPossibleForeignSavesDetected;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected += HandleOnAlterationDetected;
		}

		private void OnDisable()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onPossibleForeignSavesDetected -= HandleOnPossibleForeignSavesDetected;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected -= HandleOnAlterationDetected;
		}

		private void HandleOnPossibleForeignSavesDetected()
		{
			DebugController.LogError("Cheater: PossibleForeignSavesDetected");
			ReactOnCheating();
		}

		private void HandleOnAlterationDetected()
		{
			DebugController.LogError("Cheater: OnAlterationDetected");
			ReactOnCheating();
		}

		private void ReactOnCheating()
		{

		}
	}
}
