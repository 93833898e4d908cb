/*
 * Counts the treasures the local player conquers in a match: while enabled, it resets the count to
 * zero when a match starts and adds one for each Treasure or TreasureSkill conquest whose
 * conqueror id equals the local Photon player's id; GetNumberOfChests reads the running count.
 */
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// Counts the treasures that the local player has taken in the match (from its start,
	/// NetworkController.OnMatchStated).
	/// </summary>
	public class TreasureChestController : MonoBehaviour
	{
		public static TreasureChestController Instance;

		private int chests;

		public int GetNumberOfChests()
		{
			return chests;
		}

		private void HandleOnMatchStated()
		{
			chests = 0;
		}

		private void HandleOnObjectSuccessfulConquered(int conquererId, ConquerObject.ConquerObject.Type objectType, Vector3 origin, int photonID)
		{
			// Conquests by other players, or of any other object type, leave the count unchanged.
			if (conquererId == PhotonNetwork.player.ID && (objectType == ConquerObject.ConquerObject.Type.Treasure || objectType == ConquerObject.ConquerObject.Type.TreasureSkill))
			{
				chests++;
			}
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnEnable()
		{
			NetworkController.OnMatchStated += HandleOnMatchStated;
			ConquerObject.ConquerObject.OnObjectSuccessfulConquered += HandleOnObjectSuccessfulConquered;
		}

		private void OnDisable()
		{
			// Mirrors OnEnable, so a disabled controller stops resetting and counting.
			NetworkController.OnMatchStated -= HandleOnMatchStated;
			ConquerObject.ConquerObject.OnObjectSuccessfulConquered -= HandleOnObjectSuccessfulConquered;
		}
	}
}
