namespace TinyArmies.Inapp_Billing
{
	/// <summary>
	/// A product of the store as the billing service describes it.
	/// </summary>
	public class IABItem
	{
		public string Title;
		public string Description;
		public string Price;
	}
}
