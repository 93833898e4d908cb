/*
 * Skill button for the Dragon skill: Awake sets its type before the base Awake runs, and a press
 * asks SwarmGroupController to use that skill.
 */
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.LiveMission;

namespace TinyArmies.UI
{
	public class UISkillDragonButton : UISkillButton
	{
		public UISkillDragonButton()
		{}

		public override void UseButton()
		{
			SwarmGroupController.Instance.UseActiveSkill(ActiveSkillType.Dragon);
		}

		protected override void Awake()
		{
			SkillButtonType = ActiveSkillType.Dragon;
			base.Awake();
		}
	}
}
