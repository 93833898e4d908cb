using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The skill buttons' controller: as a match starts, every skill button is reset to usable.
	/// </summary>
	public class UISkillButtonController : MonoBehaviour
	{
		public delegate void OnResetSkillButtonHandler();
		public static event OnResetSkillButtonHandler OnResetSkillButton;

		private void OnEnable()
		{
			NetworkController.OnMatchStated += HandleOnMatchStated;
		}

		private void OnDisable()
		{
			NetworkController.OnMatchStated -= HandleOnMatchStated;
		}

		private void HandleOnMatchStated()
		{
			if (OnResetSkillButton != null) OnResetSkillButton();
		}
	}
}
