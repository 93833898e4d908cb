using TinyArmies.ActiveSkills;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Asks what to do with a skill card: shows the card's skill and stars.
	/// </summary>
	public class UIUseRepairUpgradeSkillCard : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textSkill = null;
		[SerializeField]
		private Text textStars = null;

		public void Init(ActiveSkillData skill)
		{
			textSkill.text = skill.SkillType.ToString();
			textStars.text = skill.Stars.ToString();
		}
	}
}
