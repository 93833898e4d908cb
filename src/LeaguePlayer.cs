namespace TinyArmies
{
	/// <summary>
	/// A player's entry of a league team's ranking, as the backend sends it.
	/// </summary>
	public class LeaguePlayer
	{
		public string PlayerName;
		public int Rank;
		public int Score;
		public int Level;
		public int PrestigeLevel;
		public string FacebookId;
	}
}
