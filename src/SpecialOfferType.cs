namespace TinyArmies
{
	/// <summary>What a special offer sells: nothing, or a hero.</summary>
	public enum SpecialOfferType
	{
		None,
		Hero
	}
}
