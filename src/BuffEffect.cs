namespace TinyArmies
{
	/// <summary>
	/// A buff on the player's swarms; a potion gives the buff of its type.
	/// </summary>
	public class BuffEffect
	{
		public enum BuffEffectType { Attack, Speed }
	}
}
