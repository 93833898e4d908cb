using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// The kill panel: who killed the player's army. Skipping it closes it and raises OnSkippedKillScreen
	/// (the overlay respawns at once).
	/// </summary>
	public class SetKilledByName : MonoBehaviour
	{
		public delegate void OnSkippedKillScreenHandler();
		public static event OnSkippedKillScreenHandler OnSkippedKillScreen;

		[SerializeField]
		private Text killedByText;

		public void InitKilledPlayer(string killedByName)
		{
			killedByText.text = killedByName;
		}

		/// <summary>The skip button.</summary>
		public void ActionSkip()
		{
			gameObject.SetActive(false);
			if (OnSkippedKillScreen != null)
			{
				OnSkippedKillScreen();
			}
		}
	}
}
