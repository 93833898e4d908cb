namespace TinyArmies.UI
{
	/// <summary>
	/// The screens of the main menu that MainUIController switches between.
	/// </summary>
	public enum GameScreen
	{
		MainScreen,
		Battle,
		Waiting,
		MapResult,
		Upgrades,
		SkillCardMenu,
		Hero,
		Potions,
		TreasureChamber,
		Forge,
		Shop,
		StoreCurrency,
		StoreHeroes,
		Stats,
		Options,
		Clan,
		LeagueJoin
	}
}
