/*
 * Skill button for the Split skill: Awake sets its type before the base Awake runs, and a press
 * asks SwarmGroupController to use that skill.
 */
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.LiveMission;

namespace TinyArmies.UI
{
	public class UISkillSplitButton : UISkillButton
	{
		public UISkillSplitButton()
		{}

		public override void UseButton()
		{
			SwarmGroupController.Instance.UseActiveSkill(ActiveSkillType.Split);
		}

		protected override void Awake()
		{
			SkillButtonType = ActiveSkillType.Split;
			base.Awake();
		}
	}
}
