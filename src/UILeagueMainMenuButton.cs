/*
 * Main menu league button that shows one of four child objects by league phase and keeps a
 * countdown on the joining and prewarm ones. The object is chosen only in OnEnable; while the
 * button is enabled, each tick rereads the phase only to pick which timer text to update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;

public class UILeagueMainMenuButton : MonoBehaviour
{
	[SerializeField]
	private GameObject leagueJoining;

	[SerializeField]
	private GameObject leaguePrewarm;

	[SerializeField]
	private GameObject leagueRunning;

	[SerializeField]
	private GameObject leagueNotActive;

	[SerializeField]
	private Text leagueJoiningTimerText;

	[SerializeField]
	private Text leaguePrewarmTimerText;

	private void OnEnable()
	{
		TimeController.OnTickAction += HandleOnTickAction;
		// All four are hidden first, so exactly one is shown for each listed phase and none for
		// any other phase.
		leagueJoining.SetActive(false);
		leaguePrewarm.SetActive(false);
		leagueRunning.SetActive(false);
		leagueNotActive.SetActive(false);
		Phase currentLeagueState = LeagueController.GetCurrentLeagueState();
		switch (currentLeagueState)
		{
		case Phase.NotActive:
			leagueNotActive.SetActive(true);
			break;
		case Phase.Joining:
			leagueJoining.SetActive(true);
			break;
		case Phase.Prewarm:
			leaguePrewarm.SetActive(true);
			break;
		case Phase.Playing:
			leagueRunning.SetActive(true);
			break;
		// Ended shows the same object as Playing.
		case Phase.Ended:
			leagueRunning.SetActive(true);
			break;
		}
	}

	private void OnDisable()
	{
		TimeController.OnTickAction -= HandleOnTickAction;
	}

	private void HandleOnTickAction()
	{
		if (LeagueController.GetCurrentLeagueState() == Phase.Joining)
		{
			TimeSpan timeLeftInLeaguePhase = LeagueController.GetTimeLeftInLeaguePhase(Phase.Joining);
			leagueJoiningTimerText.text = Helpers.GetTimeStringFromTimeSpan(timeLeftInLeaguePhase);
		}
		if (LeagueController.GetCurrentLeagueState() == Phase.Prewarm)
		{
			TimeSpan timeLeftInLeaguePhase = LeagueController.GetTimeLeftInLeaguePhase(Phase.Prewarm);
			leaguePrewarmTimerText.text = Helpers.GetTimeStringFromTimeSpan(timeLeftInLeaguePhase);
		}
	}
}
