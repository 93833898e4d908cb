namespace Enums
{
	/// <summary>The shop's tab that opening the shop shows.</summary>
	public enum IabShopType
	{
		Currency
	}
}
