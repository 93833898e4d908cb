using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The treasure chamber tab of the upgrade screen; Init gives it the screen it belongs to.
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
