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
		/// The subscription is made in OnEnable but removed only in OnDestroy, so every re-enable
		/// adds another handler.
		/// </summary>
		void OnDestroy()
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
