/*
 * Screen for the prewarm phase. Init shows the welcome module the first time, starts a countdown
 * driven by the time controller tick and titles the page with the joined team's name. When the
 * countdown reaches zero, the tick hands over to the league screen.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeagueInviteScreen : MonoBehaviour
	{
		[SerializeField]
		private UIWelcomeModule WelcomeModule;

		[SerializeField]
		private Text TimerText;

		[SerializeField]
		private Text TextPageTitle;

		/// <summary>
		/// Reused on every tick; setting Length to zero clears it without allocating a new builder.
		/// </summary>
		private StringBuilder timeString = new StringBuilder(50);

		public void Init()
		{
			if (!LeagueController.GetWelcomeModuleSeenState(Phase.Prewarm))
			{
				if (WelcomeModule != null)
				{
					WelcomeModule.gameObject.SetActive(true);
				}
				// The seen flag is stored even when no welcome module is assigned, so the module
				// is not offered again later.
				LeagueController.SetWelcomeModulSeenState(Phase.Prewarm, true);
			}
			TimeController.OnTickAction += HandleOnTickAction;
			// Called once here so the timer text is filled before the first tick arrives.
			HandleOnTickAction();
			LeagueTeam leagueTeamById = Balancing.Instance.GetLeagueTeamById(LeagueController.LeagueJoinedTeamId);
			string text = ScriptLocalization.Get("League.Team");
			text = text.Replace("[team]", leagueTeamById.TeamName);
			TextPageTitle.text = text;
		}

		private void OnDisable()
		{
			TimeController.OnTickAction -= HandleOnTickAction;
		}

		private void HandleOnTickAction()
		{
			TimeSpan timeLeftInLeaguePhase = LeagueController.GetTimeLeftInLeaguePhase(Phase.Prewarm);
			timeString.Length = 0;
			timeString.Append(Helpers.GetLocalizedString("Panel.LeagueInvite.Timer.Text"));
			timeString.Append(" ");
			timeString.Append(Helpers.GetTimeStringFromTimeSpan(timeLeftInLeaguePhase));
			TimerText.text = timeString.ToString();
			if (timeLeftInLeaguePhase.TotalSeconds <= 0.0)
			{
				MainUIController.Instance.OpenLeague();
			}
		}

		public void ActionClose()
		{
			MainUIController.Instance.OpenScreen(GameScreen.MainScreen, null);
		}

		public void ActionOpenSupport()
		{
			// Opens the help centre outside the app, unlike the news page, which uses the in-app
			// web viewer.
			Application.OpenURL(Balancing.Instance.UrlHelpCenter);
		}

		public void ActionOpenNews()
		{
			MainUIController.Instance.OpenWebviewer(Balancing.Instance.UrlNewsPage);
		}
	}
}
