using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The player's input in a match: the global cool-down after an action, and the idle time, which
	/// each action resets; a player idle for Balancing.AllowedIdleTime seconds in a match is sent out
	/// (the game is cancelled).
	/// </summary>
	public class InputController : MonoBehaviour
	{
		public static InputController Instance;

		/// <summary>Set while the global cool-down after an action runs; a respawn clears it.</summary>
		public bool ActionFreezeCoolDownIsActive { get; set; }

		/// <summary>The player's input steers the match (not while a dialog is over it).</summary>
		public bool IsInMatch { get; set; }

		private float idleTime;

		public void ResetIdleTime()
		{
			idleTime = 0f;
		}

		private void Awake()
		{
			Instance = this;
		}

		private void Update()
		{
			if (!IsInMatch)
			{
				return;
			}
			idleTime += Time.deltaTime;
			if (idleTime >= Balancing.Instance.AllowedIdleTime)
			{
				IsInMatch = false;
				GameController.Instance.CancelGame(false);
			}
		}
	}
}
