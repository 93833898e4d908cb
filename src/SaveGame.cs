namespace TinyArmies
{
	/// <summary>
	/// The player's progress as one JSON document, the form the cloud keeps: level, prestige and XP,
	/// gold, globes, rubies, the options and the played time in seconds.
	/// </summary>
	public class SaveGame
	{
		public int PlayedTime;
		JSONObject data = new JSONObject();

		/// <summary>A save game of the player's progress now.</summary>
		public static SaveGame OfProgress(int playedTime)
		{
			SaveGame saveGame = new SaveGame();
			JSONObject data = saveGame.data;
			Level.SaveToCloud(ref data);
			data.AddField("Gold", CurrencyGold.Gold);
			data.AddField("Globes", CurrencyGlobe.Globes);
			data.AddField("Rubies", CurrencyRuby.Rubies);
			if (OptionController.Instance != null) data.AddField("Options", OptionController.Instance.SaveValues());
			data.AddField("PlayedTime", playedTime);
			saveGame.PlayedTime = playedTime;
			return saveGame;
		}

		/// <summary>Sets the player's progress to this save game.</summary>
		public void ApplyToProgress()
		{
			Level.LoadFromCloud(data);
			CurrencyGold.LoadFromCloud(data);
			CurrencyGlobe.LoadFromCloud(data);
			CurrencyRuby.LoadFromCloud(data);
			if (OptionController.Instance != null) OptionController.Instance.LoadValues(data.GetField("Options"));
		}

		public JSONObject SerializeData()
		{
			return data;
		}

		public void DeserializeData(JSONObject json)
		{
			data = json;
			json.GetField(out PlayedTime, "PlayedTime", 0);
		}
	}
}
