namespace TinyArmies
{
	/// <summary>
	/// The league's phases (LeagueController.GetCurrentLeagueState); RunningWithoutTeam names the
	/// playing phase of a player without a team, for its welcome module.
	/// </summary>
	public enum Phase
	{
		NotActive,
		Joining,
		Prewarm,
		Playing,
		Ended,
		RunningWithoutTeam
	}
}
