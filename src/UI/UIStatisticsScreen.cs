/*
 * Statistics screen with tab toggles, where only the Stats tab has content and the two coming-soon
 * toggles are always made non-interactable. Showing a tab first hides every tab screen, and
 * closing returns to the main screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class UIStatisticsScreen : MonoBehaviour
	{

		[SerializeField]
		private GameObject goStatsMenu = null;

		[SerializeField]
		private Toggle toggleStats = null;

        [SerializeField] 
        private Toggle toggleCommingSoon1 = null;

        [SerializeField] 
        private Toggle toggleCommingSoon2 = null;


		public void ActionClose()
		{
			MainUIController.Instance.OpenScreen(GameScreen.MainScreen, null);
		}

		public void ActionShowStatistics(bool show)
		{
			HideAllTabScreens();
			goStatsMenu.SetActive(show);
		}

		public void ActionShowCalendar(bool show)
		{	
			HideAllTabScreens();
		}

		public void InitScreen(object parameter)
		{	
			if (parameter is GameScreen) 
			{	
				// Only a GameScreen parameter changes the toggle states: Stats turns the Stats
				// toggle on, and any other screen turns it off.
				toggleStats.isOn 		= (GameScreen)parameter == GameScreen.Stats;	
                toggleCommingSoon1.isOn     = false;
                toggleCommingSoon2.isOn     = false;
			}

            toggleCommingSoon1.interactable = false;
            toggleCommingSoon2.interactable = false;
		}

		private void HideAllTabScreens()
		{	
			goStatsMenu.SetActive(false);
		}
	}
}
