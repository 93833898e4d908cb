namespace Enums
{
	/// <summary>The tutorial hint that the battle overlay shows.</summary>
	public enum HintType
	{
		None,
		Attack,
		Energy
	}
}
