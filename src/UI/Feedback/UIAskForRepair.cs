using TinyArmies.ActiveSkills;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Asks to repair a damaged skill card; the broken note shows when the card is broken.
	/// </summary>
	public class UIAskForRepair : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textSkill = null;
		[SerializeField]
		private GameObject brokenNote = null;

		public void Init(ActiveSkillData skill, bool isBroken)
		{
			textSkill.text = skill.SkillType.ToString();
			brokenNote.SetActive(isBroken);
		}
	}
}
