/*
 * Declares the dialogs as an enum whose members take consecutive integer values in the listed
 * order, so inserting a member shifts the values of every member after it.
 */
namespace TinyArmies.UI
{
	/// <summary>
	/// The dialogs that UIFeedbackController opens; None when no dialog is current.
	/// </summary>
	public enum FeedbackScreen
	{
		/// <summary>
		/// Has value 0, so a default FeedbackScreen reads as None.
		/// </summary>
		None,
		PlayerName,
		IABPackageInfo,
		ExitGame,
		NotEnoughCurrency,
		NoInternetConnection,
		NotFullyEquiped,
		GambleOrUseSkillCard,
		FacebookConnect,
		FacebookInvite,
		FacebookLogin,
		ShopBought,
		ShopError,
		ShopRestore,
		OverrideWithCloudSave,
		QuickEquipSkillCard,
		ForceUpdate,
		ScoreReward,
		ExchangeGlobes,
		ChooseCardMode,
		ExitLiveGame,
		VideoChestResult,
		SpecialOfferAnnouncer,
		ConnectionLost,
		LeagueApplicationVerification,
		LeagueJoinFailure,
		LeagueJoinTeam,
		LeagueInviteProcessing,
		LeagueIntroductionWM,
		LeagueResultsKnownWM,
		AllowNotifications,
		AskForSkillRepair,
		EnterCompetition
	}
}
