using UnityEngine.SceneManagement;

namespace TinyArmies
{
	/// <summary>
	/// The battle's play scene (the main menu's level list) and joining a battle.
	/// </summary>
	public partial class NetworkController
	{
		/// <summary>The play scenes, each named as its scene. The prototype scene is last: the level list
		/// leaves it out, so the list's index is the scene's value.</summary>
		public enum PlayScene { Grassland_scene, Desert_scene, Winter_scene, SwarmPrototype_scene }

		public PlayScene CurrentPlayScene { get; set; }

		/// <summary>Joins a room on Photon (OnJoinedRoom starts the match) and loads the current play scene.</summary>
		public void JoinBattle()
		{
			PhotonNetwork.JoinRandomRoom();
			SceneManager.LoadScene(CurrentPlayScene.ToString());
		}
	}
}
