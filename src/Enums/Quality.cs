namespace Enums
{
	/// <summary>The game's graphics quality, lowest first (the options compare them by order).</summary>
	public enum Quality
	{
		Low,
		Medium,
		High
	}
}
