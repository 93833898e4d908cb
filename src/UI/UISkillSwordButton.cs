/*
 * Skill button for the Sword skill: Awake sets its type before the base Awake runs, and a press
 * asks SwarmGroupController to use that skill.
 */
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.LiveMission;

namespace TinyArmies.UI
{
	public class UISkillSwordButton : UISkillButton
	{
		public UISkillSwordButton()
		{}

		public override void UseButton()
		{
			SwarmGroupController.Instance.UseActiveSkill(ActiveSkillType.Sword);
		}

		protected override void Awake()
		{
			SkillButtonType = ActiveSkillType.Sword;
			base.Awake();
		}
	}
}
