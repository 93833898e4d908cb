using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Tells the player to equip first, naming the screen where that is done.
	/// </summary>
	public class UINotFullyEquiped : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textScreen = null;

		public void InitFeedbackPanel(GameScreen screen)
		{
			textScreen.text = screen.ToString();
		}
	}
}
