// Where the save game and the network reach the options. Compiled in together with OptionController.cs,
// which waits for UI/UIUpgradeScreen.cs (see Game.csproj); until then these parts are left out.
namespace TinyArmies
{
	public partial class SaveGame
	{
		static partial void SaveOptions(JSONObject data)
		{
			if (OptionController.Instance != null) data.AddField("Options", OptionController.Instance.SaveValues());
		}

		static partial void LoadOptions(JSONObject options)
		{
			if (OptionController.Instance != null) OptionController.Instance.LoadValues(options);
		}
	}

	public partial class NetworkController
	{
		partial void GetPreferedRegion(ref CloudRegionCode region)
		{
			if (OptionController.Instance != null) region = OptionController.Instance.PreferedRegion;
		}
	}
}
