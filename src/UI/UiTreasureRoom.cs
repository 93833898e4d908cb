using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The treasure chamber tab of the upgrade screen; it keeps the screen whose counters its rewards
	/// fly to (UIUpgradeScreen.GetChildObjectPosition).
	/// </summary>
	public class UiTreasureRoom : MonoBehaviour
	{
		private UIUpgradeScreen upgradeScreen;

		public void Init(UIUpgradeScreen screen)
		{
			upgradeScreen = screen;
		}
	}
}
