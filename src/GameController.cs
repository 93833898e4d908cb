using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The match: the points the player made in it and the gold collected during it.
	/// </summary>
	public class GameController : MonoBehaviour
	{
		public static GameController Instance;

		public int GamePoints;
		public int GoldCollectedInSession;
		public int BonusGoldCollectedInSession;

		private void Awake()
		{
			Instance = this;
		}
	}
}
