using TinyArmies.SwarmLogic;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// The killed-by screen: the enemy's name in its group's colour and its league team; the overlay
	/// respawns the player RespawnDelay seconds after it opens.
	/// </summary>
	public class UIKilledBy : MonoBehaviour
	{
		public float RespawnDelay = 5f;
		[SerializeField]
		private Text enemyNameText;
		[SerializeField]
		private UILeagueTeamMembership leagueTeamMembership;

		/// <summary>A bot has no player (its group's object name stands for it) and no league team.</summary>
		public void Init(PhotonPlayer enemy, SwarmGroupController enemySwarmGroupController)
		{
			enemyNameText.text = enemy != null ? enemy.NickName : enemySwarmGroupController.name;
			enemyNameText.color = enemySwarmGroupController.GroupColor;
			leagueTeamMembership.gameObject.SetActive(enemy != null);
			if (enemy != null)
				leagueTeamMembership.Init(enemy);
			GUIController.Instance.Invoke("StartRespawn", RespawnDelay);
		}
	}
}
