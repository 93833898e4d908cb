/*
 * Skill button for the shield skill: Awake sets the type ActiveSkillType.Schild before the base
 * Awake runs, and a press asks SwarmGroupController to use it.
 */
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.LiveMission;

namespace TinyArmies.UI
{
	public class UISkillShieldButton : UISkillButton
	{
		public UISkillShieldButton()
		{}

		public override void UseButton()
		{
			SwarmGroupController.Instance.UseActiveSkill(ActiveSkillType.Schild);
		}

		protected override void Awake()
		{
			SkillButtonType = ActiveSkillType.Schild;
			base.Awake();
		}
	}
}
