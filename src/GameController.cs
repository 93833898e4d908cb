using System.Globalization;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The match session of this player: its points and the gold collected, and its cancelling (the
	/// player leaves or is sent out), which the overlay turns into the way out of the battle.
	/// </summary>
	public class GameController : MonoBehaviour
	{
		/// <summary>The culture that scores are written in ("n0": 12,345).</summary>
		public static readonly CultureInfo CultureInfo = CultureInfo.InvariantCulture;

		public static GameController Instance;

		public delegate void OnCancelGameHandler(bool forceCancel);
		public static event OnCancelGameHandler OnCancelGame;

		public bool GameCanceled;
		public int GamePoints;
		public int GoldCollectedInSession;
		public int BonusGoldCollectedInSession;

		/// <summary>Cancels the match; one already cancelled is cancelled again only when forced.</summary>
		public void CancelGame(bool forceCancel)
		{
			if (GameCanceled && !forceCancel)
			{
				return;
			}
			GameCanceled = true;
			if (OnCancelGame != null)
			{
				OnCancelGame(forceCancel);
			}
		}

		/// <summary>A new session: no points, no gold, not cancelled.</summary>
		public void RestartGame()
		{
			GameCanceled = false;
			GamePoints = GoldCollectedInSession = BonusGoldCollectedInSession = 0;
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
