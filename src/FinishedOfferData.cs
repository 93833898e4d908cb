namespace TinyArmies
{
	/// <summary>
	/// A finished offer's transaction from the backend: its id, type ("custom", "invite",
	/// "rewarded_push"), currency ("gold", "globes", "gems", "none") and amount. Equal on the id.
	/// </summary>
	public class FinishedOfferData
	{
		public string Id;
		public string Type;
		public string Currency;
		public int Amount;

		/// <summary>Null when a field is missing or not of its kind.</summary>
		public static FinishedOfferData ParseFinishedOfferData(JSONObject json)
		{
			JSONObject id = json.GetField("id"), type = json.GetField("type"), currency = json.GetField("currency");
			int amount;
			if (id == null || !id.IsString || type == null || !type.IsString || currency == null || !currency.IsString || !json.GetField(out amount, "amount", 0))
				return null;
			return new FinishedOfferData { Id = id.str, Type = type.str, Currency = currency.str, Amount = amount };
		}

		public override bool Equals(object obj)
		{
			FinishedOfferData other = obj as FinishedOfferData;
			return other != null && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
