using UnityEngine;
using System.Collections.Generic;

namespace TinyArmies.UI
{
	public class UIStatsMainMenu : GuiPlayerStatsList
	{
		[SerializeField]
		private List<PlayerStatsType> statsToShow = new List<PlayerStatsType>();

		public UIStatsMainMenu()
		{}

		void OnEnable()
		{
			MainUIController.OnGameScreenChanged += HandleOnGameScreenChanged;
		}

		/// <summary>
		/// The subscription is made in OnEnable and removed here, so a hidden menu is not refilled.
		/// </summary>
		void OnDisable()
		{
			MainUIController.OnGameScreenChanged -= HandleOnGameScreenChanged;
		}

		void Awake()
		{
			FillStatsTable(statsToShow);
		}

		void HandleOnGameScreenChanged (GameScreen gamescreen)
		{
			// The table is refilled each time the main screen is shown so the stats stay current.
			if (gamescreen == GameScreen.MainScreen)
			{
				FillStatsTable(statsToShow);
			}
		}
	}
}
