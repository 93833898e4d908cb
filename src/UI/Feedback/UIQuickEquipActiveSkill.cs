using TinyArmies.ActiveSkills;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Quick equip for a skill button's slot; shows the skill in that slot.
	/// </summary>
	public class UIQuickEquipActiveSkill : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textSkill = null;

		public void InitScreen(ActiveSkillType skillType)
		{
			textSkill.text = skillType.ToString();
		}
	}
}
