using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.Game
{
	/// <summary>
	/// The countdown over the battle: when a match starts (NetworkController.OnMatchStated) and after a
	/// respawn it counts CountdownSeconds down, then tells that the countdown ended (and whether it
	/// followed a respawn). Idle, it shows no number.
	/// </summary>
	public class LogoAnimationCanvas : MonoBehaviour
	{
		public static LogoAnimationCanvas Instance;

		public delegate void OnMatchCountdownTimerInitializedHandler();
		public static event OnMatchCountdownTimerInitializedHandler OnMatchCountdownTimerInitialized;
		public delegate void OnMatchCountdownEndedHandler(bool afterRespawn);
		public static event OnMatchCountdownEndedHandler OnMatchCountdownEnded;

		public int CountdownSeconds = 3;
		[SerializeField]
		private Text countdownText;

		public void StartCountdownAnimationAfterRespawn()
		{
			StopAllCoroutines();
			StartCoroutine(Countdown(true));
		}

		/// <summary>Stops a running countdown.</summary>
		public void GoToIdle()
		{
			StopAllCoroutines();
			countdownText.gameObject.SetActive(false);
		}

		private void HandleOnMatchStated()
		{
			if (OnMatchCountdownTimerInitialized != null)
			{
				OnMatchCountdownTimerInitialized();
			}
			StopAllCoroutines();
			StartCoroutine(Countdown(false));
		}

		private IEnumerator Countdown(bool afterRespawn)
		{
			countdownText.gameObject.SetActive(true);
			for (int i = CountdownSeconds; i > 0; i--)
			{
				countdownText.text = i.ToString();
				yield return new WaitForSeconds(1f);
			}
			countdownText.gameObject.SetActive(false);
			if (OnMatchCountdownEnded != null)
			{
				OnMatchCountdownEnded(afterRespawn);
			}
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnEnable()
		{
			NetworkController.OnMatchStated += HandleOnMatchStated;
		}

		private void OnDisable()
		{
			NetworkController.OnMatchStated -= HandleOnMatchStated;
		}
	}
}
